using UnityEngine;

/// <summary>
/// Line drawn with its own material (the chain of the wrecking wrath power).
/// </summary>
public class AdvancedLineRenderer : MonoBehaviour
{
	public Material lineMaterial;
}
