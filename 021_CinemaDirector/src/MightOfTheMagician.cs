/*
 * Defines the tuning data and the logic of a power that adds a MightOfTheMagicianEffect status to
 * the caster for the power's duration. UnleashPower copies the collider size, FX, hit frequency
 * and a damage HitData into the status data and initialises the status. ManagePowerDone ends it.
 */
using BelmeZa;
using UnityEngine;

public class MightOfTheMagicianData : PowerData
{
    [Tooltip("X is the Width, Y the height and Z is the Range, depth.")]
    public Vector3 m_ColliderSize = new Vector3(1f, 1f, 5.41f);

    public BelmeZa.RData m_MightOfMagicianFX;
    public BelmeZa.RData m_ShieldActivationFX;

    /// <summary>
    /// Copied to the status as m_HitFrequency.
    /// </summary>
    public float HitFrequency = 0.5f;
    public int m_FlatBaseDamage = 10;
    /// <summary>
    /// Copied to the HitData as AttackPowerPercent, next to the flat base damage.
    /// </summary>
    public float m_AttackPowerPercent = 2f;
}

public class MightOfTheMagicianPower : Power
{
    private MightOfTheMagicianData m_TypedPowerData;
    private MightOfTheMagicianEffect m_Effect;


    public MightOfTheMagicianPower() { }

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as MightOfTheMagicianData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_Effect = mCaster.AddStatusEffect<MightOfTheMagicianEffect>(mPowerData.PowerColor);
        // When the status cannot be added, nothing is initialised and ManagePowerDone has nothing
        // to end.
        if (m_Effect != null)
        {
            MightOfTheMagicianEffectData mightOfTheMagicianData = new MightOfTheMagicianEffectData();
            mightOfTheMagicianData.m_Duration = GetDuration();
            mightOfTheMagicianData.m_ColliderSize = m_TypedPowerData.m_ColliderSize;
            mightOfTheMagicianData.m_MightOfMagicianFX = m_TypedPowerData.m_MightOfMagicianFX;
            mightOfTheMagicianData.m_ShieldActivationFX = m_TypedPowerData.m_ShieldActivationFX;
            mightOfTheMagicianData.m_StatusClass = typeof(MightOfTheMagicianEffect);
            mightOfTheMagicianData.m_HitFrequency = m_TypedPowerData.HitFrequency;
            mightOfTheMagicianData.m_PowerColor = mPowerData.PowerColor;
            mightOfTheMagicianData.m_PowerElement = mPowerData.m_PowerElement;
            // The damage combines m_FlatBaseDamage with the attack power percent and carries the
            // power's element and colour.
            mightOfTheMagicianData.m_Damage = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
            {
                AttackPowerPercent = m_TypedPowerData.m_AttackPowerPercent,
                PowerColor = mPowerData.PowerColor,
            };

            m_Effect.Init(mightOfTheMagicianData);
        }
    }
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_Effect != null)
        {
            m_Effect.EndEffect();
            // Clearing the reference means a second ManagePowerDone call does not end the status
            // again.
            m_Effect = null;
        }
    }
}
