/// <summary>
/// Settings of a BlindEffect: the chance the blinded character misses.
/// </summary>
public class BlindEffectData : StatusEffectData
{
    public float mMissChance;
}
