/*
 * Runs the sea dragon power's trail on top of TrailEffect. Init reads the shared power data and
 * this trail's data, fixes the trail and power deadlines, and starts a delayed coroutine that
 * stops collider drops and spawns a wave from the dropped colliders. Each drop pairs a visual FX
 * from CreateColliderFX with the collider then passed to ColliderDropped, and two dictionaries
 * keep that pairing both ways for the wave. Enemies inside the trail get an untimed speed change
 * that leaving the trail ends. DestroyTrail and EffectDone release the remaining FX, the step
 * sound and the wave.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Assertions;
using BelmeZa;

public class SeaDragonTrailEffect : TrailEffect
{
    SeaDragonData m_Data;
    float m_TimeEndTrail;
    float m_TimeEndPower;
    float m_SpeedModifier;
    float m_MaxSmokeLifetime;
    float m_TrailSingleFadeTime;
    PlayingFX m_WaveFX;
    PlayingFX m_LastCreatedSingleFX;
    SeaDragonWave m_WaveScript;
    AudioObject m_StepSFX;

    ///Récupérer le FX peu importe le trailcollider qui l'a instantié
    HashSet<PlayingFX> m_FXs = new HashSet<PlayingFX>();

    Dictionary<TrailCollider, PlayingFX> m_FXLinkedToTrailCollider = new Dictionary<TrailCollider, PlayingFX>();
    Dictionary<PlayingFX, TrailCollider> m_TrailColliderLinkedToFX = new Dictionary<PlayingFX, TrailCollider>();

    public override void Init(StatusEffectData aData)
    {
        // The power data is looked up by power type rather than taken from aData; aData only
        // supplies the drop and fade settings read below.
        m_Data = PowerUtil.GetPowerData(EPower.SEA_DRAGON).SpecificData as SeaDragonData;
        SeaDragonTrailEffectData data = aData as SeaDragonTrailEffectData;

        m_SpeedModifier = m_Data.SpeedModifier;
        m_Data.m_Caster = m_Caster;
        m_WaveScript = null;
        m_WaveFX = null;

        m_TimeEndTrail = Time.time + m_Data.m_TrailDuration;
        m_TimeEndPower = Time.time + mDuration;
        m_MinDistBetweenDrops = data.m_MinDistBetweenDrops;
        m_DropFrequency = data.m_DropFrequency;
        m_UseDistanceOnlyForColliderDrop = data.m_OnlyUseDistanceForColliderDrop;

        m_MaxSmokeLifetime = m_Data.m_MaxTrailSegmentLifetime;
        m_TrailSingleFadeTime = data.m_TrailFXFadeTime;

        base.Init(aData);
        StartCoroutine(StartWaveAfterDelay(m_Data.m_DelayBeforeWaveStart));
    }

    IEnumerator StartWaveAfterDelay(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);

        StopDroppingColliders();
        SpawnWave();
    }

    protected override PlayingFX CreateColliderFX()
    {
        float duration = GetDurationForColliderAndFX();
        // The visual FX lives for the capped duration plus the fade time, so it can fade out after
        // its particles end; the last one created is kept for ColliderDropped.
        m_LastCreatedSingleFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TrailFX_Single, this.transform.position, Vector3.zero,
            duration + m_TrailSingleFadeTime, "Power", duration, false);

        // The pool callback removes the FX from m_FXs and from both link dictionaries once it is
        // recycled.
        m_LastCreatedSingleFX.OnAddedToPool += FXAddedToPool;
        m_FXs.Add(m_LastCreatedSingleFX);

        foreach (ParticleSystem ps in m_LastCreatedSingleFX.GetComponentsInChildren<ParticleSystem>(true))
        {
            ParticleSystem.MainModule main = ps.main;
            main.startLifetime = duration;
        }

        // The collider FX returned to the base class lives for the whole remaining power time, not
        // the capped trail duration.
        float powerTimeLeft = m_TimeEndPower - Time.time;
        return MonoSingleton<FXManager>.Instance.PlayFX(m_ColliderRData, powerTimeLeft, "Power", powerTimeLeft, false);
    }

    float GetDurationForColliderAndFX()
    {
        // Time left before the trail ends, capped by m_MaxSmokeLifetime when that is positive;
        // e.g. 8 s left with a cap of 5 gives 5, while a cap of 0 leaves 8.
        float duration = m_TimeEndTrail - Time.time;
        if (m_MaxSmokeLifetime > 0 && duration > m_MaxSmokeLifetime)
        {
            duration = m_MaxSmokeLifetime;
        }

        return duration;
    }

    void FXAddedToPool(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= FXAddedToPool;
        m_FXs.Remove(aFX);

        // Only FX already linked to a collider have dictionary entries to remove.
        if (m_TrailColliderLinkedToFX.ContainsKey(aFX))
        {
            TrailCollider col = m_TrailColliderLinkedToFX[aFX];
            m_FXLinkedToTrailCollider.Remove(col);
            m_TrailColliderLinkedToFX.Remove(aFX);
        }
    }

    protected override void ColliderDropped(TrailCollider aCollider)
    {
        // The step sound is parented to this transform so it follows the character; the completion
        // callback clears m_StepSFX so EffectDone only stops a sound still playing.
        m_StepSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("SeaDragon_Footstep_SFX", transform, 1, 0);
        if (m_StepSFX != null)
            m_StepSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject) { m_StepSFX = null; });
        // Links the collider to the FX from the latest CreateColliderFX call; Dictionary.Add
        // throws if either key is already present, so each drop needs its own new FX.
        m_FXLinkedToTrailCollider.Add(aCollider, m_LastCreatedSingleFX);
        m_TrailColliderLinkedToFX.Add(m_LastCreatedSingleFX, aCollider);
    }

    protected override void CharacterEnteredTrail(CharacterController aEnemy)
    {
        ChangeGlobalSpeedEffect changeSpeed = aEnemy.AddStatusEffect<ChangeGlobalSpeedEffect>(m_Data.GenericData.PowerColor);
        if (changeSpeed != null)
        {
            ChangeGlobalSpeedEffectData data = new ChangeGlobalSpeedEffectData();
            data.m_SpeedMultiplier = m_SpeedModifier;
            // Duration -1 keeps StatusEffect.Update from counting the speed change down, so it
            // lasts until CharacterLeavedTrail ends it.
            data.m_Duration = -1f;
            data.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
            data.m_PowerColor = m_Data.GenericData.PowerColor;
            data.m_PowerElement = m_StatusElement;

            changeSpeed.Init(data);
        }
    }

    protected override void CharacterLeavedTrail(CharacterController aEnemy)
    {
        // Ends the first ChangeGlobalSpeedEffect found on the enemy's GameObject, if there is one.
        ChangeGlobalSpeedEffect effect = aEnemy.gameObject.GetComponent<ChangeGlobalSpeedEffect>();

        if (effect != null)
        {
            effect.EndEffect();
        }
    }

    protected override void DestroyTrail()
    {
        // Iterates over a copy because pooling an FX can run FXAddedToPool, which removes it from
        // m_FXs while the set would otherwise be enumerated.
        List<PlayingFX> listFx = m_FXs.ToList();
        for (int i = listFx.Count - 1; i >= 0; i--)
        {
            if (listFx[i] != null)
            {
                listFx[i].AddToPool();
            }
        }
        listFx.Clear();

        m_FXs.Clear();
        m_FXLinkedToTrailCollider.Clear();
        m_TrailColliderLinkedToFX.Clear();

        base.DestroyTrail();
    }

    protected override void EffectDone()
    {
        if (m_StepSFX != null)
        {
            m_StepSFX.Stop();
            m_StepSFX = null;
        }
        StopDroppingColliders();

        StopCoroutine("StartWaveAfterDelay");

        if (m_WaveScript != null)
        {
            // Unsubscribes before killing the wave, then drops the reference so this block runs at
            // most once.
            m_WaveScript.OnWaveCrush -= OnWaveCrush;
            m_WaveScript.KillWave();
            m_WaveScript = null;
        }

        if (m_WaveFX != null)
        {
            m_WaveFX.AddToPool();
            m_WaveFX = null;
        }

        base.EffectDone();
    }

    void SpawnWave()
    {
        // Two colliders are needed: the first gives the wave's start position and the second its
        // facing, measured from this transform's current position. With fewer, no wave is spawned.
        if (mColliderList.Count > 1)
        {
            Vector3 position = mColliderList[0].transform.position;
            m_WaveFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_WaveFX, position, Vector3.forward, 0, "Power", -1f);
            m_WaveFX.transform.rotation = Quaternion.LookRotation(mColliderList[1].transform.position - this.transform.position, Vector3.up);

            // The first collider is destroyed once the wave sits on it, before the list is handed
            // to the wave.
            mColliderList[0].DestroyCollider();
            m_WaveScript = m_WaveFX.GetComponent<SeaDragonWave>();
            m_WaveScript.OnWaveCrush += OnWaveCrush;

            // Le paramètre mColliderList peut contenir une référence à un trailCollider qui a été détruis
            // juste avant. Faire attention à la gestion de la liste
            m_WaveScript.Init(m_Data, mColliderList, m_FXLinkedToTrailCollider);
        }
    }

    void OnWaveCrush()
    {
        m_WaveScript.OnWaveCrush -= OnWaveCrush;
        // Ends the whole power through PowerActivationManager by power ID instead of waiting for
        // the power's duration.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_Data.GenericData.PowerID);
    }
}
