public enum EQualitySettings
{
	/// <summary>
	/// Values run 0 to 2 from lowest to highest quality.
	/// </summary>
	Fastest,	// fastest
	Mid,			// simple
	High	// good looking
}
