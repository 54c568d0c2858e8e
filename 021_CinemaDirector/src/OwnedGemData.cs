using System;

[Serializable]
public class OwnedGemData
{
    public int m_Index;
    public int m_Durability;
    /// <summary>
    /// Equip slot as int; -1 means not equipped.
    /// </summary>
    public int m_SlotEquipped = -1;
}
