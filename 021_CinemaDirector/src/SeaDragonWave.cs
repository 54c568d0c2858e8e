/*
 * Moves a Sea Dragon wave along a shared list of trail colliders. Init stores the data and the
 * list and its FX map, which are shared references, and then SetupWave starts the sound, builds
 * the hit and starts the movement coroutine. The coroutine moves the wave from collider to
 * collider, removing each one behind it, and starts the crush animation halfway. It then raises
 * OnWaveCrush and ends the wave with a crash. Any enemy-layer collider that enters the trigger
 * takes the strong hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;


public class SeaDragonWave : MonoBehaviour
{

    public event Action OnWaveCrush;

    private SeaDragonData m_Data;
    private Vector3 m_TargetPos;
    private Animator m_WaveAnimator;
    private List<TrailCollider> m_ColliderList;
    /// <summary>
    /// Maps each trail collider to its FX. Every collider in the list needs an entry, because
    /// MoveWave returns each one to the pool.
    /// </summary>
    private Dictionary<TrailCollider, PlayingFX> m_FXDict;

    private HitData m_Hit;
    private AudioObject m_WaveSFX = null;

    /// <summary>
    /// Ensures StartCrush runs at most once per trip.
    /// </summary>
    private bool m_Crushed = false;

    private float m_RecentDistanceBetweenColliders = 0f;

    public void Init(SeaDragonData aData, List<TrailCollider> aColliderList, Dictionary<TrailCollider, PlayingFX> aFXDict)
    {
        m_Crushed = false;

        m_Data = aData;
        m_WaveAnimator = GetComponentInChildren<Animator>();
        m_ColliderList = aColliderList;
        m_FXDict = aFXDict;

        SetupWave();
    }

    private void SetupWave()
    {
        m_WaveSFX = GameAudioManager.Instance.Play3DSoundWithParent("SeaDragon_Wave_SFX", this.transform);

        if (m_WaveSFX != null)
        {
            m_WaveSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                m_WaveSFX = null;
            });
        }

        // One hit is built per wave and reused for every enemy it touches.
        m_Hit = new HitData(m_Data.m_WaveFlatBaseDamage, m_Data.m_Caster, m_Data.GenericData.m_PowerElement);
        m_Hit.AttackPowerPercent = m_Data.m_WaveAttackPowerPercent;
        m_Hit.PowerColor = m_Data.GenericData.PowerColor;
        m_Hit.HitStrength = EHitStrength.STRONG;
        StartCoroutine(MoveWave());
    }

    private void SetWaveDirection(float aPercentDistanceTraveled)
    {
        // Skipped when the wave is already on the target, because LookRotation needs a non-zero
        // direction.
        Vector3 l_Diff = m_TargetPos - transform.position;
        if (l_Diff != Vector3.zero)
        {
            Quaternion l_NewRot = Quaternion.LookRotation(l_Diff, Vector3.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, l_NewRot, aPercentDistanceTraveled);
        }
    }

    void OnTriggerEnter(Collider aCollider)
    {
        // Shifts a bit by the collider's layer and tests it against the enemy layer mask.
        if ((1 << aCollider.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
        {
            CharacterController l_Target = aCollider.GetComponent<CharacterController>();
            if (l_Target != null)
            {
                
                l_Target.ReceiveHit(m_Hit);
            }
        }
    }

    private IEnumerator MoveWave()
    {
        // The crush point is fixed from the list size at start. For example, 6 colliders give 3,
        // so the crush begins on the third segment.
        int l_HalfCount = Mathf.RoundToInt(m_ColliderList.Count * 0.5f);
        float l_Timer = 0f;
        while(l_Timer < 0.3f)
        {
            l_Timer += Time.deltaTime;
            yield return null;
        }

        // Waits until at least two colliders exist, because the walk needs a start and a next
        // point.
        while (m_ColliderList.Count < 2)
        {
            yield return null;
        }
      
        m_FXDict[m_ColliderList[0]].AddToPool();
        m_ColliderList[0].DestroyCollider();
        // Count is read again on each pass, so colliders added to the shared list during the trip
        // are followed. The last collider is not moved to; it is removed after the loop.
        for (int i = 1; i < m_ColliderList.Count - 1; ++i)
        {
            if(i >= l_HalfCount && !m_Crushed)
            {
                m_Crushed = true;
                StartCrush();
            }
            m_TargetPos = m_ColliderList[i].transform.position;

            m_RecentDistanceBetweenColliders = Vector3.Distance(m_ColliderList[i-1].transform.position, m_ColliderList[i].transform.position);
            // For example, a speed of 3 and segments 2 units apart give 1.5 per second, so the
            // segment takes about 0.67 s.
            float l_SpeedRatio = m_Data.m_WaveSpeed / m_RecentDistanceBetweenColliders;

            float l_DistanceTraveledInPercent = 0;
            while (l_DistanceTraveledInPercent < 1f)
            {
                l_DistanceTraveledInPercent += l_SpeedRatio * Time.deltaTime;
                SetWaveDirection(l_DistanceTraveledInPercent);
                // Vector3.Lerp clamps the fraction, so an overshoot on the last frame lands
                // exactly on the collider.
                gameObject.transform.position = Vector3.Lerp(m_ColliderList[i - 1].transform.position, m_ColliderList[i].transform.position, l_DistanceTraveledInPercent);
                yield return null;
            }
  
            m_FXDict[m_ColliderList[i]].AddToPool();
            m_ColliderList[i].DestroyCollider();
        }

        //Remove last collider
        m_FXDict[m_ColliderList[m_ColliderList.Count - 1]].AddToPool();
        m_ColliderList[m_ColliderList.Count - 1].DestroyCollider();

        OnWaveCrushed();

        KillWave(true);
    }

    /// <summary>
    /// Callable from outside with the default false, which ends the wave without the crash sound or
    /// FX.
    /// </summary>
    public void KillWave(bool aNaturallyEnded = false)
    {
        // Reset so a pooled wave that is reused can crush again.
        m_Crushed = false;

        if (m_WaveSFX != null)
        {
            m_WaveSFX.Stop();
            m_WaveSFX = null;
        }

        if (aNaturallyEnded)
        {
            GameAudioManager.Instance.Play2DSound("SeaDragon_WaveCrush_SFX");
            FXManager.Instance.PlayFX(m_Data.m_WaveCrashFX, transform.position, transform.forward, 4f, "Power", 2f, false, false);
        }

        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
    }

    private void StartCrush()
    {
        // Slows or speeds the animator to the crush speed and leaves the idle state.
        m_WaveAnimator.speed = m_Data.m_WaveCrushSpeed;
        m_WaveAnimator.SetBool("IsIdle", false);
    }

    public void OnWaveCrushed()
    {
        if (OnWaveCrush != null)
            OnWaveCrush();
    }
}
