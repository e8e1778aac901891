/*
 * Plays a fixed shift and checks where each event lands in the level and run books. It also checks
 * how the sheet orders players, its totals row and its awards, and which level events clear each
 * book. The last test covers the end-of-round review: when it appears, how it is dismissed, its
 * countdown and its cursor handling. CopyTests also uses Play as its populated session.
 */
using SemibotStats;
using Xunit;

public class RecordsTests {
  /// <summary>
  /// Worked through: Ann grabs the 1000 gold, it is hit for 200, and she hauls it for 800. Bob
  /// breaks the 500 vase he holds. The 300 junk breaks while nobody holds it, so it lands on the
  /// "_world" line.
  /// </summary>
  const string Shift = "join Ann,join Bob,item gold 1000,item vase 500,item junk 300,grab Ann gold,hit gold 200,"
                     + "grab Bob vase,break vase,haul gold,hurt Ann 30,die Bob,break junk";

  internal static Session Play(string settings = "") {
    Session s = LedgerTests.Start(settings);
    foreach (string line in Shift.Split(',')) s.Do(line);
    return s;
  }

  [Fact]
  public void EventsLandOnTheirLinesInBothBooks() {
    Play();
    foreach (Book book in new[] { Stats.Level, Stats.Run }) {
      Assert.Equivalent(new { Hits = 1, DamageMoney = 200f, Hauled = 1, HaulMoney = 800f, HpLost = 30, Broken = 0 }, book.Lines["Ann"]);
      Assert.Equivalent(new { Broken = 1, BrokenMoney = 500f, Deaths = 1, Hits = 0 }, book.Lines["Bob"]);
      Assert.Equivalent(new { Name = "NO ONE (enemies / physics)", Broken = 1, BrokenMoney = 300f }, book.Lines["_world"]);
    }
  }

  [Fact]
  public void TheSheetSortsByHaulWithTheWorldLastAndGivesEarnedAwards() {
    string sheet = Play().Do("key");
    Assert.True(sheet.IndexOf("\nANN ") < sheet.IndexOf("\nBOB ") && sheet.IndexOf("\nBOB ") < sheet.IndexOf("\nNO ONE "));
    // The totals add up all lines: two breaks worth 500 + 300 = 800, and a net of 800 hauled less
    // 200 damage and 800 broken, giving -$200.
    Assert.Matches(@"TOTAL DUE +1 +\$200 +2 +\$800 +1 +\$800 +30 +1 +-\$200", sheet);
    Assert.Contains("COMMENDATION  ANN  Most profitable asset · $800  WRITTEN WARNING  BOB  Biggest liability · $500  RECYCLING NOTICE  BOB", sheet);

    // In a second shift, one clean haul with a 0 hit and no breaks earns the commendation alone.
    Session s = LedgerTests.Start();
    foreach (string line in "join Ann,item gold 1000,grab Ann gold,hit gold 0,haul gold".Split(',')) s.Do(line);
    sheet = s.Do("key");
    Assert.Contains("COMMENDATION  ANN", sheet);
    Assert.DoesNotContain("WARNING", sheet);
    Assert.DoesNotContain("RECYCLING", sheet);
  }

  [Fact]
  public void ALevelRestartsTheLevelBookAndANewRunTheRunBook() {
    Session s = Play("EndOfRoundSeconds = 0");
    s.Do("level done");
    s.Do("level next");
    // "level next" empties the level book, while the run book keeps its three lines: Ann, Bob and
    // the world.
    Assert.Empty(Stats.Level.Lines);
    Assert.Equal(3, Stats.Run.Lines.Count);
    s.Do("level failed");
    // A failed level leaves the run book alone until the next level starts, which then clears it.
    Assert.Equal(3, Stats.Run.Lines.Count);
    s.Do("level next");
    Assert.Empty(Stats.Run.Lines);
  }

  [Fact]
  public void TheReviewComesLaterAndGoesUnlessInTheShop() {
    Session s = Play("EndOfRoundSeconds = 5");
    // Finishing a level opens nothing at once; the review only appears after the wait.
    Assert.Equal("cursor: locked", s.Do("level done"));
    string review = s.Do("wait 2");
    Assert.Contains("SHIFT COMPLETE", review);
    Assert.Contains("ANN ", review);
    Assert.Contains("CLICK X TO FILE THIS NOTICE AWAY.", s.Do("wait 10"));
    Assert.Equal("cursor: locked", s.Do("click X"));
    // The review's four-digit invoice number is kept so the failed run's final invoice can be
    // checked as the next number.
    int no = int.Parse(review.Split("INVOICE Nº ")[1][..4]);

    s.Do("level next");
    s.Do("level failed");
    review = s.Do("wait 2");
    foreach (string part in new[] { "FINAL INVOICE", "RUN TERMINATED", $"Nº {no + 1:0000}", "SELF-DESTRUCTS IN 5s", "cursor: free" })
      Assert.Contains(part, review);
    // Three seconds later the countdown reads 2s, and after two more seconds the window is gone.
    Assert.Contains("SELF-DESTRUCTS IN 2s", s.Do("wait 3"));
    Assert.Equal("cursor: locked", s.Do("wait 2"));   // gone, and the cursor goes back to the game

    s.Do("level next");
    s.Do("level done");
    s.Do("level next");
    Assert.EndsWith("cursor: locked", s.Do("wait 2"));   // shown in a level: the cursor stays with the game
    s = LedgerTests.Start("EndOfRoundSeconds = 0");
    s.Do("level done");
    // With EndOfRoundSeconds at 0, finishing a level never shows a window.
    Assert.DoesNotContain("window", s.Do("wait 5"));
  }
}
