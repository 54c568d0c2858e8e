/*
 * Drops an anvil in front of the caster, hits enemies around it when it lands, then has a hammer
 * strike it for a stronger explosion. UnleashPower plays the power sound and calls DropAnvil,
 * which sets the anvil FX on the ground and starts AnvilSmash. That coroutine runs the shockwave,
 * the hammer, the explosion and finally ForcePowerDone. Update meanwhile pulses the anvil
 * material's emission once it lands, and ManagePowerDone stops the coroutine so a power ended
 * early skips the remaining steps.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class AnvilOfTroublePower : Power
{
    private AnvilOfTroubleData m_TypedPowerData;
    public CollisionSampler m_CollisionSampler;

    AnvilOfTroubleExplosion m_AnvilOfTroubleExplosion;
    AnvilOfTroubleShockwave m_AnvilOfTroubleShockwave;

    public GameObject m_AnvilGO;
    public GameObject m_HammerGO;

    PlayingFX m_ActivateFX;
    PlayingFX m_StrikeFX;

    bool m_ActivateAnvil;
    bool m_DeactivateAnvil;

    const string POWER_SOUND = "Power_AnvilOfTrouble";

    MeshRenderer m_Renderer;

    const string EMISSION_INTENSITY_SHADER = "_EmissionIntensity";
    const string DISSOLVE_SHADER = "_Dissolve";
    const float MINIMUM_EMISSION_INTENSITY = 0.0f;
    const float MAXIMUM_EMISSION_INTENSITY = 1.0f;
    const float ELEVATION_RAYCAST = 0.1f;
    const float MAXIMUM_DISSOLVE = 1.0f;

    /// <summary>
    /// Current glow, raised to MAXIMUM_EMISSION_INTENSITY by Update and then lowered back toward
    /// the minimum.
    /// </summary>
    float m_EmissionIntensity;

    float m_FXDuration;

    //--------------------------------------------------------------------------

    public override void Cast()
    {
        m_TypedPowerData = (mPowerData.SpecificData as AnvilOfTroubleData);

        // Call KnightController.CastPower()
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    //--------------------------------------------------------------------------

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Shared lifetime for both FX: the duration plus the particle fade time.
        m_FXDuration = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;

        // Power sound
        GameAudioManager.Instance.Play3DSoundWithParent(POWER_SOUND, mCaster.transform, 1f, 0f);

        DropAnvil();
    }

    //--------------------------------------------------------------------------

    void Update()
    {
        // Runs only while the anvil FX exists. After landing, the glow rises by m_AnvilGlowSpeed
        // per second, then m_DeactivateAnvil takes over and lowers it; at the default speed of 3,
        // each half takes about a third of a second. The last step can overshoot: 0.95 plus 0.06
        // writes 1.01 before the glow starts to fall.
        if (m_ActivateFX)
        {
            if (m_ActivateAnvil && m_EmissionIntensity < MAXIMUM_EMISSION_INTENSITY)
            {
                m_EmissionIntensity += m_TypedPowerData.m_AnvilGlowSpeed * Time.deltaTime;
                m_Renderer.material.SetFloat(EMISSION_INTENSITY_SHADER, m_EmissionIntensity);
            }
            else if (m_ActivateAnvil && m_EmissionIntensity >= MAXIMUM_EMISSION_INTENSITY)
            {
                m_DeactivateAnvil = true;
                m_ActivateAnvil = false;
            }

            if (m_DeactivateAnvil && m_EmissionIntensity > MINIMUM_EMISSION_INTENSITY)
            {
                m_EmissionIntensity -= m_TypedPowerData.m_AnvilGlowSpeed * Time.deltaTime;
                m_Renderer.material.SetFloat(EMISSION_INTENSITY_SHADER, m_EmissionIntensity);
            }
        }
    }

    //--------------------------------------------------------------------------

    void DropAnvil()
    {
        m_ActivateFX = PlayPowerFX(
            m_TypedPowerData.m_ActivateFX,
            mCaster.transform.position,
            Vector3.zero,
            m_FXDuration,
            GetDuration()
        );

        m_AnvilOfTroubleShockwave = m_ActivateFX.GetComponent<AnvilOfTroubleShockwave>();

        // Gets closest enemy to face it
        CombatEnemyUtil.GetClosestTargetDirection(mCaster);

        // Sets anvil position
        Vector3 fallPos = mCaster.transform.position;
        // The drop point, m_AnvilDropRange ahead of the caster, is moved to the closest arena
        // position for the anvil FX's collider.
        Vector3 anvilFXPos = CombatManager.Instance.GetClosestPositionInArenaForObject(
            m_ActivateFX.GetComponent<Collider>(),
            (mCaster.transform.position + (mCaster.transform.forward * m_TypedPowerData.m_AnvilDropRange))
        );
        Ray ray = new Ray(anvilFXPos + Vector3.up, -Vector3.up);
        RaycastHit hit;

        // Casts 2 units down from 1 unit above the point, on the ground layer mask (layer 10 only).
        // On a miss, hit.point is zero, so the anvil lands at height 0.1.
        Physics.Raycast(ray, out hit, 2, (int)LayerMaskConstants.GROUND);
        anvilFXPos.y = (hit.point.y + ELEVATION_RAYCAST);
        fallPos.y = (hit.point.y + ELEVATION_RAYCAST);

        m_ActivateFX.transform.position = anvilFXPos;
        // The anvil model is shown only once placed; AnvilSmash hides it again when the explosion
        // fires.
        m_AnvilOfTroubleShockwave.m_AnvilGO.SetActive(true);

        m_ActivateFX.transform.eulerAngles = new Vector3(0f, -90f, 0f);

        // First MeshRenderer under the anvil FX; Update changes the emission on its material.
        m_Renderer = m_ActivateFX.GetComponentInChildren<MeshRenderer>();

        StartCoroutine(AnvilSmash());
    }

    //--------------------------------------------------------------------------

    IEnumerator AnvilSmash()
    {
        // With the defaults, the steps come at 0.5 s (landing), 2 s (explosion) and 6.5 s (power
        // done) after the anvil is placed.
        yield return new WaitForSeconds(m_TypedPowerData.m_AnvilFallDelay);

        // Starts the glow in Update and deals the landing hit at the anvil's position.
        m_ActivateAnvil = true;

        m_AnvilOfTroubleShockwave.InitShockwave(m_ActivateFX.transform.position, m_TypedPowerData, mCaster);

        m_StrikeFX = PlayPowerFX(
            m_TypedPowerData.m_StrikeFX,
            m_ActivateFX.transform.position,
            Vector3.zero,
            m_FXDuration,
            GetDuration()
        );

        m_StrikeFX.transform.eulerAngles = new Vector3(0f, 90f, 0f);

        m_AnvilOfTroubleExplosion = m_StrikeFX.GetComponent<AnvilOfTroubleExplosion>();

        // Starts hammer swing animation
        m_AnvilOfTroubleExplosion.m_HammerGO.SetActive(true);

        MeshRenderer renderer = m_StrikeFX.GetComponentInChildren<MeshRenderer>();
        // renderer.materials returns the renderer's material instances, so the dissolve value is
        // set on each of them.
        Material[] mats = renderer.materials;

        for (int i = 0; i < mats.Length; i++)
        {
            mats[i].SetFloat(DISSOLVE_SHADER, MAXIMUM_DISSOLVE);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_HammerDelay);

        // Both models are hidden just before the explosion hit.
        m_AnvilOfTroubleExplosion.m_HammerGO.SetActive(false);
        m_AnvilOfTroubleShockwave.m_AnvilGO.SetActive(false);

        // damage enemies
        m_AnvilOfTroubleExplosion.InitExplosion(m_StrikeFX.transform.position, m_TypedPowerData, mCaster);

        yield return new WaitForSeconds(m_TypedPowerData.m_ExplosionDelay);
        // The power is ended by its ID through PowerActivationManager at the end of the timeline.
        PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    //--------------------------------------------------------------------------

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping AnvilSmash keeps a power ended early from running any later step, such as the
        // explosion.
        StopAllCoroutines();
    }
}
