/*
 * Freezes enemies inside a cold zone placed at the current combat zone's centre. InitialisePhase
 * prepares one ParalyzedEffectData, attaches a cast effect to the caster's spine, spawns the zone
 * effect and starts DoTheFreeze. After a one-second delay, that coroutine paralyses enemies
 * already colliding with the zone, then subscribes OnEnterZone so later arrivals are frozen too.
 * ManagePhaseDone removes that subscription. The impact zone transform is what
 * CallConjurationDoneEvent reports.
 */
using UnityEngine;
using System.Collections;

public class IceConjuration : ComboPowerConjuration
{
    const string APPEAR_SFX = "IceConjurationAppear_SFX";
    const float DOWN = 0.13f;
    
    IceConjurationData mData;
    
    ParalyzedEffectData mFreezeData;
    Transform mImpactZone;
    CollisionSampler mColdZone;
    /// <summary>
    /// Created once per instance and awaited by DoTheFreeze.
    /// </summary>
    WaitForSeconds mFreezeDelay = new WaitForSeconds(1.0f);
    
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as IceConjurationData;

        mFreezeData = new ParalyzedEffectData
        {
            m_Caster = m_Caster,
            m_Duration = mData.m_FreezeDuration,
            m_Color = Color.blue,            
            m_PowerColor = aPowerData.PowerColor,
            m_PowerElement = aPowerData.m_PowerElement,
            m_StatusClass = typeof(ParalyzedEffect),
            m_StatusEffectFX = mData.m_GenericFreezeFX,
            m_PoolName = "Power"
        };

        PlayingFX iceFX = PlayComboFX(mData.m_CastFX, m_Caster.Position, Vector3.zero, 5f);
        iceFX.SetFxColor(mData.m_Colors);
        iceFX.transform.SetParent(m_Caster.MechVisualReference.SpineBone);

        //grab the target position
        try
        {
            // Any exception here, for example from a null combat zone, falls back to the caster's
            // transform as the target.
            mImpactZone = BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center;
        }
        catch
        {
            mImpactZone = m_Caster.transform;
        }

        //spawn the cold zone in the target pos        
        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(APPEAR_SFX, mImpactZone.position, 0f, 500f);
        PlayingFX coldZoneVFX = PlayComboFX(mData.m_ConjurFX, mImpactZone.position, Vector3.zero, m_Duration + mData.m_FadeOutTime, mData.m_FadeOutTime);
        Vector3 vfxPos = coldZoneVFX.transform.position;
        vfxPos.Set(mImpactZone.position.x, mImpactZone.position.y - DOWN, mImpactZone.position.z);
        // The zone effect's CollisionSampler supplies both the initial overlap query and the
        // OnCollisionStart event.
        mColdZone = coldZoneVFX.GetComponent<CollisionSampler>();

        StartCoroutine("DoTheFreeze");
    }
    
    //Informs the power that this conjuration is done
    protected override void CallConjurationDoneEvent()
    {
        ConjurationDone(mImpactZone, this);
    }

    //Since children are not initiated at the same time as their parent
    //we need to assume that the parents will have spawned the target zone a bit after here
    IEnumerator DoTheFreeze()
    {
        yield return mFreezeDelay;

        // Only colliders on the enemy layer mask that also have a CharacterController are frozen.
        var enemies = mColdZone.GetCollisions(LayerMaskConstants.ENEMY);
        for (int i = 0; i < enemies.Count; i++)
        {
            CharacterController enemy = enemies[i].GetComponent<CharacterController>();
            if (enemy)
            {
                ApplyFreeze(enemy);
            }
        }
        enemies.Clear();
        enemies = null;

        // Subscribed only after the first sweep. Enemies that arrive during the delay are caught
        // by the sweep if they are still inside.
        mColdZone.OnCollisionStart += OnEnterZone;
    }
    
    void OnEnterZone(GameObject aEnemy)
    {        
        CharacterController enemy = aEnemy.GetComponent<CharacterController>();
        if (enemy)
        {
            ApplyFreeze(enemy);
        }
    }

    void ApplyFreeze(CharacterController aEnemy)
    {        
        // Every freeze initialises its ParalyzedEffect with the shared mFreezeData. A null result
        // skips Init.
        ParalyzedEffect paralyzed = aEnemy.AddStatusEffect<ParalyzedEffect>(mFreezeData.m_PowerColor, false);
        if (paralyzed != null)
            paralyzed.Init(mFreezeData);
    }

    //This will be called when the phase is finished
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Guards the case where mColdZone was never set. Removing a handler that was never added
        // is harmless for a C# event.
        if(mColdZone != null)
            mColdZone.OnCollisionStart -= OnEnterZone;
    }
}
