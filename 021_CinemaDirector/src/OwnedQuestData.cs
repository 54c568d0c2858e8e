/*
 * Serializable per-quest record of an index plus owned, displayed and toast-shown flags.
 */
using System;

[Serializable]
public class OwnedQuestData
{
    public int m_Index;
    public bool m_IsOwned;
    public bool m_IsDisplayed;
    public bool m_HasShownToast;
}
