/*
 * Launches a small heart pickup with a random impulse and, when a collider on the knight layer
 * enters its trigger, heals the knight that spawned it and returns its FX object to the pool. Init
 * has to run first, because it stores the power data and caster and builds the heal data that the
 * trigger later gives to the heal status effect.
 */
using BelmeZa;
using UnityEngine;

public class BrokenHeartSmallHeart : UnityBehaviour
{
    public Collider m_Collider;

    public Rigidbody m_Rigidbody;

    private BrokenHeartData m_PowerData;

    private KnightController m_Caster;

    private HealEffectData m_HealData;

    private const float ONE_SECOND = 1f;

    public void Init(PlayingFX smallHeart, BrokenHeartData aPowerData, KnightController mCaster)
    {
        m_PowerData = aPowerData;
        m_Caster = mCaster;

        // The direction is halfway between the up and forward axes: up (0,1,0) and forward (0,0,1)
        // give (0,0.71,0.71). Velocity is zeroed before the impulse, so any earlier motion is
        // dropped.
        var direction = (this.transform.up + this.transform.forward).normalized;
        var force = direction * UnityEngine.Random.Range(aPowerData.m_MaxForce, aPowerData.m_MinForce);

        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.AddForce(force, ForceMode.Impulse);

        InitEffect();
    }

    private void InitEffect()
    {
        m_HealData = new HealEffectData
        (
            PowerUtil.GetEffect(m_PowerData.m_HealRatio, m_PowerData.GenericData.PowerColor)
        );

        m_HealData.m_Caster = m_Caster;
        m_HealData.m_StatusClass = typeof(HealEffect);
        m_HealData.m_PowerColor = m_PowerData.GenericData.PowerColor;
        m_HealData.m_PowerElement = m_PowerData.GenericData.m_PowerElement;

        m_HealData.m_Duration = ONE_SECOND;

        m_HealData.m_Tick = ONE_SECOND;
    }

    private void OnTriggerEnter(Collider aCol)
    {
        // Bit mask test on the layer: only a collider whose layer bit is set in the knight layer mask
        // counts as a pickup.
        if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.KNIGHT) != 0)
        {
            // The heal always goes to the stored caster, whichever knight-layer collider touched
            // the heart.
            AddHealEffect(m_Caster);
            PlayingFX playingFX = base.GetComponent<PlayingFX>();
            if (playingFX != null)
            {
                playingFX.AddToPool();
                playingFX = null;
            }
        }
    }

    private void AddHealEffect(CharacterController aCharacter)
    {
        if (aCharacter != null)
        {
            HealEffect healEffect = aCharacter.GetComponent<HealEffect>();
            // If the character already has a heal effect whose caster is that same character, the
            // effect is restarted. Otherwise a new heal effect is added and given the heal data
            // built in InitEffect.
            if (healEffect != null && healEffect.Caster == aCharacter.gameObject)
            {
                healEffect.Reset();
            }
            else
            {
                healEffect = aCharacter.AddStatusEffect<HealEffect>(m_PowerData.GenericData.PowerColor, true);
                if (healEffect != null)
                {
                    healEffect.Init(m_HealData);
                }
            }
        }
    }
}
