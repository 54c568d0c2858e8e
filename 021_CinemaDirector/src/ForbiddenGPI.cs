/*
 * Base for a hazard zone that damages characters inside it and can sink out of play and rise back.
 * InitForbiddenGPI builds a percent-based damage-over-time status for m_EffectZone, hooks the
 * zone's enter and leave events and records the resting height, so it must run before Burrow or
 * UnBurrow. Burrow switches off this object's sphere colliders and the listed objects and effects,
 * then lowers it. UnBurrow restores them and raises the object over two seconds, re-enabling the
 * colliders only at the end. Subclasses supply the idle effect through AddIdleFX.
 */
using UnityEngine;
using BelmeZa;

public abstract class ForbiddenGPI : MonoBehaviour
{
    public EffectZone m_EffectZone;
    public RData m_DataRData;
    public string m_HitSound;

    private ForbiddenGPIData m_Data;
    protected PlayingFX m_IdleFX;
    protected bool m_IsBurrowed = false;
    /// <summary>
    /// This is compared with squared distances, so the radius is √750 ≈ 27.4 units, for both the
    /// camera smoke check and the knight check.
    /// </summary>
    protected const float MIN_ACTIVATION_DISTANCE_SQUARED = 750f;
    protected const float GENERIC_GPI_DAMAGE_INTERVAL = 0.5f;
    protected const float GENERIC_GPI_DAMAGE_PERCENT = 0.05f;
    protected DamageOverTimeData m_GenericGPIDamageOverTimeData;

    private const string SFX_DAMAGE = "Pool_BattleSuitDamage_SFX";

    private float m_InitialYPos;

    /// <summary>
    /// Resolves and caches the asset on first read. If the target is not a ForbiddenGPIData, the
    /// cast gives null and the lookup repeats on each read.
    /// </summary>
    public ForbiddenGPIData Data
    {
        get
        {
            if (m_Data == null)
                m_Data = m_DataRData.target as ForbiddenGPIData;
            return m_Data;
        }
        set
        {
            m_Data = value;
        }
    }

    public System.Collections.Generic.List<Transform> m_SpawnPointFX = new System.Collections.Generic.List<Transform>();
    public System.Collections.Generic.List<GameObject> m_BurrowedGOToDeactivate = new System.Collections.Generic.List<GameObject>();
    public System.Collections.Generic.List<GameObject> m_BurrowedFXToDeactivate = new System.Collections.Generic.List<GameObject>();

    public virtual void InitForbiddenGPI()
    {
        // Each hit is a percent-based 0.05 every 0.5 s, so a character staying one second takes
        // two hits, 0.10 in all.
        m_GenericGPIDamageOverTimeData = new DamageOverTimeData();
        m_GenericGPIDamageOverTimeData.m_HitSound = m_HitSound;
        m_GenericGPIDamageOverTimeData.HitFrequency = GENERIC_GPI_DAMAGE_INTERVAL;
        m_GenericGPIDamageOverTimeData.m_DamageIsPercent = true;
        m_GenericGPIDamageOverTimeData.m_PoolName = "CombatSpecific";
        m_GenericGPIDamageOverTimeData.m_KnightEffectFX = Data.m_FirstContactFX;
        m_GenericGPIDamageOverTimeData.m_IsForbiddenGPI = true;   
        m_GenericGPIDamageOverTimeData.m_StatusEffectFX = Data.m_HitFX;

        HitData lHitData = new HitData(0, null, null);
        lHitData.HitSoundName = SFX_DAMAGE;

        m_GenericGPIDamageOverTimeData.m_HitData = lHitData;
        m_GenericGPIDamageOverTimeData.m_StatusClass = typeof(DamageOverTimeEffect);
        m_GenericGPIDamageOverTimeData.m_PowerColor = EPowerColor.NONE;
        m_GenericGPIDamageOverTimeData.m_DamagePercent = GENERIC_GPI_DAMAGE_PERCENT;

        m_EffectZone.OnCharacterAdded += OnCharEntered;
        m_EffectZone.OnCharacterRemoved += OnCharRemoved;
        m_EffectZone.AddStatus(m_GenericGPIDamageOverTimeData);
        m_InitialYPos = transform.position.y;
    }

    public virtual void Burrow()
    {
        m_IsBurrowed = true;
        SphereCollider[] lColliders = gameObject.GetComponents<SphereCollider>();
        for (int i = 0; i < lColliders.Length; ++i)
        {
            lColliders[i].enabled = false;
        }
        for (int i = 0; i < m_BurrowedGOToDeactivate.Count; ++i)
        {
            m_BurrowedGOToDeactivate[i].SetActive(false);
        }
        for (int i = 0; i < m_BurrowedFXToDeactivate.Count; ++i)
        {
            FXManager.Instance.StopParticleEmitters(m_BurrowedFXToDeactivate[i], false);
        }
        PlaySmokeFX();

        Vector3 v = transform.position;
        // With the default offset of -0.2 the object sits 0.2 units below its recorded height; X
        // and Z stay as they are.
        transform.position = new Vector3(v.x, m_InitialYPos + Data.m_BurrowOffsetY, v.z);
    }

    public virtual void UnBurrow()
    {
        m_IsBurrowed = false;
        // A null entry stops reactivation there. Earlier entries are already active again, but the
        // effects, smoke and rise are skipped, so the sphere colliders stay off.
        bool currentState = true;
        for (int i = 0; i < m_BurrowedGOToDeactivate.Count; ++i)
        {
            if (m_BurrowedGOToDeactivate[i] != null)
            {
                m_BurrowedGOToDeactivate[i].SetActive(true);
            }
            else
            {
                currentState = false;
                break;
            }
        }
        if (currentState)
        {
            for (int i = 0; i < m_BurrowedFXToDeactivate.Count; ++i)
            {
                FXManager.Instance.PlayParticleEmitters(m_BurrowedFXToDeactivate[i]);
            }

            StartCoroutine(PlaySomeFXDelay());
            StartCoroutine(UpdateTranslateUp());
        }
    }

    private System.Collections.IEnumerator PlaySomeFXDelay()
    {
        // With the default 1 s, the second smoke puff plays halfway through the two-second rise.
        yield return new WaitForSeconds(Data.m_BurrowUpSmokeTime);

        PlaySmokeFX();
    }

    private System.Collections.IEnumerator UpdateTranslateUp()
    {
        float lTimer = 0.0f;
        while (lTimer < 2.0f)
        {
            // The percent is read before the timer advances, so the first frame stays at burrowed
            // height. The assignment after the loop snaps to the resting height, since the last
            // percent stays below 1.
            float lPercent = lTimer / 2.0f;
            lTimer += Time.deltaTime;
            float lYPos = Mathf.Lerp(m_InitialYPos + Data.m_BurrowOffsetY, m_InitialYPos, lPercent);

            transform.position = new Vector3(transform.position.x, lYPos, transform.position.z);

            yield return null;
        }

        transform.position = new Vector3(transform.position.x, m_InitialYPos, transform.position.z);

        SphereCollider[] colliders = gameObject.GetComponents<SphereCollider>();
        for (int i = 0; i < colliders.Length; ++i)
        {
            colliders[i].enabled = true;
        }
    }

    private void PlaySmokeFX()
    {
        for (int i = 0; i < m_SpawnPointFX.Count; ++i)
        {
            if (m_SpawnPointFX[i] == null)
                continue;
            // Spawn points farther than about 27.4 units from the combat camera get no smoke.
            float challengerSqrDist = Vector3.SqrMagnitude(CombatManager.Instance.GetCamera.transform.position - m_SpawnPointFX[i].position);
            if (m_SpawnPointFX[i] != null && challengerSqrDist < MIN_ACTIVATION_DISTANCE_SQUARED)
            {
                FXManager.Instance.PlayFX(EFX.SMOKE_APPEAR, m_SpawnPointFX[i].position, Vector3.zero, 2.0f, "CombatSpecific");
            }
        }
    }

    private void OnDestroy()
    {
        if (m_EffectZone != null)
        {
            m_EffectZone.OnCharacterAdded -= OnCharEntered;
            m_EffectZone.OnCharacterRemoved -= OnCharRemoved;
        }
    }

    void OnCharEntered(CharacterController aChar)
    {
        AddIdleFX(aChar);
    }

    void OnCharRemoved(CharacterController aChar)
    {
        // One m_IdleFX serves the whole zone. It fades over one second only when the zone still
        // lists the leaving character with a value of exactly 1.
        if (m_IdleFX != null && m_EffectZone.ListCharacterAffected.ContainsKey(aChar) && m_EffectZone.ListCharacterAffected[aChar] == 1)
        {
            m_IdleFX.FadeAndAddToPool(1.0f);
            m_IdleFX = null;
        }
    }

    protected virtual void AddIdleFX(CharacterController aChar){}

    /// <summary>
    /// Measures from the controlled knight rather than the camera, and gives false when no knight
    /// is controlled.
    /// </summary>
    protected bool IsKnightClose()
    {
        return CombatManager.Instance.GetControlledKnight() != null && (CombatManager.Instance.GetControlledKnight().transform.position - transform.position).sqrMagnitude < MIN_ACTIVATION_DISTANCE_SQUARED;
    }
}
