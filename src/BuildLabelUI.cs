using UnityEngine;

/// <summary>
/// Creates the build label for the Team City automated builds.
/// </summary>
public class BuildLabelUI : MonoBehaviour
{
  /// <summary>
  /// Label to display build data
  /// </summary> 
  public UILabel buildLabel; 

  /// <summary>
  /// Creates the final string used to replace the label text.
  /// </summary> 
  public static string LabelText
  {
    get
    {
      var prefix = "SotA.PreAlpha.";
      // Label layout is SotA.PreAlpha.<Platform>.<Bit>.<Build>.Date.<Date>.
      var versioning = GameVersion.Platform + "." + GameVersion.Bit + "." + GameVersion.Build + ".Date." + GameVersion.Date;
      var finalResult = prefix + versioning;

      // If we are committing to source control the build number becomes "0"
      if (GameVersion.Build == 0)
      {
        // An empty string hides the label text without disabling the component.
        finalResult = string.Empty;
      }

      return finalResult;
    }
  }

  /// <summary>
  /// Start instantiation.
  /// </summary> 
  void Start()
  {
    // The label reference is optional; without one, Start does nothing.
    if (buildLabel != null)
    {
      buildLabel.text = LabelText;
    }
  }
}
