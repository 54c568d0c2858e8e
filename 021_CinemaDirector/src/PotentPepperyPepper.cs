/*
 * Drives one thrown pepper. Init takes a landing point, the caster and the owning power, builds
 * the burn data from the power's settings, and starts a coroutine that carries the pepper from
 * above the caster to the target. On landing, it shows the column, turns on the colliders and
 * sampler, and adds a taunt to the effect zone. When the trigger child reports an enemy,
 * ApplyEffect burns or refreshes that enemy, shuts the pepper down and hands it back to the pool.
 * The pool's enter and exit hooks then reset and restore the visuals.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class PotentPepperyPepper : MonoBehaviour, IPoolableObject
{
    const float DAMAGE_TICK_FREQUENCY = 1f;

    public CollisionSampler m_Sampler;
    public Collider         m_ColliderBean;
    public Collider         m_ColliderTauntZone;
    public AnimationCurve   m_ThrowCurve;
    public GameObject       m_Column;

    public ParticleSystem   m_BeanAnimation;
    public ParticleSystem   m_GlowAnimation;
    public EffectZone       effectZone;

    public int              m_Id;

    private const string AUDIO_NAME = "EatSFX";
    private const float SOUND_FADE_TIME_OFFSET = 1.0f;
    private const float CHECK_UP               = 10f;

    private PotentPepperyPowerAxePower  m_PowerParent;
    private CharacterController         m_Caster;
    private float                       m_Height;
    private Vector3                     m_Target;
    private BurnStatusData              m_BurnData;

	/// <summary>
	/// Runs on a pepper fresh from the pool, and the colliders start off so nothing is hit in
	/// flight. m_Caster and m_PowerParent are assigned before CreateHitData because that method
	/// reads both.
	/// </summary>
	public void Init(Vector3 aTarget, CharacterController aCaster, PotentPepperyPowerAxePower aPowerParent, int aId)
    {
        m_Id                         = aId;
        m_ColliderBean.enabled       = false;
        m_ColliderTauntZone.enabled  = false;
        m_Caster                     = aCaster;
        m_PowerParent                = aPowerParent;
        m_Target                     = aTarget;
        m_Column.SetActive(false);

        CreateHitData();
        // Start height is the caster's capsule height plus the curve's value at zero. For example,
        // a height of 2 and a curve(0) of 0.5 give 2.5.
        m_Height                     = aCaster.GetComponent<CapsuleCollider>().height + m_ThrowCurve.Evaluate(0);
        transform.position           = new Vector3(transform.position.x, m_Height, transform.position.z);
        // Points the pepper's forward axis straight up by looking at a point CHECK_UP above it on
        // the same vertical line.
        transform.LookAt(new Vector3(transform.position.x, m_Height + CHECK_UP, transform.position.z));

        StartCoroutine(MoveToTarget());
	}

    /// <summary>
    /// Steps once per frame until the flight time from the power data has elapsed. timeRatio is
    /// clamped to 1 so the last frame lands exactly on the target.
    /// </summary>
    private IEnumerator MoveToTarget()
    {
        float time = 0.0f;
        float timeRatio = 0.0f;
        Vector3 newPosition = Vector3.zero;
        // The horizontal start is the caster's position when the flight begins, not the pepper's
        // own position.
        float intialX = m_Caster.transform.position.x;
        float intialZ = m_Caster.transform.position.z;

        while (timeRatio < 1.0f)
        {
            time               += Time.deltaTime;
            timeRatio           = time / m_PowerParent.mTypedPowerData.m_TimeToTarget;
            timeRatio           = timeRatio < 1.0f ? timeRatio : 1.0f;
            // Blends from the start height toward the curve's own value, so the curve shapes the
            // arc. At ratio 0, y is m_Height, and at ratio 1, y is the curve's value at 1.
            newPosition.y       = Mathf.Lerp(m_Height, m_ThrowCurve.Evaluate(timeRatio), timeRatio);
            newPosition.x       = Mathf.Lerp(intialX, m_Target.x, timeRatio);
            newPosition.z       = Mathf.Lerp(intialZ, m_Target.z, timeRatio);
            transform.position  = newPosition;
            yield return 0;
        }

        // The column, colliders and sampler are switched on only after landing, so enemies react
        // only to a landed pepper.
        transform.LookAt(new Vector3(transform.position.x, m_Height + CHECK_UP, transform.position.z));
        m_Column.SetActive(true);
        m_ColliderBean.enabled      = true;
        m_ColliderTauntZone.enabled = true;
        m_Sampler.enabled           = true;

        // The taunt uses BLIND priority and lasts the power's duration, and the last argument
        // hands the pepper's transform to the behaviour.
        effectZone.AddCrowdControledBehaviour(new CrowdControlledInfo("Taunt", typeof(TauntBehaviour), ECrowdControlPriority.BLIND, m_PowerParent.mTypedPowerData.GenericData.PowerColor, new object[] { 0f, m_PowerParent.GetDuration(), transform }));
    }

    /// <summary>
    /// Built once per Init. ApplyEffect later only sets BurnFX on this object before passing it to
    /// a new burn.
    /// </summary>
    private void CreateHitData()
    {
        m_BurnData = new BurnStatusData()
        {
            m_HitData           = new HitData(m_PowerParent.mTypedPowerData.m_FlatBaseDamage, null, m_PowerParent.mTypedPowerData.GenericData.m_PowerElement)
            {
                AttackPowerPercent  = m_PowerParent.mTypedPowerData.m_PowerAttackPercent,
                PowerColor          = m_PowerParent.mTypedPowerData.GenericData.PowerColor
            },
            HitFrequency            = DAMAGE_TICK_FREQUENCY,
            m_Caster                = m_Caster,
            m_WantHitFxParent       = true,
            m_DamageColor           = m_PowerParent.mTypedPowerData.GenericData.PowerColor,
            m_Duration              = PowerUtil.GetEffect(m_PowerParent.mTypedPowerData.m_BurnDuration, m_PowerParent.mTypedPowerData.GenericData.PowerColor),
            m_StatusClass           = typeof(BurnEffect),
            PoolName                = "Power",
            m_PlaySound             = true,
            m_PowerColor            = m_PowerParent.mTypedPowerData.GenericData.PowerColor,
            m_PowerElement          = m_PowerParent.mTypedPowerData.GenericData.m_PowerElement
        };
    }
    
    /// <summary>
    /// Called by the trigger child for an eligible enemy. Everything that could trigger again is
    /// disabled first, so this enemy consumes the pepper.
    /// </summary>
    public void ApplyEffect(EnemyController aEnemy)
    {
        GameAudioManager.Instance.Play3DSoundWithParent(AUDIO_NAME, aEnemy.transform, 1.0f, 1.0f);
        effectZone.enabled              = false;
        m_ColliderBean.enabled          = false;
        m_ColliderTauntZone.enabled     = false;
        m_Sampler.enabled               = false;
        m_BeanAnimation.gameObject.SetActive(false);
        m_GlowAnimation.gameObject.SetActive(false);

        BurnEffect enemyEffect = aEnemy.GetComponent<BurnEffect>();
        bool alreadyHasTheEffect = false;
        if (enemyEffect != null)
        {
            alreadyHasTheEffect = true;
        }
        
        // An enemy that already has a burn is not given a second one; its existing effect is reset
        // instead.
        if(!alreadyHasTheEffect)
        {
            BurnEffect but = aEnemy.AddStatusEffect<BurnEffect>(m_PowerParent.mTypedPowerData.GenericData.PowerColor);
            if (but != null)
            {
                // Big targets get the large smoke FX, and all other targets get the small one.
                if (aEnemy.GetData().TargetType == ETargetType.BIG)
                {
                    m_BurnData.BurnFX = m_PowerParent.mTypedPowerData.m_SmokeBigFx;
                }
                else
                {
                    m_BurnData.BurnFX = m_PowerParent.mTypedPowerData.m_SmokeSmallFx;
                }

                but.Init(m_BurnData);
            }
        }
        else
        {
            enemyEffect.Reset();
        }

        // The pepper goes back to its pool only if this object carries a PlayingFX.
        PlayingFX container = GetComponent<PlayingFX>();
        if (container != null)
        {
            container.AddToPool();
        }

    }

    /// <summary>
    /// Stops the flight coroutine and hides the pepper, so a pooled object keeps no live collider
    /// or zone.
    /// </summary>
    public void OnEnterPool()
    {
        StopAllCoroutines();
        m_Column.SetActive(false);
        m_BeanAnimation.gameObject.SetActive(false);
        m_GlowAnimation.gameObject.SetActive(false);
        effectZone.enabled                = false;
        m_ColliderBean.enabled            = false;
        m_ColliderTauntZone.enabled       = false;
    }

    /// <summary>
    /// Re-enables the zone and visuals. The colliders stay off until the next flight lands.
    /// </summary>
    public void OnExitPool()
    {
        effectZone.enabled = true;
        m_BeanAnimation.gameObject.SetActive(true);
        m_GlowAnimation.gameObject.SetActive(true);
    }
}
