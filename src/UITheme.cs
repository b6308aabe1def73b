using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Provides fonts from a theme to UI labels.
/// This is essentially a key/value store where the key
/// is the theme font name and the value is the font style.
/// </summary>
[ExecuteInEditMode]
public class UITheme : MonoBehaviour
{
  [Serializable]
  public class FontEntry
  {
    public string m_name;
    public FontStyle m_style;
  }

  [Serializable]
  public class FontStyle
  {
    public UIFont m_font;
    public Color m_fontColor = Color.white;
    public bool m_shadow;
    public Color m_shadowColor = Color.black;
    public float m_shadowDistance;
  }

  /// <summary>
  /// Each Awake overwrites this, so the last theme to wake is the one every label uses.
  /// </summary>
  static UITheme m_instance;
  public FontEntry[] m_fontEntries;

  // Only used during runtime not inside Unity editor.
  private readonly Dictionary<string, FontStyle> m_fontLookup = new Dictionary<string, FontStyle>();

  public static UITheme Instance
  {
    get { return m_instance; }
  }

  protected void Awake()
  {
    // Set before the lookup is built, so Instance is assigned even if building the lookup throws.
    m_instance = this;

    // Create a dictionary at startup for runtime local font lookup
    if (Application.isPlaying)
    {
      foreach (FontEntry fe in m_fontEntries)
      {
        // Keys are lower-cased, which makes lookups case-insensitive. Names must be non-null and
        // unique ignoring case, or Add throws and the remaining entries are skipped.
        m_fontLookup.Add(fe.m_name.ToLower(), fe.m_style);
      }
    }
  }

  /// <summary>
  /// Returns a theme font based on name.
  /// </summary>
  public FontStyle GetFont(string name)
  {
    string lower = name.ToLower();

    // Check runtime first
    if (Application.isPlaying)
    {
      // At runtime only the dictionary is consulted, so entries added to m_fontEntries after Awake
      // are not found.
      if (m_fontLookup.ContainsKey(lower))
      {
        return m_fontLookup[lower];
      }
    }
    else
    {
      // If not runtime, look up font style in array, since dictionary wouldn't be avaiable.
      foreach (FontEntry font_entry in m_fontEntries)
      {
        if (font_entry.m_name.ToLower() == lower)
        {
          return font_entry.m_style;
        }
      }
    }

    // Font with specified name not found.
    PortDebug.LogError(string.Format("Font {0} not found in theme.", name));
    // Callers treat null as "use the default font".
    return null;
  }

  public FontStyle GetFontDefault()
  {
    // The first entry is the default, so the order of m_fontEntries matters.
    if (m_fontEntries.Length > 0)
    {
      return m_fontEntries[0].m_style;
    }

    PortDebug.LogError("No default font defined!");
    return null;
  }
}
