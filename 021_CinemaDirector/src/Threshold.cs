/// <summary>
/// A named step of a ratio scale: the string applies from m_Minimum up to the next step.
/// </summary>
public struct Threshold
{
	public float m_Minimum;
	public string m_String;
}
