using UnityEngine.UI;

/// <summary>
/// The game's slider; its images are ImageIgloo.
/// </summary>
public class SliderIgloo : Slider
{
}
