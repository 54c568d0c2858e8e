/*
 * A button object that appears, falls to the floor, and then raises a dome that repeatedly shocks
 * nearby enemies. Init builds the shared hit data and starts ButtonSpawn. ButtonSpawn dissolves
 * the button in, waits, lowers it to the floor, and calls SpawnDome. SpawnDome starts three
 * timers: one for the shock loop, one that ends the shocking after m_ShocksDuration, and one for
 * the sound fade. ManagePowerDone stops them all, and on cancel also pools the dome and shock
 * effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class RemoteControlButton : RemoteControlPower
{
	private const string BUTTON_SFX = "DropButtonSFX";
	private const string LOOP_SFX = "LoopSFX";
	private const string SHOCK_SFX = "ShockSFX";
	private const float BUTTON_AIR_DELAY = 1.0f;
	private const float SHOCK_DURATION = 1.0f;
	private const float SOUND_FADE_TIME_OFFSET = 1.500f;
	private RemoteControlData m_SpecificData;
	private EPowerColor m_PowerColor;
	private List<EElement> m_ElementList;
	private PlayingFX m_DomeFX;
	private PlayingFX m_ShockFX;
	private HitData m_HitData;
	private AudioObject m_LoopSFX;
	private Animator m_ButtonAnimator;
	private bool m_IsShocking;

	public void Init(EPowerColor a_PowerColor, List<EElement> a_ElementList, RemoteControlData a_SpecificData)
	{
		m_PowerColor = a_PowerColor;
		m_ElementList = a_ElementList;
		m_SpecificData = a_SpecificData;
		m_ButtonAnimator = GetComponentInChildren<Animator>();

		// One HitData is reused for every shock: flat base damage plus the attack-power
		// percentage, as a strong hit in the power's colour.
		m_HitData = new HitData(m_SpecificData.m_FlatBaseDamage, mCaster, m_ElementList)
		{
			AttackPowerPercent = m_SpecificData.m_ShockAPModifier,
			PowerColor = m_PowerColor,
			HitStrength = EHitStrength.STRONG
		};

        StartCoroutine(ButtonSpawn());
	}

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines(); // Don't let the button spawn create new dome and shock effect

		// Only a cancel pools the effects early; otherwise the dome and shock effects end on their
		// own durations.
		if (a_IsPowerCanceled)
		{
			if(m_DomeFX != null)
			{
				m_DomeFX.AddToPool();
			}
			if(m_ShockFX != null)
			{
				m_ShockFX.AddToPool();
			}
		}
    }

    private IEnumerator ButtonSpawn()
	{
		Vector3 position = gameObject.transform.position;
		bool buttonVisible = false;
		bool buttonDropped = false;
		SkinnedMeshRenderer renderer = GetComponentInChildren<SkinnedMeshRenderer>();
		float btnDissolve = 0.0f;
		// The dissolve value climbs by about 1 per second from 0, so the button finishes appearing
		// roughly one second later, when any material reads 1 or more.
		Material[] materials = renderer.materials;
		while(!buttonVisible)
		{	
			for(int i = 0; i < materials.Length; i++)
			{
				Material mat = materials[i];
				mat.SetFloat("_Dissolve", btnDissolve);

				if(mat.GetFloat("_Dissolve") >= 1.0f)
				{
					buttonVisible = true;
				}
			}
			btnDissolve += Time.deltaTime;
			yield return null;
		}
		
		yield return new WaitForSeconds(BUTTON_AIR_DELAY);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(BUTTON_SFX, 1.0f, 0.0f);
		// Falls at m_ButtonDropSpeed units per second until y reaches 0.2. For example, from 3
		// units high at speed 10 it lands after about 0.28 s.
		while(!buttonDropped)
		{
			position.y -= Time.deltaTime * m_SpecificData.m_ButtonDropSpeed;
			transform.position = position;
			if(position.y <= 0.2f)
			{
				buttonDropped = true;
			}
			yield return null;
		}

		SpawnDome();
	}

	private void SpawnDome()
	{
		float powerDuration = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
		// The dome lasts for the power's remaining time and starts fading
		// m_WaitingTimeFadeParticules before it ends.
		m_DomeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_SpecificData.m_DomeFX, transform.position, Vector3.zero, powerDuration, "Power", powerDuration - m_SpecificData.m_WaitingTimeFadeParticules);
		m_IsShocking = true;
		StartCoroutine(Shocks());
		StartCoroutine(ShockDuration());
		StartCoroutine(FadeAuraSFX());
	}

    private IEnumerator FadeAuraSFX()
    {
		// Starts the fade SOUND_FADE_TIME_OFFSET before the dome length; with the default 10 s
		// that is at 8.5 s. The volume then drops by about 1 per second before the sound stops.
		yield return new WaitForSeconds(m_SpecificData.m_ButtonDomeLength - SOUND_FADE_TIME_OFFSET);
		while(m_LoopSFX != null && m_LoopSFX.volume > 0.0f)
		{
			m_LoopSFX.volume -= Time.deltaTime;
			yield return null;
		}
		if(m_LoopSFX != null)
		{
			m_LoopSFX.Stop();
		}
	}

    private IEnumerator ShockDuration()
	{
		yield return new WaitForSeconds(m_SpecificData.m_ShocksDuration);
		m_IsShocking = false;
	}

	/// <summary>
	/// m_IsShocking is only checked before each wait, so a shock whose wait has already begun still
	/// fires after ShockDuration clears the flag.
	/// </summary>
	private IEnumerator Shocks()
	{
		while(m_IsShocking)
		{
			yield return new WaitForSeconds(m_SpecificData.m_ShockDelay);
			m_ButtonAnimator.SetTrigger("Press");
			m_ShockFX = MonoSingleton<FXManager>.Instance.PlayFX(m_SpecificData.m_ShockFX, transform.position, Vector3.zero, SHOCK_DURATION, "Power", -1.0f);
			MonoSingleton<GameAudioManager>.Instance.Play2DSound(SHOCK_SFX, 1.0f, 0.0f);
			ShockEnemies();
		}
	}

	private void ShockEnemies()
	{
		// Every living enemy in m_ShockRadius takes the same shared hit.
		List<CharacterController> enemyList = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_SpecificData.m_ShockRadius);
		for (int i = 0; i < enemyList.Count; i++)
		{
			if (!enemyList[i].IsDead())
			{
				enemyList[i].ReceiveHit(m_HitData);
			}
		}
	}
}
