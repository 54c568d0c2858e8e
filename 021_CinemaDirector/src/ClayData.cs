public class ClayData : KnightData
{
    /// <summary>
    /// Golden helmet texture used only by this knight type.
    /// </summary>
    public EquipmentTextureInfo m_GoldenClayHelm;
}
