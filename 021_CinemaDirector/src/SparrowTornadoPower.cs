/*
 * Runs the sparrow tornado power. Cast caches the typed data and hands UnleashPower to the caster
 * as the cast callback. Unleashing plays the tornado effect, initialises its SparrowTornado with a
 * fresh sparrow list, starts a loop sound and starts a coroutine that spawns an orbiting sparrow
 * at a fixed interval. The same list collects both orbiting and attacking sparrows.
 * ManagePowerDone stops spawning, ends the tornado and tells every live sparrow the power is over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class SparrowTornadoPower : Power {

	SparrowTornadoData mTypedPowerData = null;
    private PlayingFX m_SparrowTornadoFX;
    private List<AbstractSparrow> m_Sparrows;
    private AudioObject m_LoopingSFX;

    public override void Cast() 
	{	
		mTypedPowerData = mPowerData.SpecificData as SparrowTornadoData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
	
	public override void UnleashPower()
	{
		base.UnleashPower();
        // Created before the tornado is initialised, because SparrowTornado keeps this list and
        // adds its attack sparrows to it.
        m_Sparrows = new List<AbstractSparrow>();
        StartTornado();
    }

    void StartTornado()
    {
        m_SparrowTornadoFX = PlayPowerFX(mTypedPowerData.m_TornadoFX,
                                    mCaster.transform.position, 
                                    Vector3.zero, 
                                    GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, 
                                    GetDuration());
        FXStartColor fxColor = m_SparrowTornadoFX.GetComponent<FXStartColor>();
        if(fxColor != null)
            fxColor.SetColor(mTypedPowerData.m_HitFXColor);
        m_SparrowTornadoFX.GetComponent<SparrowTornado>().Init(mCaster.transform.forward, mCaster, mTypedPowerData, m_Sparrows);

        StartCoroutine(StartToSpawnSpinningSparrows());

        m_LoopingSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mTypedPowerData.m_LoopingSFX, m_SparrowTornadoFX.transform); 
        if (m_LoopingSFX != null)
        {
            // Clearing the field when the sound finishes means ManagePowerDone passes null rather
            // than a finished audio object.
            m_LoopingSFX.SetPlayingCompleteCallback(delegate (BelmeZa.IAudioObject aAudioObject) {
                m_LoopingSFX = null;
            });
        }
    }

    IEnumerator StartToSpawnSpinningSparrows()
    {
        while (true)
        {
            // The spawn point sits m_SpawnHeight above the tornado and m_Radius behind it, on the
            // orbit circle. With the defaults that is 2 up and 2.5 back along -forward.
            Vector3 spawnPos = new Vector3(m_SparrowTornadoFX.transform.position.x, m_SparrowTornadoFX.transform.position.y + mTypedPowerData.m_SpawnHeight, m_SparrowTornadoFX.transform.position.z);
            PlayingFX sparrowFX = PlayPowerFX(mTypedPowerData.m_SparrowFX,
                                        spawnPos - m_SparrowTornadoFX.transform.forward * mTypedPowerData.m_Radius,
                                        Vector3.forward,
                                        0,
                                        -1);

            SparrowToSpin sparrow = sparrowFX.gameObject.AddComponent<SparrowToSpin>();
            sparrow.Init(m_SparrowTornadoFX.transform, 
                mTypedPowerData.m_Radius, 
                mTypedPowerData.m_SparrowSpinSpeed,
                mTypedPowerData.m_FlyToHeight, 
                mTypedPowerData.m_MaxRadiansDelta, 
                mTypedPowerData.m_MaxMagnitudeDelta, 
                mTypedPowerData.m_SpinVelocityInY, 
                mTypedPowerData.m_AccelateRatio);
            m_Sparrows.Add(sparrow);

            // Loops until StopAllCoroutines runs in ManagePowerDone. With the default 0.5 s
            // interval this spawns two sparrows a second.
            yield return new WaitForSeconds(mTypedPowerData.m_SpawnSparrowFrequence);
        }
    }

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        if (m_SparrowTornadoFX != null)
        {
            m_SparrowTornadoFX.GetComponent<SparrowTornado>().PowerDone(a_IsPowerCanceled);
        }

        MonoSingleton<GameAudioManager>.Instance.FadeSound(m_LoopingSFX, 0);

        if (m_Sparrows != null)
        {
            for (int i = 0; i < m_Sparrows.Count; i++)
            {
                // Unity's null check also skips sparrows whose component has been destroyed, which
                // SparrowToSpin does to itself when pooled.
                if (m_Sparrows[i] != null)
                {
                    m_Sparrows[i].OnPowerDone();
                }
            }
        }
    }
}
