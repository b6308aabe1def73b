/*
 * Tests the build label, the font theme and themed labels by building components on game objects
 * and calling their engine messages directly. CreateTheme assigns the entries while its object is
 * inactive, so activation runs Awake on a complete theme. The tests then find that theme as
 * UITheme.Instance.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class UiTests
{
  /// <summary>
  /// Both fonts are shared by every theme so that identity checks can use Assert.Same.
  /// </summary>
  private static readonly UIFont s_bodyFont = new UIFont();
  private static readonly UIFont s_titleFont = new UIFont();

  /// <summary>
  /// A theme as a scene holds it: Body first (the default), then Title with a shadow.
  /// </summary>
  private static UITheme CreateTheme()
  {
    var gameObject = new GameObject("Theme");
    gameObject.SetActive(false);
    UITheme theme = gameObject.AddComponent<UITheme>();
    theme.m_fontEntries = new[]
    {
      new UITheme.FontEntry { m_name = "Body", m_style = new UITheme.FontStyle { m_font = s_bodyFont } },
      new UITheme.FontEntry
      {
        m_name = "Title",
        m_style = new UITheme.FontStyle
        {
          m_font = s_titleFont, m_fontColor = new Color(1, 0, 0, 1), m_shadow = true, m_shadowDistance = 2,
        },
      },
    };
    gameObject.SetActive(true);
    return theme;
  }

  [Theory]
  [InlineData(7, "SotA.PreAlpha.Linux.64.7.Date.")]
  [InlineData(0, "")]
  public void BuildLabel_ShowsTheBuildOrNothingForBuildZero(int build, string expectedStart)
  {
    int builtAs = GameVersion.Build;
    // The platform name appears in the expected text, so it is fixed to Linux.
    Application.platform = RuntimePlatform.LinuxPlayer;
    try
    {
      GameVersion.Build = build;
      var gameObject = new GameObject("Build label");
      UILabel label = gameObject.AddComponent<UILabel>();
      gameObject.AddComponent<BuildLabelUI>().buildLabel = label;
      gameObject.SendMessage("Start");

      // Build 7 gives the expected prefix followed by GameVersion.Date, while build 0 leaves the
      // label empty.
      Assert.Equal(build == 0 ? "" : expectedStart + GameVersion.Date, label.text);
    }
    finally
    {
      // Restored so other tests see the build the code was built as.
      GameVersion.Build = builtAs;
    }
  }

  [Fact]
  public void BuildLabel_WithoutALabelStartDoesNothing()
  {
    using (var log = new LogCapture())
    {
      var gameObject = new GameObject("Build label");
      gameObject.AddComponent<BuildLabelUI>();
      // Without a label assigned, Start must log nothing, errors included.
      gameObject.SendMessage("Start");

      Assert.Empty(log.Entries);
    }
  }

  [Fact]
  public void FontTheme_FindsNamesIgnoringCaseAndDefaultsToTheFirstEntry()
  {
    UITheme theme = CreateTheme();

    Assert.Same(theme, UITheme.Instance);
    // Lookup ignores case, and the default is the first entry, Body.
    Assert.Same(s_titleFont, theme.GetFont("tITLE").m_font);
    Assert.Same(s_bodyFont, theme.GetFontDefault().m_font);
  }

  [Fact]
  public void FontTheme_UnknownNameLogsAnErrorAndGivesNull()
  {
    UITheme theme = CreateTheme();
    using (var log = new LogCapture())
    {
      Assert.Null(theme.GetFont("Missing"));

      Assert.Equal(("Font Missing not found in theme.", LogType.Error), (log.Entries[0].Condition, log.Entries[0].Type));
    }
  }

  [Fact]
  public void FontTheme_PlayModeReadsTheLookupBuiltOnAwake_EditorReadsTheArray()
  {
    UITheme theme = CreateTheme();
    var late = new UITheme.FontEntry { m_name = "Late", m_style = new UITheme.FontStyle() };
    theme.m_fontEntries = new[] { theme.m_fontEntries[0], late };
    try
    {
      // Entries changed after Awake are not seen in play mode, because its lookup was built
      // earlier. With isPlaying off, the array is searched instead, still ignoring case.
      Assert.Null(theme.GetFont("Late"));
      Application.isPlaying = false;
      Assert.Same(late.m_style, theme.GetFont("late"));
    }
    finally
    {
      Application.isPlaying = true;
    }
  }

  [Fact]
  public void ThemedLabels_EveryLabelTakesTheNamedFontColorAndShadow()
  {
    CreateTheme();
    var gameObject = new GameObject("Labels");
    // Both labels and the themed label are added while inactive, so activation applies the theme
    // to every UILabel on the object.
    gameObject.SetActive(false);
    gameObject.AddComponent<UILabel>();
    gameObject.AddComponent<UILabel>();
    gameObject.AddComponent<UIThemedLabel>().FontTheme = "title";
    gameObject.SetActive(true);

    foreach (UILabel label in gameObject.GetComponents<UILabel>())
    {
      Assert.Same(s_titleFont, label.bitmapFont);
      Assert.Equal(new Color(1, 0, 0, 1), label.color);
      // A shadowed style gives a black shadow offset by the shadow distance on both axes, so 2
      // becomes (2, 2).
      Assert.Equal(UILabel.Effect.Shadow, label.effectStyle);
      Assert.Equal(Color.black, label.effectColor);
      Assert.Equal(new Vector2(2, 2), label.effectDistance);
    }
  }

  [Fact]
  public void ThemedLabels_UnknownOrNullNameTakesTheDefaultAndClearsTheShadow()
  {
    CreateTheme();
    var label = new GameObject("Label").AddComponent<UILabel>();
    foreach (string name in new[] { "Missing", null })
    {
      UIThemedLabel.SetFont(label, "Title");
      // Title is applied first, so the test sees Missing or null replace a shadowed style with the
      // first entry, a white color and no effect.
      UIThemedLabel.SetFont(label, name);

      Assert.Same(s_bodyFont, label.bitmapFont);
      Assert.Equal(Color.white, label.color);
      Assert.Equal(UILabel.Effect.None, label.effectStyle);
    }
  }

  [Fact]
  public void ThemedLabels_WithoutAThemeLabelsAreUntouched()
  {
    // Clears the current theme through its private static field, so SetFont finds no theme.
    typeof(UITheme).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    var label = new GameObject("Label").AddComponent<UILabel>();

    UIThemedLabel.SetFont(label, "Title");

    Assert.Null(label.bitmapFont);
    Assert.Equal(UILabel.Effect.None, label.effectStyle);
  }
}
