/*
 * Lays a trail of pooled collider FX behind a moving object, slows characters inside it, and later
 * sends a wave back along it. Init stores the data and the caster, starts the trail particles and
 * starts a coroutine that drops a collider each time the object has moved far enough. Those
 * colliders report enter and leave events back here. StartWave spawns the wave at the newest
 * collider, and the Wave coroutine eats colliders until none remain or the controlled knight is
 * hit. Kill stops both coroutines and pools the FX.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using BelmeZa.CommonInterface.RData;

public class SparkkChargeSeaDragonTrail : MonoBehaviour, ITrailCollision
{
    #region Members
    private PlayingFX m_TrailFX;
    private PlayingFX m_WaveFX;
    private List<PlayingFX> m_TrailCollidersPlayingFX;

    private CharacterController m_Caster;
    private SparkkChargeSeaDragonTrailData m_Data;
    private SparkkChargeSeaDragonWave m_SeaDragonWave;

    private HitData m_SeaDragonWaveHitData;
    
    private ParticleSystem m_TrailPartcileSystem;

    private Coroutine m_DropColliderCoroutine;
    private Coroutine m_SeaDragonWaveCoroutine;

    // How many trail colliders each character is currently inside.
    private Dictionary<CharacterController, int> m_CharactersInTrail = new Dictionary<CharacterController, int>();
    #endregion

    #region Public Methods
    /// <summary>
    /// Call this before StartWave, since that method and the drop loop read m_Data. A reused
    /// component gets its collider list and enter counts from a previous run cleared here.
    /// </summary>
    public void Init(SparkkChargeSeaDragonTrailData aData, CharacterController aCaster, HitData aWaveHitData)
    {
        if (m_TrailCollidersPlayingFX == null)
        {
            m_TrailCollidersPlayingFX = new List<PlayingFX>();
        }
        else
        {
            m_TrailCollidersPlayingFX.Clear();
        }

        m_CharactersInTrail.Clear();
        m_Caster = aCaster;
        m_Data = aData;
        m_SeaDragonWaveHitData = aWaveHitData;
        StartTrail();
    }

    public void StartWave()
    {
        if (RData.IsNullOrEmpty(m_Data.m_SeaDragonWaveRData))
        {
            return;
        }

        // The wave's facing comes from the last two colliders, so with fewer than two there is no
        // direction and the whole effect is torn down instead.
        if (m_TrailCollidersPlayingFX.Count < 2)
        {
            Kill();
            return;
        }

        // Colliders are appended as they drop, so the last one is the newest. The wave starts
        // there facing the one before it and travels back toward the oldest.
        Vector3 sWavePosition = m_TrailCollidersPlayingFX[m_TrailCollidersPlayingFX.Count - 1].transform.position;
        Vector3 sWaveForward = m_TrailCollidersPlayingFX[m_TrailCollidersPlayingFX.Count - 2].transform.position - sWavePosition;

        m_WaveFX = FXManager.Instance.PlayFX(m_Data.m_SeaDragonWaveRData, sWavePosition, sWaveForward);
        m_SeaDragonWave = m_WaveFX.GetComponent<SparkkChargeSeaDragonWave>();
        m_SeaDragonWave.Init(m_Data.m_SeaDragonWaveData, m_SeaDragonWaveHitData, OnWaveAnimationEnd);

        if (m_SeaDragonWaveCoroutine != null)
        {
            StopCoroutine(m_SeaDragonWaveCoroutine);
        }

        m_SeaDragonWaveCoroutine = StartCoroutine(Wave());

        GameAudioManager.Instance.Play2DSound(WAVE_SFX);
    }

    private IEnumerator Wave()
    {
        if (m_TrailCollidersPlayingFX == null || m_TrailCollidersPlayingFX.Count == 0)
        {
            yield break;
        }

        bool sWaveInProgress = true;

        while (sWaveInProgress)
        {
            if (m_TrailCollidersPlayingFX.Count > 0)
            {
                // MoveWave steps the wave and turns it toward the newest remaining collider,
                // returning true once that point is inside the wave's bounds. That collider is
                // then destroyed, pooled and removed, so the next frame targets the one before it.
                if (m_SeaDragonWave.MoveWave(m_TrailCollidersPlayingFX[m_TrailCollidersPlayingFX.Count - 1].transform.position))
                {
                    PlayingFX toRemove = m_TrailCollidersPlayingFX[m_TrailCollidersPlayingFX.Count - 1];
                    toRemove.GetComponent<TrailCollider>().DestroyCollider();
                    toRemove.AddToPool();
                    m_TrailCollidersPlayingFX.RemoveAt(m_TrailCollidersPlayingFX.Count - 1);
                }

                // A hit on the controlled knight ends the wave early, even while colliders remain.
                if (m_SeaDragonWave.CheckKnightCollision())
                {
                    sWaveInProgress = false;
                }
            }
            else
            {
                sWaveInProgress = false;
            }

            yield return null;
        }

        // Leftover colliders are pooled before the wave's end animation is triggered.
        ClearTrailCollider();
    
        m_SeaDragonWave.EndWave();

        GameAudioManager.Instance.StopSound(WAVE_SFX);
    }

    /// <summary>
    /// Given to the wave as its end callback, so the wave and trail FX are pooled only once the
    /// wave's end animation reports completion.
    /// </summary>
    private void OnWaveAnimationEnd()
    {
        if (m_WaveFX != null)
        {
            m_WaveFX.AddToPool();
        }

        if (m_TrailFX != null)
        {
            m_TrailFX.FadeAndAddToPool(1f);
        }
    }
    #endregion

    #region Private Methods
    private void StartTrail()
    {
        // Raised slightly and parented to this object so the trail follows its movement.
        Vector3 sTrailPosition = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);

        if (m_Data.m_TrailFXRData != null)
        {
            m_TrailFX = FXManager.Instance.PlayFX(m_Data.m_TrailFXRData, sTrailPosition, Vector3.zero);
            m_TrailFX.transform.parent = transform;

            m_TrailPartcileSystem = m_TrailFX.GetComponent<SparkkChargeSeaDragonTrailReference>().m_SeaDragonTrail;
            m_TrailPartcileSystem.Play();
        }
        
        if (m_DropColliderCoroutine != null)
        {
            StopCoroutine(m_DropColliderCoroutine);
        }

        m_DropColliderCoroutine = StartCoroutine(DropColliders());
    }

    /// <summary>
    /// Stops new drops and the particles but leaves existing colliders in place for slowing and for
    /// the wave.
    /// </summary>
    public void StopTrail()
    {
        if (m_DropColliderCoroutine != null)
        {
            StopCoroutine(m_DropColliderCoroutine);
        }

        if (m_TrailPartcileSystem != null)
        {
            m_TrailPartcileSystem.Stop();
        }
    }

    private IEnumerator DropColliders()
    {
        Vector3 sLastColliderPos = Vector3.zero;

        TrailCollider sTrailCollider = null;
        while (true)
        {
            Vector3 sNewColliderPos = transform.position;
            // Compares squared distances. With the default spacing of 2.5, a move of 3 units (9 >
            // 6.25) drops a collider, while a move of 2 units (4) does not.
            if (Vector3.SqrMagnitude(sNewColliderPos - sLastColliderPos) > (m_Data.m_DistanceBetweenDrops * m_Data.m_DistanceBetweenDrops))
            {
                PlayingFX sCollider = CreateAndAddColliderFX();
                sCollider.transform.position = sNewColliderPos;
                sCollider.transform.LookAt(sNewColliderPos);
                // Spacing is measured from the last drop point, so slow movement still builds up
                // to a drop.
                sLastColliderPos = transform.position;
                sTrailCollider = sCollider.GetComponent<TrailCollider>();
                sTrailCollider.Init(this, m_Data.m_TargetLayer, m_Caster);
            }
            yield return null;
        }
    }

    public void OnCharacterEnterTrailCollider(CharacterController aCharacter)
    {
        if (!m_Data.m_UseSlow)
        {
            return;
        }

        // Counts the colliders each character overlaps. A missing entry reads as 0, so the first
        // enter stores 1.
        int sEnterCount;
        m_CharactersInTrail.TryGetValue(aCharacter, out sEnterCount);
        m_CharactersInTrail[aCharacter] = sEnterCount + 1;

        ChangeGlobalSpeedEffect sChangeGlobalSpeed = aCharacter.GetComponent<ChangeGlobalSpeedEffect>();

        // The slow is only added when no speed effect exists, so overlapping colliders never stack
        // it.
        if (sChangeGlobalSpeed == null)
        {
            sChangeGlobalSpeed = aCharacter.AddStatusEffect<ChangeGlobalSpeedEffect>();
            if (sChangeGlobalSpeed != null)
            {
                ChangeGlobalSpeedEffectData changeGlobalSpeedEffectData = new ChangeGlobalSpeedEffectData();
                changeGlobalSpeedEffectData.m_SpeedMultiplier = m_Data.m_SeaDragonSlowMultiplier;
                changeGlobalSpeedEffectData.m_Duration = -1f;
                changeGlobalSpeedEffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);

                sChangeGlobalSpeed.Init(changeGlobalSpeedEffectData);
            }
        }
    }

    public void OnCharacterLeavesTrailCollider(CharacterController aCharacter)
    {
        if (!m_Data.m_UseSlow)
        {
            return;
        }

        int sCount;
        // Example: inside two colliders the count is 2. Leaving one lowers it to 1 and keeps the
        // slow, and leaving the other ends it. A character with no entry also falls through and
        // has its effect ended.
        if (m_CharactersInTrail.TryGetValue(aCharacter, out sCount) && sCount > 1)
        {
            m_CharactersInTrail[aCharacter] = sCount - 1;
            return;
        }
        m_CharactersInTrail.Remove(aCharacter);

        ChangeGlobalSpeedEffect sChangeGlobalSpeed = aCharacter.gameObject.GetComponent<ChangeGlobalSpeedEffect>();

        if (sChangeGlobalSpeed != null)
        {
            sChangeGlobalSpeed.EndEffect();
        }
    }

    private PlayingFX CreateAndAddColliderFX()
    {
        PlayingFX sCollider = FXManager.Instance.PlayFX(m_Data.m_TrailColliderRData);

        m_TrailCollidersPlayingFX.Add(sCollider);

        return sCollider;
    }

    private void ClearTrailCollider()
    {
        foreach (PlayingFX collider in m_TrailCollidersPlayingFX)
        {
            collider.AddToPool();
        }
    }
    
    public void Kill()
    {
        if (m_DropColliderCoroutine != null)
        {
            StopCoroutine(m_DropColliderCoroutine);
        }

        if (m_SeaDragonWaveCoroutine != null)
        {
            StopCoroutine(m_SeaDragonWaveCoroutine);
        }

        if (m_WaveFX != null)
        {
            m_WaveFX.AddToPool();
        }

        if (m_TrailFX != null)
        {
            m_TrailFX.AddToPool();
        }

        // Counts are cleared first so the call below always ends the controlled knight's speed
        // effect.
        m_CharactersInTrail.Clear();
        OnCharacterLeavesTrailCollider(CombatManager.Instance.GetControlledKnight());
        ClearTrailCollider();
    }
    #endregion

    private const string WAVE_SFX = "JestroVehicle_SparkksWave_SFX";
}
