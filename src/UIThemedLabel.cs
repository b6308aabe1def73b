using UnityEngine;

/// <summary>
/// Allows themeing of UI Labels. When used, the theme will assign
/// font attributes to labels based on the themed font. When not used,
/// labels are not themed and will not change fonts.
/// </summary>
[ExecuteInEditMode]
public class UIThemedLabel : MonoBehaviour
{
  /// <summary>
  /// The theme font to apply to this label.
  /// </summary>
  public string FontTheme;
  /// <summary>
  /// All UILabel components on this GameObject are themed together with one theme name.
  /// </summary>
  UILabel[] _labels;

  void Awake()
  {
    _labels = gameObject.GetComponents<UILabel>();
  }

  void Start()
  {
    // Re-fetched before each apply so labels added since Awake are included.
    _labels = gameObject.GetComponents<UILabel>();
    SetFont();
  }

  void OnEnable()
  {
    _labels = gameObject.GetComponents<UILabel>();
    SetFont();
  }

  /// <summary>
  /// Get from the font theme and configure this label based on the theme's
  /// settings.
  /// </summary>
  public void SetFont()
  {
    foreach (UILabel l in _labels)
    {
      SetFont(l, FontTheme);
    }
  }

  /// <summary>
  /// Set the label's font theme based on name
  /// </summary>
  public static void SetFont(UILabel label, string name)
  {
    // The theme needs at least one font entry; otherwise both lookups return null and reading the
    // style's fields throws.
    UITheme.FontStyle font = null;

    if (UITheme.Instance == null)
    {
      // In-game labels should not require themes.
      return;
    }

    // A null name skips the named lookup, which also avoids the error log; an unknown name logs
    // and then falls back to the default.
    if (name != null)
    {
      font = UITheme.Instance.GetFont(name);
    }

    // Return default if not specified.
    if (font == null)
    {
      // No theme specified, always use defaults
      font = UITheme.Instance.GetFontDefault();
    }

    // Font
    label.bitmapFont = font.m_font;
    label.color = font.m_fontColor;

    // Shadow
    if (font.m_shadow)
    {
      label.effectStyle = UILabel.Effect.Shadow;
      label.effectColor = font.m_shadowColor;
      // One distance serves both axes; for example, 2 gives an offset of (2, 2).
      label.effectDistance = new Vector2(font.m_shadowDistance, font.m_shadowDistance);
    }
    else
    {
      // Setting None explicitly clears any shadow left by an earlier theme.
      label.effectStyle = UILabel.Effect.None;
    }
  }
}
