/*
 * Drives a plant combo outcome that keeps launching rolling vines from the caster. InitialisePhase
 * builds one crit HitData and starts a looping 3D sound at the caster. ActivateEffects starts the
 * SendVines coroutine, which picks a direction every m_VineDispatchDelay seconds and calls
 * SpawnVine. SpawnVine plays the vine FX and hands it the shared hit data through
 * PlantOutcomeVine.Init. ManagePhaseDone stops the coroutine and the loop sound.
 */
using UnityEngine;

using BelmeZa;
using System.Collections;

public class PlantOutcome : ComboPowerOutcome
{
    private const float MAX_RANGE = 30;

    private PlantOutcomeData mData;
    /// <summary>
    /// Created once in InitialisePhase and passed to every vine, so all vines deal the same flat
    /// damage and attack power percent, and each is flagged as a crit.
    /// </summary>
    private HitData          mHitData;

    private AudioObject      mLoopSFX;

    public PlantOutcome()
    {
    
    }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as PlantOutcomeData;
        mHitData = new HitData(mData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
                    {
                        AttackPowerPercent = mData.m_AttackPowerPercent, 
                        IsCrit = true,
                        PowerColor = aPowerData.PowerColor
                    };
        
    
    
        mLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(mData.m_LoopSFX, m_Caster.Position,0f, 500f);
        if(mLoopSFX)
        {
                    // Clearing the field when the sound finishes lets ManagePhaseDone skip a loop
                    // that has already ended.
                    mLoopSFX.SetPlayingCompleteCallback (delegate(IAudioObject aAudioObject) 
                                                        { 
                                                            mLoopSFX = null;
                                                        });
        }
    }

    public override void ActivateEffects()
    {
        StartCoroutine("SendVines");
    }
    
    IEnumerator SendVines()
    {
        while(true)
        {
            // Aims at the farthest enemy within MAX_RANGE (30). With no enemy in range, the value
            // comes from GetRandomPositionAround instead, so a vine is still sent each cycle.
            CharacterController aEnemy = CombatEnemyUtil.GetFarthestEnemyInRange(m_Caster.Position, MAX_RANGE);
            Vector3 vDirection;
            if(aEnemy)
            {
                vDirection = aEnemy.Position - m_Caster.Position;
            }
            else
            {
                vDirection = CombatEnemyUtil.GetRandomPositionAround(m_Caster.transform, MAX_RANGE, 0f, 0.7f);
            }
            SpawnVine(vDirection);
            // With the default 2 second delay, a vine leaves about every 2 seconds until
            // ManagePhaseDone stops this loop.
            yield return new WaitForSeconds(mData.m_VineDispatchDelay);
        }
    }
    
    void SpawnVine(Vector3 direction)
    {
        // Zeroing y keeps the vine's facing and its push horizontal, even when the target stands
        // higher or lower than the caster.
        direction.y = 0f;
        PlayingFX playingFX = PlayComboFX(mData.mVineFX, 
                                            m_Caster.Position, Vector3.zero, 
                                            m_Duration, m_Duration - 1.0f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(mData.m_VineSFX, playingFX.transform.position,0f, 500f);
            
            
        // The facing is set after the FX spawns at the caster, and the same flattened direction
        // goes to the vine, which pushes itself along it.
        playingFX.transform.forward = direction.normalized;
        
        playingFX.GetComponentInChildren<PlantOutcomeVine>().Init(mData, direction, mHitData, mData.m_VineMoveSpeed);
    }
    
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Stopping by name halts only SendVines, and vines already launched keep running their own
        // coroutines. A canceled phase passes 0 to Stop and a normal end passes 1, the same slot
        // that ProtectionOutcome fills with a fade duration.
        base.StopCoroutine("SendVines");
        if(mLoopSFX)
            mLoopSFX.Stop(aIsPhaseCanceled  ?  0  :  1  );
    }
}
