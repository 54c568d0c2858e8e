/// <summary>
/// Gives the controller a chance to miss; stacked BlindEffects each add their own amount, so the
/// chances sum. Only an instance with no other BlindEffect on the object adds the blind icon and
/// the "Blind" crowd control using BlindBehavior. EffectDone subtracts its own miss chance, and the
/// icon and crowd control are removed only when no other BlindEffect remains.
/// </summary>
public class BlindEffect : CrowdControlEffect
{
    private float mMissChance;

    public BlindEffect()
    {

    }

    public override void Init( StatusEffectData aBlindData )
    {
        BlindEffectData lBlindData = aBlindData as BlindEffectData;
        mMissChance = lBlindData.mMissChance;
        base.Init( aBlindData );

        if( GetComponents<BlindEffect>().Length <= 1 )
        {
            m_Controller.AddIcon( EFX.BLIND_ICON, "CombatGeneric" );
            m_Controller.GetCrowdControlled( new CrowdControlledInfo( "Blind", typeof( BlindBehavior ), ECrowdControlPriority.BLIND, lBlindData.m_PowerColor, null ) );
        }

        m_Controller.AddChanceToMiss( mMissChance );
    }
    protected override void EffectDone()
    {
        m_Controller.AddChanceToMiss( -mMissChance );

        if( GetComponents<BlindEffect>().Length <= 1 )
        {
            m_Controller.RemoveIcon( EFX.BLIND_ICON, "CombatGeneric" );
            m_Controller.ReleaseCrowdControl( "Blind" );
        }

        base.EffectDone();
    }
}
