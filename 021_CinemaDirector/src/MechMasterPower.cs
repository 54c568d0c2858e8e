/*
 * Casts the mech master power. The caster's cast call later invokes UnleashPower, which records
 * the caster on the power data, plays the appear sound and places the activation effect on the
 * caster. That effect's MechMasterFXActivation then summons the bot. When the power ends, the
 * activation sequence is stopped, and on a cancel the effect is pooled if still active.
 */
using UnityEngine;
using BelmeZa;


public class MechMasterPower : Power
{
    private const string SPAWN_SOUND = "MechMaster_Appear_SFX";

    private PlayingFX m_CanonsFX;
    private MechMasterFXActivation m_FxActivate;

    private MechMasterData m_TypedPowerData;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as MechMasterData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();


        // Set before Init so the activation effect and the bot can read the caster from the data.
        m_TypedPowerData.m_Caster = mCaster;

        GameAudioManager.Instance.Play3DSoundWithParent(SPAWN_SOUND, mCaster.transform, 1.0f);

        m_CanonsFX = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, 0, -1);
        // Aims the effect at a point one unit ahead along the caster's forward so it faces the
        // same way, then parents it so it follows the caster.
        m_CanonsFX.transform.LookAt(mCaster.transform.forward + m_CanonsFX.transform.position);
        m_CanonsFX.transform.parent = mCaster.transform;

        m_FxActivate = m_CanonsFX.gameObject.GetComponent<MechMasterFXActivation>();
        m_FxActivate.Init(m_TypedPowerData);

        

    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {

        if(m_FxActivate!=null)
        {
            m_FxActivate.StopAllCoroutines();
            m_FxActivate = null;
        }

        if (a_IsPowerCanceled)
        {

            // Already back in its pool when the cancel pooled the power's effects.
            if(m_CanonsFX != null && m_CanonsFX.gameObject.activeInHierarchy)
            {
                m_CanonsFX.Stop();
                m_CanonsFX.AddToPool();
                m_CanonsFX = null;
            }


        }
    }
}
