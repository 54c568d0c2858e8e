/// <summary>
/// Drop and FX fade settings that SeaDragonTrailEffect.Init copies when the trail starts.
/// </summary>
public class SeaDragonTrailEffectData : TrailEffectData
{
    public float m_MinDistBetweenDrops = 2f;
    public float m_TrailFXFadeTime;
    public float m_DropFrequency;
    public bool m_OnlyUseDistanceForColliderDrop;
    public float m_MaxSmokeLifetime = 5f;
}
