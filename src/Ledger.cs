/*
 * Draws a paper-style performance invoice for the current level or whole run as an IMGUI window,
 * either on demand with the menu key or automatically as a timed review after a level or run ends.
 * LateUpdate refreshes the shown rows, totals, awards and footer at most twice a second from the
 * current Book while a window is visible, and OnGUI draws one of two windows inside a scaled GUI
 * matrix. Window placement comes from the dock and free-position settings, and a detected drag
 * turns the dock into Free with the saved position. The cursor is freed while a window is usable
 * and locked again by the hotkey close, the X button or the review timing out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PaperKit;
using UnityEngine;

namespace SemibotStats;

// The Taxman's performance review. A piece of paper on your screen, shown at the end of every shift —
// the reckoning you came to work for — and, with the menu key, on demand at any time.
internal class Ledger : MonoBehaviour {
  /// <summary>
  /// The single live instance, set in Awake; ShowEndOfRound is static and does nothing until this
  /// exists.
  /// </summary>
  static Ledger me;
  /// <summary>
  /// Static counter for the next invoice number; only ShowEndOfRound advances it, so a manually
  /// opened ledger shows the number of the last review, or 1 before any review.
  /// </summary>
  static int invoiceNo = 1;

  static readonly System.Random Rng = new System.Random();
  static readonly string[] Quips = {
    "Every dent is noted. Every death is invoiced.",
    "Your performance has been reviewed. Your debt has not changed.",
    "Damaged goods reflect poorly on the damaged.",
    "The ledger never forgets. Neither do I.",
    "Profit is a team effort. Blame is individual."
  };

  static readonly string[] LevelQuips = {
    "The quota has been met. Your conduct has been recorded.",
    "Shift complete. Please review your contributions. I already have.",
    "Another level survived. Mostly."
  };

  static readonly string[] RunOverQuips = {
    "The run is over. The debt is not.",
    "All assets have been recalled. Here is what they cost me.",
    "Final review. Recycling will begin shortly."
  };

  /// <summary>
  /// Each row, the header and the total share these widths through Cell, so the columns line up;
  /// they add up to 788 of the 920 window width.
  /// </summary>
  static readonly (string Head, float Width)[] Cols = {
    ("SEMIBOT", 150), ("HITS", 54), ("$ DAMAGE", 86), ("BROKEN", 62), ("$ BROKEN", 86),
    ("HAULED", 62), ("$ HAULED", 92), ("HP", 50), ("DIED", 50), ("NET", 96)
  };

  // The nine spots a window can dock into, shown as a tiny picker.
  static readonly Dock[,] DockGrid = {
    {Dock.TopLeft, Dock.TopCenter, Dock.TopRight},
    {Dock.MiddleLeft, Dock.Center, Dock.MiddleRight},
    {Dock.BottomLeft, Dock.BottomCenter, Dock.BottomRight}
  };

  const float Width = 920f;
  const float Margin = 16f;
  /// <summary>
  /// open is the manually opened ledger and takes precedence over the review; showRun picks run
  /// versus level figures for it.
  /// </summary>
  bool open, showRun;
  Vector2 scroll;

  // End of round / end of run: the same sheet pops up, on its own, afterwards.
  bool review, reviewRunOver;
  /// <summary>
  /// Real-time seconds, so the review timing does not depend on game time scale.
  /// </summary>
  float reviewShowAt, reviewHideAt;

  /// <summary>
  /// Next real time at which LateUpdate may rebuild the rows; 0 forces a rebuild at the next
  /// visible frame.
  /// </summary>
  float nextRefresh;
  string quip = "", reviewQuip = "";
  int shownInvoiceNo = 1;
  /// <summary>
  /// world marks the "_world" line, which sorts last and is drawn in grey.
  /// </summary>
  readonly List<(string name, Line line, bool world)> rows = new();
  /// <summary>
  /// Reused accumulator for the TOTAL DUE row, zeroed and summed on every Refresh.
  /// </summary>
  readonly Line total = new();
  readonly List<(string label, string name, string note, bool red)> awards = new();
  string footer = "";
  /// <summary>
  /// -1 means the completed-level count could not be read, and Header then leaves it out.
  /// </summary>
  int shifts = -1;

  // Styles live here, not created inside OnGUI: new GUIStyle() every frame for every label of two
  // windows is pure garbage.
  bool built;
  GUIStyle win, bigTitle, sub, subRight, colHead, colHeadLeft, cell, cellLeft, cellRed, cellGrey,
           cellGreyLeft, cellBold, cellBoldLeft, quote, small, smallRight, ctlLabel, ctlValue, ctlBtn,
           dockOff, dockOn, closeBtn;   // the window's own controls
  GUIStyle awardLabel, awardLabelRed, awardName, awardNameRed, awardDetail, awardDetailRed;
  GUIStyle tabStyle, stamp;

  /// <summary>
  /// Creates every style once, on the first OnGUI call that actually draws a window; all later
  /// frames reuse them.
  /// </summary>
  void Build() {
    win       = Paper.Window(Ink.Paper);
    bigTitle  = Paper.Text(34, Ink.Black, bold: true);
    sub       = Paper.Text(13, Ink.Black);            subRight = Paper.Text(13, Ink.Black, TextAnchor.MiddleRight);
    colHead   = Paper.Text(11, Ink.Black, TextAnchor.MiddleRight); colHeadLeft = Paper.Text(11, Ink.Black);
    cell      = Paper.Text(14, Ink.Black, TextAnchor.MiddleRight); cellLeft  = Paper.Text(14, Ink.Black);
    cellRed   = Paper.Text(14, Ink.Red, TextAnchor.MiddleRight);
    cellGrey  = Paper.Text(14, Ink.Grey, TextAnchor.MiddleRight);  cellGreyLeft = Paper.Text(14, Ink.Grey);
    cellBold = Paper.Text(14, Ink.Black, TextAnchor.MiddleRight); cellBoldLeft = Paper.Text(14, Ink.Black);
    quote     = Paper.Box(Ink.Shade, 15, Ink.Black);
    small     = Paper.Text(12, Ink.Grey, italic: true);  smallRight = Paper.Text(12, Ink.Grey, TextAnchor.MiddleRight);
    awardLabel = Paper.Text(11, Ink.Black);  awardLabelRed = Paper.Text(11, Ink.Red);
    awardName = Paper.Text(22, Ink.Black, bold: true); awardNameRed = Paper.Text(22, Ink.Red, bold: true);
    awardDetail = Paper.Text(13, Ink.Black); awardDetailRed = Paper.Text(13, Ink.Red);
    tabStyle  = Paper.Tab(Ink.Paper, 13);
    stamp     = Paper.Text(34, Ink.A(Ink.Red, 0.8f), TextAnchor.MiddleCenter, bold: true);

    // The window's own controls, which have to work while the cursor is free.

    ctlLabel = Paper.Text(11, Ink.Grey);
    ctlValue = Paper.Text(12, Ink.Black, TextAnchor.MiddleCenter);
    // No top or bottom margin and a 4px left margin, so the size buttons sit close together on one
    // row.
    ctlBtn   = Paper.Tab(Ink.Paper, 14);   ctlBtn.padding = new RectOffset(0, 0, 1, 2); ctlBtn.margin = new RectOffset(4, 0, 0, 0);

    // The nine-spot dock picker: red is the spot it's in.
    dockOff = Paper.Tab(Ink.Paper, 1);
    dockOff.border    = new RectOffset(1, 1, 1, 1);
    // The unselected dock cell gets a framed texture and a Rule-coloured hover, so each of the
    // nine cells stays visible and shows where the pointer is.
    dockOff.normal.background = Paper.Framed(Ink.Paper, Ink.Black, 1);   // faint frame reads back on the cream paper
    dockOff.hover.background  = Paper.Solid(Ink.Rule);
    dockOff.padding   = new RectOffset(0, 0, 0, 0);

    dockOn = Paper.Tab(Ink.Paper, 1);
    // The selected dock cell is solid red in both normal and hover, so hovering does not hide
    // which spot is active.
    dockOn.normal.background  = dockOn.hover.background = Paper.Solid(Ink.Red);
    dockOn.padding    = new RectOffset(0, 0, 0, 0);

    closeBtn = Paper.Button(Ink.Red, Ink.Paper, Ink.RedDark, 15);
    closeBtn.padding = new RectOffset(0, 0, 2, 3); closeBtn.margin = new RectOffset(0, 0, 0, 0);
    built = true;
  }

  void Awake() => me = this;

  // Called once the round / level is over: open the review sheet on its own, for a few seconds.
  public static void ShowEndOfRound(bool runOver) {
    // A non-positive EndOfRoundSeconds turns the automatic review off entirely.
    if (me == null || Plugin.EndOfRoundSeconds.Value <= 0) return;
    float now = Time.realtimeSinceStartup;
    me.review = true;
    me.reviewRunOver = runOver;
    me.reviewShowAt = now + 2f;   // show it a moment later
    me.reviewHideAt = me.reviewShowAt + Plugin.EndOfRoundSeconds.Value;
    // Level and run-over reviews draw from separate quip pools.
    me.reviewQuip = runOver ? RunOverQuips[Rng.Next(RunOverQuips.Length)] : LevelQuips[Rng.Next(LevelQuips.Length)];
    // Each automatic review takes a fresh invoice number; for example the third review of a
    // session shows Nº 0003.
    me.shownInvoiceNo = invoiceNo++;
    me.nextRefresh = 0;   // refresh at once
  }

  /// <summary>
  /// The host reads its own Stats; other players read the copies held by Tracker.
  /// </summary>
  static Book CurrentBook(bool run) => GameHelper.IsHost ? (run ? Stats.Run : Stats.Level)
                                                         : (run ? Tracker.RemoteRun : Tracker.RemoteLevel);

  void Refresh() {
    nextRefresh = Time.realtimeSinceStartup + 0.5f;
    // Only an automatic review that shows without the manual ledger uses reviewRunOver; otherwise
    // the ledger's tab choice decides.
    Book book = CurrentBook(review && !open ? reviewRunOver : showRun);
    rows.Clear();
    foreach (KeyValuePair<string, Line> kv in book.Lines)
      rows.Add((Short(kv.Value.Name), kv.Value, kv.Key == "_world"));
    // the semibots by haul value, highest first; the world's own line sits at the bottom
    rows.Sort((a, b) => a.world != b.world ? (a.world ? 1 : -1) : b.line.HaulMoney.CompareTo(a.line.HaulMoney));

    // The totals are summed from every row, including the world line, so world damage and breaks
    // count toward TOTAL DUE.
    total.Hits = total.Broken = total.Hauled = total.HpLost = total.Deaths = 0;
    total.DamageMoney = total.BrokenMoney = total.HaulMoney = 0;
    foreach ((string, Line l, bool) r in rows) {
      total.Hits += r.l.Hits;
      total.DamageMoney += r.l.DamageMoney;
      total.Broken += r.l.Broken;
      total.BrokenMoney += r.l.BrokenMoney;
      total.Hauled += r.l.Hauled;
      total.HaulMoney += r.l.HaulMoney;
      total.HpLost += r.l.HpLost;
      total.Deaths += r.l.Deaths;
    }

    awards.Clear();   // the CEO's nonsense, as Official Commendations and Written Warnings
    // Awards consider only semibot rows, never the world line.
    List<(string name, Line l, bool world)> staff = rows.Where(r => !r.world).ToList();
    if (staff.Count > 0) {
      (string name, Line l, bool) best = staff.OrderByDescending(r => r.l.HaulMoney).First();
      if (best.l.HaulMoney > 0)
        awards.Add(("COMMENDATION", best.name, "Most profitable asset · " + Money(best.l.HaulMoney), false));

      (string name, Line l, bool) worst = staff.OrderByDescending(r => r.l.DamageMoney + r.l.BrokenMoney).First();
      // A category with nothing to report gives no card, so there are zero to three awards.
      if (worst.l.DamageMoney + worst.l.BrokenMoney > 0)
        awards.Add(("WRITTEN WARNING", worst.name, "Biggest liability · " + Money(worst.l.DamageMoney + worst.l.BrokenMoney), true));

      (string name, Line l, bool) deaths = staff.OrderByDescending(r => r.l.Deaths).First();
      if (deaths.l.Deaths > 0)
        awards.Add(("RECYCLING NOTICE", deaths.name, $"Most recycled · {deaths.l.Deaths} death{(deaths.l.Deaths == 1 ? "" : "s")}", false));
    }

    // The value is read by reflection; anything that is not an int leaves shifts at -1.
    shifts = ReflectionAccess.Get(ReflectionAccess.Instance("RunManager"), "levelsCompleted") is int s ? s : -1;

    // Host, client with no copy yet, and client with a copy each get their own footer; the last
    // shows the copy's age in whole seconds, e.g. 3.6s old reads "4s AGO".
    footer = GameHelper.IsHost ? "KEPT BY THE HOST. DAMAGE AND BREAKS ARE CHARGED TO WHOEVER HELD THE ITEM LAST."
           : !Tracker.HasRemote ? "AWAITING THE HOST'S RECORDS... (THE HOST NEEDS SEMIBOT STATS INSTALLED)"
           : $"COPY RECEIVED FROM THE HOST {Mathf.RoundToInt(Time.realtimeSinceStartup - Tracker.RemoteAt)}s AGO.";
  }

  // The fixed-width columns want short names
  static string Short(string name) {
    // A null name becomes an empty string, and upper-casing happens before both the special-case
    // match and the length check.
    name = (name ?? "").ToUpper();
    if (name == "NO ONE (enemies / physics)".ToUpper()) return "NO ONE";
    // Names of up to 16 characters pass through unchanged; a 17-character name keeps 15 characters
    // plus ".", which is still 16.
    return name.Length <= 16 ? name : name.Substring(0, 15) + ".";
  }

  /// <summary>
  /// During the 2-second delay after ShowEndOfRound, review is already true but nothing is drawn
  /// yet.
  /// </summary>
  bool ReviewVisible => review && Time.realtimeSinceStartup >= reviewShowAt;
  bool inShopNow, inLevelNow;

  // The review times itself out, except in the shop, where it stays until you close it.
  void Update() {
    // inShopNow is only refreshed while a window shows, so it reflects the last refresh before the
    // review appeared.
    // Timing out gives the cursor back as the X does, unless the ledger is open over it.
    if (review && !inShopNow && Time.realtimeSinceStartup >= reviewHideAt) { if (open) review = false; else CloseAll(); }
  }

  void LateUpdate() {
    // The refresh runs at most every 0.5s of real time and only while something is on screen.
    if (open || ReviewVisible) {   // everything below costs two reflective calls, so only when a window is open
      if (Time.realtimeSinceStartup >= nextRefresh) {
        Refresh();
        inShopNow = ReflectionAccess.CallStatic("SemiFunc", "RunIsShop") is bool s && s;
        inLevelNow = GameHelper.InLevel;
      }
    }

    if (!open && !ReviewVisible) return;
    // A review appearing inside a level is still drawn, but the cursor stays with the game.
    if (!open && ReviewVisible && inLevelNow) return;   // a level beats the break: hands back to you

    // The game is a locked, hidden cursor; the window is an interface, so it needs to be used.
    Cursor.lockState = CursorLockMode.None;
    // This is set on every LateUpdate while a window is usable, not once, so the cursor stays free
    // for as long as the window is open.
    Cursor.visible = true;
  }

  // one close for both windows: the taxman's review leaves no window open, so the free cursor can go back
  void CloseAll() {
    // Clears both flags, so neither window draws on the next OnGUI, then locks and hides the
    // cursor again.
    open = review = false;
    Cursor.lockState = CursorLockMode.Locked;
    Cursor.visible = false;
  }

  // The window's scale: it's drawn inside a scaled GUI matrix (one pivot, no per-window plumbing).
  // 0.5–1.5, in 10% steps — see Plugin.WindowScale.
  static float Scale => Mathf.Max(0.5f, Math.Min(1.5f, Plugin.WindowScale.Value));
  /// <summary>
  /// The window rect is passed with zero height and GUILayout sizes it, so bottom and middle docks
  /// use the height from the previous frame, starting at 560.
  /// </summary>
  float lastHeight = 560;   // last frame's auto height — what the bottom dock edge measures against

  // Where the window really is, in scaled coordinates (what Window() wants, and (0,0)-relative stuff).
  Rect Place() {
    // W and H are the screen size in scaled units; at scale 1.5 on a 1920×1080 screen, W is 1280
    // and H is 720.
    float s = Scale, W = Screen.width / s, H = Screen.height / s;
    // For example, at scale 1 on a 1920-wide screen, midX is (1920 - 920) / 2 = 500 and rightX is
    // 1920 - 920 - 16 = 984.
    float midX = (W - Width) / 2;                   // centred horizontally
    float rightX = W - Width - Margin;              // against the right edge
    float middleY = (H - lastHeight) / 2;           // centred vertically
    float bottomY = H - lastHeight - Margin;        // against the bottom edge

    (float x, float y) = Plugin.WindowDock.Value switch {
      Dock.TopLeft      => (Margin, Margin),
      Dock.TopCenter    => (midX,   Margin),
      Dock.TopRight     => (rightX, Margin),
      Dock.MiddleLeft   => (Margin, middleY),
      Dock.MiddleRight  => (rightX, middleY),
      Dock.BottomLeft   => (Margin, bottomY),
      Dock.BottomCenter => (midX,   bottomY),
      Dock.BottomRight  => (rightX, bottomY),
      Dock.Free         => (Plugin.WindowX.Value / s, Plugin.WindowY.Value / s),
      _                 => (midX,   middleY)    // Center: the default, and the floor for anything out of range
    };

    // can't drag it off the screen
    x = Mathf.Max(0, Math.Min(x, W - 120));
    // Keeps the top-left corner on screen with at least 120 by 60 scaled units left before the
    // right and bottom edges.
    y = Mathf.Max(0, Math.Min(y, H - 60));
    // Stored so AfterWindow can compare the drawn window's position against the requested one.
    placed = new Rect(x, y, Width, 0);
    return placed;
  }

  // Turn whatever the window did this frame into a position the dock can use.
  Rect placed;

  void AfterWindow(Rect result) {
    // Results of 10 or less in height are ignored, so one degenerate frame does not collapse the
    // bottom dock math.
    if (result.height > 10) lastHeight = result.height;

    // a window that ended up away from where it was placed was dragged: it becomes free where it lies
    if (Math.Abs(result.x - placed.x) > 0.5f || Math.Abs(result.y - placed.y) > 0.5f) {
      float s = Scale;   // the window was drawn in scaled coordinates; keep saved values at 100%-sized ones
      Plugin.WindowDock.Value = Dock.Free;
      // Values are saved unscaled and divided back in Place; dragging to x = 400 at scale 1.5
      // saves 600, which Place turns back into 400.
      Plugin.WindowX.Value = result.x * s;
      Plugin.WindowY.Value = result.y * s;
    }
  }

  void OnGUI() {
    Event e = Event.current;
    // The key toggles the manual ledger whether or not a review is showing, and the event is used
    // up so it goes no further.
    if (e.type == EventType.KeyDown && e.keyCode == Plugin.MenuKey.Value) {
      open = !open;
      if (open) {
        // Opening over a review carries that review's run or level choice into the tabs and ends
        // the review.
        if (review) showRun = reviewRunOver;   // the review's numbers are the run's, not the level's
        review = false;
        quip = Quips[Rng.Next(Quips.Length)];
        Refresh();
      } else {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
      }
      e.Use();
    }
    // Nothing is drawn and no styles are built while neither window should show.
    if (!open && !ReviewVisible) return;
    if (!built) Build();   // after the hotkey guard: skins only exist once the game has its own GUI running

    Matrix4x4 matrix = GUI.matrix;
    float s = Scale;
    // Scaling around (0,0) means every window rect is in scaled units, which is why Place divides
    // the screen size by Scale.
    GUIUtility.ScaleAroundPivot(new Vector2(s, s), new Vector2(0, 0));
    Rect at = Place();

    // The ledger and the review use separate window IDs, and only one is drawn per frame, with the
    // ledger winning.
    Rect result = open ? GUILayout.Window(24082, at, DrawLedger, "", win, GUILayout.Width(Width))
                       : GUILayout.Window(24083, at, DrawReview, "", win, GUILayout.Width(Width));
    // The matrix is restored before AfterWindow so later GUI drawing is unscaled.
    GUI.matrix = matrix;
    AfterWindow(result);
  }

  // ---------------- the window's own controls ----------------

  void Controls() {
    GUILayout.BeginHorizontal();
    GUILayout.Label("SIZE", ctlLabel, GUILayout.ExpandWidth(false));
    if (GUILayout.Button("-", ctlBtn, GUILayout.Width(26), GUILayout.Height(22)))
      Plugin.WindowScale.Value = Mathf.Max(0.5f, Mathf.RoundToInt((Scale - 0.1f) * 10) / 10f);
    GUILayout.Label($"{Mathf.RoundToInt(Scale * 100)}%", ctlValue, GUILayout.Width(44));
    if (GUILayout.Button("+", ctlBtn, GUILayout.Width(26), GUILayout.Height(22)))
      Plugin.WindowScale.Value = Math.Min(1.5f, Mathf.RoundToInt((Scale + 0.1f) * 10) / 10f);

    GUILayout.Space(22);
    GUILayout.Label("DOCK", ctlLabel, GUILayout.ExpandWidth(false));
    GUILayout.Space(4);
    // A small 3×3 grid = nine screen spots, matching the dock settings; any spot snaps the window to it.
    GUILayout.BeginVertical(GUILayout.ExpandWidth(false));
    for (int r = 0; r < 3; r++) {
      GUILayout.BeginHorizontal();
      for (int c = 0; c < 3; c++) {
        Dock spot = DockGrid[r, c];
        bool on = Plugin.WindowDock.Value == spot;
        // label-free: the position in the grid says which spot it is
        if (GUILayout.Button("", on ? dockOn : dockOff, GUILayout.Width(Margin), GUILayout.Height(8)))
          Plugin.WindowDock.Value = spot;
        if (c < 2) GUILayout.Space(2);
      }
      GUILayout.EndHorizontal();
      if (r < 2) GUILayout.Space(2);
    }
    GUILayout.EndVertical();
    GUILayout.Space(8);
    GUILayout.Label(Plugin.WindowDock.Value == Dock.Free ? "DRAG TO MOVE" : "OR DRAG TO MOVE",
                    ctlLabel, GUILayout.ExpandWidth(false));
    GUILayout.FlexibleSpace();
    // Works in both windows; in the shop it is the only way the review goes away, apart from the
    // hotkey.
    if (GUILayout.Button("<b>X</b>", closeBtn, GUILayout.Width(30), GUILayout.Height(26))) CloseAll();
    GUILayout.EndHorizontal();
    Paper.Rule(Ink.Faint, 1, 0, 0, 12);
  }

  // ---------------- the paper ----------------

  static string Money(float v) => "$" + Mathf.RoundToInt(v).ToString("N0");

  /// <summary>
  /// Signs are handled outside Money, so -1234.4 shows as "-$1,234", with the group separator set
  /// by the current culture.
  /// </summary>
  static string Net(float v) => v < 0 ? "-" + Money(-v) : Money(v);

  void DrawLedger(int id) {
    Controls();
    Header(showRun ? "WHOLE RUN TO DATE" : "THIS LEVEL", shownInvoiceNo);
    GUILayout.Label("<i>\"" + quip + "\"</i>", quote);
    GUILayout.Space(10);

    GUILayout.BeginHorizontal();
    int tab = GUILayout.Toolbar(showRun ? 1 : 0, new[] { "THIS LEVEL", "WHOLE RUN" }, tabStyle, GUILayout.Width(300));
    // Switching tabs refreshes immediately instead of waiting up to 0.5s, so the table never shows
    // the other tab's numbers.
    if (tab != (showRun ? 1 : 0)) { showRun = tab == 1; Refresh(); }
    GUILayout.FlexibleSpace();
    GUILayout.EndHorizontal();
    GUILayout.Space(8);

    // Beyond eight rows, the table scrolls inside a 330-high view while the total stays outside it
    // and is always visible.
    if (rows.Count > 8) {
      scroll = GUILayout.BeginScrollView(scroll, GUILayout.Height(330));
      Table(false);
      GUILayout.EndScrollView();
      Total();
    } else {
      Table(false);
      Total();
    }

    Awards();
    Paper.Rule(Ink.Rule, 2, 6, 4, Margin);
    GUILayout.BeginHorizontal();
    GUILayout.Label(footer, small, GUILayout.ExpandWidth(true));
    GUILayout.Label($"[{Plugin.MenuKey.Value}] CLOSE", smallRight, GUILayout.ExpandWidth(false));
    GUILayout.EndHorizontal();
    StampOn("REVIEWED");
    // Called last so the controls above take their clicks first; the top 120 units of the window
    // act as the drag handle.
    GUI.DragWindow(new Rect(0, 0, 10000, 120));
  }

  // the end-of-round / end-of-run sheet: the same paper, looked at once, politely
  void DrawReview(int id) {
    Controls();
    Header(reviewRunOver ? "RUN TERMINATED · FINAL NOTICE" : "SHIFT COMPLETE", shownInvoiceNo);
    GUILayout.Label("<i>\"" + reviewQuip + "\"</i>", quote);
    GUILayout.Space(12);

    Table(true);
    Total();
    Awards();

    Paper.Rule(Ink.Rule, 2, 6, 4, Margin);
    // The countdown is rounded and never goes below 0.
    int left = Mathf.Max(0, Mathf.RoundToInt(reviewHideAt - Time.realtimeSinceStartup));
    GUILayout.BeginHorizontal();
    // In the shop, Update never times the review out, so the footer asks for a manual close.
    GUILayout.Label(inShopNow ? "CLICK X TO FILE THIS NOTICE AWAY."
                              : $"THIS NOTICE SELF-DESTRUCTS IN {left}s", small, GUILayout.ExpandWidth(true));
    GUILayout.Label($"[{Plugin.MenuKey.Value}] FILE FOR LATER", smallRight, GUILayout.ExpandWidth(false));
    GUILayout.EndHorizontal();

    StampOn(reviewRunOver ? "FINAL NOTICE" : "REVIEWED");
    GUI.DragWindow(new Rect(0, 0, 10000, 120));
  }

  // ---------------- pieces of it ----------------

  void Header(string what, int no) {
    GUILayout.BeginHorizontal();
    GUILayout.BeginVertical();
    // The "FINAL INVOICE" title appears only on an automatic run-over review, never on the
    // manually opened ledger.
    GUILayout.Label(reviewRunOver && !open ? "<b>FINAL INVOICE</b>" : "<b>PERFORMANCE INVOICE</b>", bigTitle);
    string shift = shifts >= 0 ? $" · SHIFTS COMPLETED: {shifts}" : "";
    GUILayout.Label($"ISSUED BY THE TAXMAN · {what}{shift}", sub);
    GUILayout.EndVertical();
    GUILayout.FlexibleSpace();
    GUILayout.BeginVertical(GUILayout.Width(170));
    // The number is padded to four digits, so 7 shows as "0007".
    GUILayout.Label($"INVOICE Nº {no:0000}", subRight);
    GUILayout.Label("PAYABLE: FOREVER", subRight);
    GUILayout.EndVertical();
    GUILayout.EndHorizontal();
    GUILayout.Space(10);
  }

  void Table(bool review) {
    GUILayout.BeginHorizontal();
    for (int i = 0; i < Cols.Length; i++)
      GUILayout.Label("<b>" + Cols[i].Head + "</b>", i == 0 ? colHeadLeft : colHead, GUILayout.Width(Cols[i].Width));
    GUILayout.EndHorizontal();
    Paper.Rule(Ink.Black, 2, 0, 0, 6);

    // With no rows, the table shows a placeholder line and Total draws nothing.
    if (rows.Count == 0) {
      GUILayout.Label("NO ENTRIES YET. GO TO WORK.", cellLeft);
      GUILayout.Space(4);
      return;
    }

    for (int n = 0; n < rows.Count; n++) {
      (string name, Line l, bool world) = rows[n];
      // For example, 5000 hauled minus 1200 damage and 800 broken gives a net of 3000; a negative
      // net turns red, except on the grey world line.
      float net = l.HaulMoney - l.DamageMoney - l.BrokenMoney;

      GUILayout.BeginHorizontal();
      Cell(world ? name : "<b>" + name + "</b>", 0, world ? cellGreyLeft : cellLeft);
      GUIStyle c = world ? cellGrey : cell;
      Cell(l.Hits.ToString(), 1, c);
      Cell(Money(l.DamageMoney), 2, c);
      Cell(l.Broken.ToString(), 3, c);
      Cell(Money(l.BrokenMoney), 4, c);
      Cell(l.Hauled.ToString(), 5, c);
      Cell(Money(l.HaulMoney), 6, c);
      // The world line shows dashes for HP and deaths, although Total still adds its values in.
      Cell(world ? "–" : l.HpLost.ToString(), 7, c);
      Cell(world ? "–" : l.Deaths.ToString(), 8, c);
      Cell(world ? Net(net) : "<b>" + Net(net) + "</b>", 9, world ? cellGrey : net < 0 ? cellRed : cell);
      GUILayout.EndHorizontal();
      // Rules go only between rows, never after the last one.
      if (n < rows.Count - 1) Paper.Rule(Ink.Rule, 1, 2, 3, 8);
    }
  }

  void Total() {
    // Matches Table's empty case, so an empty sheet shows no zero total.
    if (rows.Count == 0) return;
    Paper.DoubleRule(Ink.Black, 10);
    float net = total.HaulMoney - total.DamageMoney - total.BrokenMoney;
    GUILayout.BeginHorizontal();
    Cell("<b>TOTAL DUE</b>", 0, cellBoldLeft);
    Cell($"<b>{total.Hits}</b>", 1, cellBold);
    Cell("<b>" + Money(total.DamageMoney) + "</b>", 2, cellBold);
    Cell($"<b>{total.Broken}</b>", 3, cellBold);
    Cell("<b>" + Money(total.BrokenMoney) + "</b>", 4, cellBold);
    Cell($"<b>{total.Hauled}</b>", 5, cellBold);
    Cell("<b>" + Money(total.HaulMoney) + "</b>", 6, cellBold);
    Cell($"<b>{total.HpLost}</b>", 7, cellBold);
    Cell($"<b>{total.Deaths}</b>", 8, cellBold);
    Cell("<b>" + Net(net) + "</b>", 9, net < 0 ? cellRed : cellBold);
    GUILayout.EndHorizontal();
  }

  static void Cell(string text, int col, GUIStyle style) => GUILayout.Label(text, style, GUILayout.Width(Cols[col].Width));

  // three award cards side by side, 18px apart
  static readonly float CardWidth = 832f / 3;

  void Awards() {
    if (awards.Count == 0) return;
    GUILayout.Space(Margin);
    GUILayout.BeginHorizontal();
    for (int i = 0; i < awards.Count; i++) {
      (string label, string name, string note, bool red) = awards[i];
      // The gap goes only between cards, never before the first.
      if (i > 0) GUILayout.Space(18);
      GUILayout.BeginVertical(GUILayout.Width(CardWidth));
      Paper.Rule(red ? Ink.Red : Ink.Black, 2, 0, 0, 0);
      GUILayout.Space(6);
      GUILayout.Label(label, red ? awardLabelRed : awardLabel);
      GUILayout.Label("<b>" + name + "</b>", red ? awardNameRed : awardName);
      GUILayout.Label(note, red ? awardDetailRed : awardDetail);
      GUILayout.EndVertical();
    }
    GUILayout.FlexibleSpace();   // keep any stragglers as cards, not a stretched gap
    GUILayout.EndHorizontal();
  }

  // the slanted stamp, near the top right of the sheet
  void StampOn(string text) {
    float w = Paper.StampWidth(text, 34);
    // The x position is based on the measured stamp width, so the stamp's right edge stays 36
    // units in from the window width whatever the text.
    Paper.Stamp(new Rect(Width - 26 - w - 10, 138, w, 54), "<b>" + text + "</b>", Ink.A(Ink.Red, 0.8f), -9, stamp, TextAnchor.MiddleCenter);
  }
}
