using System;

[Serializable]
public class QuestProgressionData
{
    /// <summary>
    /// Share quest progress by colour (5 colours).
    /// </summary>
    public int[] m_ShareQuestProgression = new int[5];
}
