/*
 * A pooled bandage that flies toward a point. If it touches its assigned enemy, it sticks there,
 * applies damage over time and spawns a heal effect whose particles heal the caster. Init hooks
 * the collision sampler, copies the settings and starts MoveToTarget. A hit stops the movement and
 * schedules a fade, and a miss fades as soon as the bandage arrives. When the dissolve finishes or
 * the enemy dies, the bandage removes itself from the list shared with the power and raises
 * OnEndScarf. OnEnterPool resets the dissolve, unhooks events and ends its damage effects.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class DrainingScarfBandage : MonoBehaviour, IPoolableObject
{
    private const string HIT_SFX = "DrainingScarf_Hit";

    private const float HEAL_FX_FADE_TIME = 2f;

    public Animator m_Animator;
    public CollisionSampler m_Sampler;
    public SkinnedMeshRenderer m_Renderer;
    public Collider m_Collider;

    /// <summary>
    /// The point the bandage flies toward: the enemy's position at launch, or a point at full
    /// range.
    /// </summary>
    private Vector3 m_Target;
    private HitData m_HitData;
    private RData m_HealFx;
    private PlayingFX m_HealFXGO;
    private CharacterController m_Caster;
    private CharacterController m_Enemy;
    private EPowerColor m_PowerColor;

    private float m_Speed;
    private float m_DmgDuration;
    private int m_BaseDmg;
    private float m_DmgPercent;
    private float m_FadeTime;
    private float m_Frequency;
    private float m_HealPercent;

    /// <summary>
    /// Tells MoveToTarget whether arrival should trigger the miss fade.
    /// </summary>
    private bool m_HasHit = false;

    private Coroutine m_MoveRoutine;

    public List<EElement> m_PowerElement;

    /// <summary>
    /// Owned by the power. Removing this bandage's PlayingFX from it lets the power see when every
    /// bandage is done.
    /// </summary>
    private List<PlayingFX> m_FXList;

    private PlayingFX m_BandageFX;

    /// <summary>
    /// Kept so OnEnterPool can end any damage that is still ticking.
    /// </summary>
    private List<DamageOverTimeEffect> m_DamageEffects;

    public event System.Action<DrainingScarfBandage> OnEndScarf;

	public void Init(Vector3 aTarget, DrainingScarfData aData, CharacterController aCaster, CharacterController aEnemy, List<PlayingFX> aList)
	{
        // Added on every Init and removed on hit and in OnEnterPool, so a reused bandage does not
        // subscribe twice.
        m_Sampler.OnCollisionStart += OnCollisionStart;

        // Reset because a pooled instance may carry state from its last use.
        m_HasHit = false;

        m_Target = aTarget;
		m_Enemy = aEnemy;

        m_Frequency = aData.m_DmgTickFrequency;

        m_FadeTime = aData.m_WaitingTimeFadeParticules;

        m_Caster = aCaster;
        m_HealFx = aData.m_HealingFX;
        m_Speed = aData.m_BandagesSpeed;
		// The raw duration is scaled by the power color through PowerUtil.GetEffect.
		m_DmgDuration = PowerUtil.GetEffect(aData.m_BandagesDuration, aData.GenericData.PowerColor);
		m_PowerColor = aData.GenericData.PowerColor;

        // Damage Stats
        m_BaseDmg = aData.m_FlatBaseDmg;
        m_DmgPercent = aData.m_PowerAttackPercent;
        m_HealPercent = aData.m_HealPercent;

        m_FXList = aList;

        // Create HitData
        m_PowerElement = aData.GenericData.m_PowerElement;

        // This bandage's own PlayingFX, which identifies it in the shared list.
        m_BandageFX = GetComponent<PlayingFX>();

        CreateHitData();

        transform.LookAt(m_Target);

        m_DamageEffects = new List<DamageOverTimeEffect>();

        m_MoveRoutine = StartCoroutine(MoveToTarget());
	}

    private IEnumerator MoveToTarget()
    {
        // Stops within 1 unit, and each frame Lerp closes a speed times delta fraction of the gap.
        while (Vector3.Distance(transform.position, m_Target) > 1)
        {
            transform.position = Vector3.Lerp(transform.position, m_Target, m_Speed * Time.deltaTime);
            
            yield return null;
        }

        // Disabled so the bandage cannot hit anything once it reaches the target point.
        m_Collider.enabled = false;
        m_Sampler.enabled = false;

        // A miss stops the particles and starts the dissolve, which ends the bandage.
        if (!m_HasHit)
        {
            PlayingFX playingFX = GetComponent<PlayingFX>();
            if (playingFX != null) playingFX.Stop();
            if (m_Renderer != null) StartCoroutine(FadeMesh());
        }

    }

    private void CreateHitData()
    {
        m_HitData = new HitData(m_BaseDmg, m_Caster, m_PowerElement);
        m_HitData.AttackPowerPercent = m_DmgPercent;
        m_HitData.PowerColor = m_PowerColor;
        m_HitData.HitSoundName = HIT_SFX;
    }

	private void OnRemoveScarf()
	{
		if (OnEndScarf != null) OnEndScarf(this);
	}

    private void ApplyEffect(CharacterController aEnemy)
    {

        DamageOverTimeEffect dotEffect = aEnemy.AddStatusEffect<DamageOverTimeEffect>(m_PowerColor);

        if (dotEffect != null)
        {
            DamageOverTimeData data = new DamageOverTimeData();
            // Damage ends when the bandage starts fading. For example, a duration of 10 and a fade
            // of 2 gives 8 seconds of ticks.
            data.m_Duration = m_DmgDuration-m_FadeTime;
            data.m_HitData = m_HitData;
            data.HitFrequency = m_Frequency;
            data.m_StatusClass = typeof (DamageOverTimeEffect);
            data.m_PowerColor = m_PowerColor;
            data.m_PowerElement = m_PowerElement;
            dotEffect.Init(data);

            m_DamageEffects.Add(dotEffect);
        }
    }

    /// <summary>
    /// Only the enemy this bandage was assigned counts. Contact with anything else is ignored and
    /// the bandage keeps flying.
    /// </summary>
    private void OnCollisionStart(GameObject aOther)
    {
        if (m_Enemy != null && aOther != null)
        {
            EnemyController enemy = aOther.GetComponent<EnemyController>();
            if (enemy != null && m_Enemy.gameObject == aOther && m_Enemy.IsTargetable() && !m_Enemy.IsImmuneToColor(m_PowerColor))
            {
                m_HasHit = true;

                m_Enemy.DeathReached += OnDeathReached;

                // Unsubscribed so further contacts cannot apply the effect again.
                m_Sampler.OnCollisionStart -= OnCollisionStart;

                if (m_MoveRoutine != null) StopCoroutine(m_MoveRoutine);

                m_Collider.enabled = false;
                m_Sampler.enabled = false;

                transform.position = m_Enemy.transform.position;

                // The bandage is attached to the enemy's hit effect parent when it has one, and
                // otherwise to the enemy itself.
                transform.parent = enemy.VisualReference ? enemy.VisualReference.HitFXParent : enemy.transform;

                if (enemy.IsTargetable())
                {
                    if (enemy.GetData().TargetType == ETargetType.BIG)
                    {
                        m_Animator.SetTrigger("HitBig");
                    }
                    else
                    {
                        m_Animator.SetTrigger("HitSmall");
                    }
                }

                // The heal effect lives for the damage duration plus 2 seconds and starts fading
                // at the damage duration.
                m_HealFXGO = FXManager.Instance.PlayFX(m_HealFx, transform.position, Vector3.zero, m_DmgDuration + HEAL_FX_FADE_TIME, "Power", m_DmgDuration);

                m_HealFXGO.transform.parent = aOther.transform;
                
                // The heal amount is PowerUtil.GetDamage(0, percent, color) times the heal share,
                // truncated. For example, 100 times 0.33 gives 33.
                m_HealFXGO.gameObject.GetComponentInChildren<DrainingScarfHealZone>().Init(m_Caster as KnightController, (int) (PowerUtil.GetDamage(0, m_DmgPercent, m_PowerColor)*m_HealPercent), m_PowerColor, m_PowerElement);

                ApplyEffect(m_Enemy);

                // The fade is scheduled only while the power still tracks this bandage.
                if (m_FXList.Contains(m_BandageFX))
                {
                    StartCoroutine(FadeAfterTime());
                }
                
            }
        }
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        m_Enemy.DeathReached -= OnDeathReached;

        // Detached from the dying enemy before it is pooled.
        transform.SetParent(null);

        if (m_HealFXGO != null)
        {
            m_HealFXGO.transform.SetParent(null);
            m_HealFXGO.AddToPool();
            m_HealFXGO = null;
        }

        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }

        m_FXList.Remove(m_BandageFX);

        OnRemoveScarf();
    }

    private IEnumerator FadeAfterTime()
    {
        // Waits the same time as the damage-over-time duration, so the fade starts when the ticks
        // stop.
        yield return new WaitForSeconds(m_DmgDuration-m_FadeTime);
        PlayingFX playingFX = GetComponent<PlayingFX>();

        if (playingFX != null) playingFX.Stop();
        if (m_HealFXGO != null) m_HealFXGO.Stop();
        if (m_Renderer != null) StartCoroutine(FadeMesh());
    }

    private IEnumerator FadeMesh()
    {
        // The dissolve runs from 1 down to -1, losing 1 per second, so it takes about 2 seconds.
        float dissolve = 1;
        while (dissolve > -1)
        {
            dissolve -= Time.deltaTime;
            Material[] mats = m_Renderer.materials;
            for (int i = 0; i < mats.Length; ++i)
            {
                mats[i].SetFloat("_Dissolve", dissolve);
            }
            
            yield return null;
        }

        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }


        // Removed before the event is raised, so the power's handler sees the updated count.
        m_FXList.Remove(m_BandageFX);

        OnRemoveScarf();
    }

    #region IPoolableObject

    public void OnEnterPool()
    {
        // The dissolve is put back to fully visible so a reused bandage starts solid.
        Material[] mats = m_Renderer.materials;
        for (int i = 0; i < mats.Length; ++i)
        {
            mats[i].SetFloat("_Dissolve", 1);
        }

        if (m_HealFXGO != null)
        {
            m_HealFXGO.AddToPool();
            m_HealFXGO = null;
        }

        if(m_Enemy != null)
        {
            m_Enemy.DeathReached -= OnDeathReached;
        }
        m_Sampler.OnCollisionStart -= OnCollisionStart;

        // Damage still ticking on an enemy is ended when the bandage is pooled.
        if (m_DamageEffects != null)
        {
            for (int i = 0; i < m_DamageEffects.Count; i++)
            {
                m_DamageEffects[i].EndEffect();
            }

            m_DamageEffects.Clear();
        }
    }

    public void OnExitPool()
    {
        // Both were disabled on arrival or on hit, so they are turned back on for the next flight.
        m_Collider.enabled = true;
        m_Sampler.enabled = true;
    }

    #endregion
}
