/*
 * Checks that a player who is not the host sees copies of the host's level and run books, and a
 * waiting notice before any copy has arrived. It reuses the played shift from RecordsTests and
 * then reads the copy's age from the sheet.
 */
using System.Text.RegularExpressions;
using SemibotStats;
using Xunit;

public class CopyTests {
  /// <summary>
  /// Pulls the seconds from the sheet's copy-age line; if that line is missing, int.Parse throws
  /// and the test fails.
  /// </summary>
  static int Age(string sheet) => int.Parse(Regex.Match(sheet, @"COPY RECEIVED FROM THE HOST (\d+)s AGO\.").Groups[1].Value);

  [Fact]
  public void TheHostsBooksReachTheOtherPlayers() {
    Session s = LedgerTests.Start();
    s.Do("client");
    Assert.Contains("AWAITING THE HOST'S RECORDS... (THE HOST NEEDS SEMIBOT STATS INSTALLED)", s.Do("key"));
    s.Do("key");

    // Play goes through LedgerTests.Start, which clears Tracker.HasRemote, so the earlier waiting
    // state does not carry over.
    s = RecordsTests.Play();
    s.Do("wait 3");
    Assert.Equivalent(Stats.Level.Lines, Tracker.RemoteLevel.Lines, strict: true);
    Assert.Equivalent(Stats.Run.Lines, Tracker.RemoteRun.Lines, strict: true);
    s.Do("client");
    string sheet = s.Do("key");
    Assert.Contains("ANN ", sheet);
    // The age after waiting 5 seconds must be the earlier age plus 5, so the age keeps counting
    // through the wait.
    Assert.Equal(Age(sheet) + 5, Age(s.Do("wait 5")));
  }
}
