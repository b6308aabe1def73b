// Stand-in for the NGUI widgets the project's scripts theme: plain components that hold what is
// set on them; nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
  public enum Effect
  {
    None,
    Shadow,
    Outline,
  }

  public string text;
  public UIFont bitmapFont;
  public Color color = Color.white;
  public Effect effectStyle;
  public Color effectColor = Color.black;
  public Vector2 effectDistance;
}

public class UIFont : MonoBehaviour
{
}
