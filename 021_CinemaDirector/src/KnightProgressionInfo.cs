/*
 * Keeps a knight's current-level and next-level progression rows. InitLevelProgression copies new
 * data into these rows, records the knight type and marks the info initialized.
 */
using System;

[Serializable]
public class KnightProgressionInfo
{
	public KnightLevelProgression CurrentLevelProgression = new KnightLevelProgression();
	public KnightLevelProgression NextLevelProgression = new KnightLevelProgression();

	public EKnightType m_KnightType;
	/// <summary>
	/// This stays false on a freshly constructed info until InitLevelProgression runs.
	/// </summary>
	public bool IsInitialized;

	// Methods

    public void InitLevelProgression(KnightLevelProgression aCurrentLevelData, KnightLevelProgression aNextLeveData, EKnightType aType)
    {
        // Both progression fields keep the instances created when the info was constructed; only
        // CopyFrom is called on them.
        this.CurrentLevelProgression.CopyFrom(aCurrentLevelData);
        this.NextLevelProgression.CopyFrom(aNextLeveData);
		m_KnightType = aType;
		IsInitialized = true;
    }
}
