/*
 * Shoots one bandage for each entry returned by GetNearestEnemiesInCircleSlices around the caster.
 * A null entry sends its bandage straight out to the full range along that slice's direction. Each
 * bandage removes itself from m_BandagesFXList when it is done and raises OnEndScarf. Once the
 * list is empty, the power stops its caster effects and forces itself done after a one-second
 * delay. If no bandage has a target, that delay starts right after launching. ManagePowerDone
 * stops the caster effects if they are still active and unhooks the remaining bandages.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using ObreVik;
using UnityEngine;

public class DrainingScarfPower : Power
{
    private const float WAIT_FOR_KILL_DELAY = 1;

    private const string ACTIVATION_SFX = "DrainingScarf_Activation";
    private const string BANDAGE_SHOOT_SFX = "DrainingScarf_Shoot";
    private const string HIT_SFX = "DrainingScarf_Hit";

    private DrainingScarfData m_TypedPowerData;

    private List<PlayingFX> m_BandagesFXList;

    private PlayingFX m_ActivationFX;
    private PlayingFX m_GenericCastingFX;

    /// <summary>
    /// Counts the bandages launched without an enemy.
    /// </summary>
    private int m_NoTargetBandages;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as DrainingScarfData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SFX, mCaster.transform, 1, 0);

        // Created before launching, because each bandage gets this list in Init.
        m_BandagesFXList = new List<PlayingFX>();

        m_ActivationFX = PlayPowerFX(m_TypedPowerData.m_AtcivationFX, mCaster.transform.position, Vector3.zero, (GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules), GetDuration());
        m_ActivationFX.transform.parent = mCaster.transform;

        m_GenericCastingFX = PlayPowerFX(m_TypedPowerData.m_GenericCastingFX, mCaster.transform.position, Vector3.zero, (GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules), GetDuration());
        m_GenericCastingFX.transform.parent = mCaster.transform;

        LaunchBandages();
    }

    private void LaunchBandages()
    {

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(BANDAGE_SHOOT_SFX, mCaster.transform, 1, 0);

        List<CharacterController> nearEnemies = CombatEnemyUtil.GetNearestEnemiesInCircleSlices(m_TypedPowerData.m_CircleSetions, m_TypedPowerData.m_Range, mCaster.transform.position, mCaster.transform.forward);

        // Converts to radians and back, so the result is 360 divided by the slice count. For
        // example, 6 slices gives 60 degrees.
        float angle = ((360 * Mathf.Deg2Rad) / m_TypedPowerData.m_CircleSetions) * Mathf.Rad2Deg;

        Vector3 targetPosition = Vector3.zero;

        for (int i = 0; i < nearEnemies.Count; ++i)
        {
            if (nearEnemies[i] != null)
            {
                targetPosition = nearEnemies[i].transform.position;
            }
            else
            {
                // If there are no enemies to hit, we shoot the bandages directly to the direction it is shooting
                m_NoTargetBandages++;
                // Rotates the caster's forward about the Y axis by the slice angle times the
                // index. For example, index 2 with 6 slices gives 120 degrees.
                Vector3 dir = Quaternion.Euler(new Vector3(0, angle * i, 0)) * mCaster.transform.forward;
                targetPosition = (dir * m_TypedPowerData.m_Range) + mCaster.transform.position;
            }
            
            PlayingFX newBandage = PlayPowerFX(m_TypedPowerData.m_BandageFX, mCaster.transform.position, Vector3.zero);
            newBandage.GetComponent<DrainingScarfBandage>().Init(targetPosition, m_TypedPowerData, mCaster, nearEnemies[i], m_BandagesFXList);
            newBandage.GetComponent<DrainingScarfBandage>().OnEndScarf += OnEndScarf;
            m_BandagesFXList.Add(newBandage);

            // When every entry is null, this is true on the last iteration. For example, with 6
            // slices all empty, the count reaches 6 of 6.
            if (m_NoTargetBandages >= nearEnemies.Count)
            {
                StartCoroutine(EndPowerIfNoHits());
            }
        }
    }

    private void OnEndScarf(DrainingScarfBandage iScarf)
    {
        iScarf.OnEndScarf -= OnEndScarf;

        // Bandages remove themselves from the list before raising the event, so an empty list
        // means the last bandage has finished.
        if (m_BandagesFXList.Count <= 0)
        {
			FXManager.Instance.StopParticleEmitters(m_ActivationFX.gameObject,false);
			FXManager.Instance.StopParticleEmitters(m_GenericCastingFX.gameObject,false);
            
            StartCoroutine(EndPowerIfNoHits());
        }
    }

    private IEnumerator EndPowerIfNoHits()
    {
        // Delay before the power is forced done.
        yield return new WaitForSeconds(WAIT_FOR_KILL_DELAY);

        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    protected override void ManagePowerDone (bool a_IsPowerCanceled)
    {

		// A cancel has already put both effects back in their pool.
		if (m_ActivationFX && m_ActivationFX.gameObject.activeInHierarchy)
        {
            m_ActivationFX.Stop();
            m_GenericCastingFX.Stop();
		}

        if(m_BandagesFXList != null)
        {
            for (int i = 0, count = m_BandagesFXList.Count; i < count; ++i)
            {
                if (m_BandagesFXList[i] != null)
                {
                    // Unhooked so a bandage that ends later does not call back into a finished
                    // power.
                    m_BandagesFXList[i].GetComponent<DrainingScarfBandage>().OnEndScarf -= OnEndScarf;
                }
            }
            m_BandagesFXList.Clear();
            // Nulling the list makes a second call skip this block.
            m_BandagesFXList = null;
        }

    }
}
