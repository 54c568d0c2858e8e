using UnityEngine.UI;

/// <summary>
/// The game's scrollbar; its images are ImageIgloo.
/// </summary>
public class ScrollbarIgloo : Scrollbar
{
}
