/*
 * Rains ice shards over a zone during the behavior phase. ActivateEffects plays the rain and zone
 * effects one unit above this object and starts MakeItRain. That coroutine starts a looping 3D
 * sound, then spawns one shard per interval at a random point around the zone effect.
 * InitialisePhase must run first, since it computes that interval. ManagePhaseDone stops the
 * coroutine and the loop sound.
 */
using UnityEngine;
using System.Collections;

public class IceBehavior : ComboPowerBehavior
{
    const string ZONE_APPEAR_SFX = "IceBehaviorAppear_SFX";
    const string ZONE_LOOP_SFX = "IceBehaviorFallLoop_SFX";
    const float Y_OFFSET = 1.0f;

    IceBehaviorData mData;
    WaitForSeconds mSpawnShardInterval;
    PlayingFX mZoneVFX;
    AudioObject mLoopSfx;
    
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as IceBehaviorData;
        // Spreads the shards evenly across the phase. For example, a 10 s duration with 20 shards
        // waits 0.5 s between shards. The wait object is cached once and reused on each iteration.
        mSpawnShardInterval = new WaitForSeconds(m_Duration / mData.m_Num_Of_Shards);
    }

    public override void ActivateEffects()
    {
        Vector3 SpawnPoint = new Vector3()
        {
            x = transform.position.x,
            y = transform.position.y + Y_OFFSET,
            z = transform.position.z
        };

        PlayComboFX(mData.m_RainFX, SpawnPoint, Vector3.zero, m_Duration + 1.0f, m_Duration);
        mZoneVFX = PlayComboFX(mData.m_ZoneFX, SpawnPoint, Vector3.zero, m_Duration + 1.0f, m_Duration);
        StartCoroutine("MakeItRain");        
    }

    IEnumerator MakeItRain()
    {
        mLoopSfx = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(ZONE_LOOP_SFX, mZoneVFX.transform.position, 0f, 500f);

        if (mLoopSfx)
        {
            mLoopSfx.SetPlayingCompleteCallback((BelmeZa.IAudioObject aAudioObject) => {
                // Clears the reference once the sound finishes, so ManagePhaseDone skips a sound
                // that has already ended.
                mLoopSfx = null;
            });
        }

        while (true)
        {            
            yield return mSpawnShardInterval;                       

            Vector3 shardPos = CombatEnemyUtil.GetRandomPositionAround(mZoneVFX.transform, mData.m_BehaviourRange, 0f, mData.m_IceShardStartHeight);
            PlayingFX iceShard = PlayComboFX(mData.m_ShardFX, shardPos, Vector3.zero, m_Duration);
            iceShard.GetComponent<IceBehaviorShard>().Init(mData, m_PowerData, m_Caster);
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {                
        StopCoroutine("MakeItRain");

        if (mLoopSfx)
        {
            // Passes 0 when the phase is canceled and 1 on a normal finish.
            mLoopSfx.Stop( aIsPhaseCanceled ? 0f : 1f);
            mLoopSfx = null;
        }
    }
}
