/*
 * Serializable array of PowerQuestStatus entries, starting empty rather than null.
 */
using System;

[Serializable]
public class PowerQuestProgressionSaveData
{
    public PowerQuestStatus[] m_PowerQuestStatusList = new PowerQuestStatus[0];
}
