/*
 * Places a potion at a random spot, then after a delay spawns a spirit head that works on targets
 * near that spot until the power ends. Cast takes the knight's cast path when mCaster is set;
 * otherwise it activates the power directly, with mEnemyCaster kept in m_PowerCaster. UnleashPower
 * plays the sounds and effects and starts MakeBottleAndVape, which creates the head and only then
 * the TargetHelper. From then on, Update refreshes targets each frame, forwards added or removed
 * characters to the head and drives the head with the remaining time. ManagePowerDone tears down
 * the helper, sends the head out and fades the loop sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class EvilEvaporatePower: Power
{   
	private const string LOOP_SFX               = "EvilEvap_Loop_SFX";
	private const string APP_SFX                = "EvilEvap_Appear_SFX";
	private const string POT_SFX                = "EvilEvap_PotionAppear_SFX";

    private const float FX_DURATION = 2.0f;
    private EvilEvaporateData m_Data;
    private EvilEvaporateVapeHead m_Head;
    private PlayingFX m_HeadFX;
    private Vector3 m_SpawnPos;
    private AudioObject m_LoopSFX;
    private CharacterController m_PowerCaster;
    private TargetHelper m_TargetHelper;

    protected override void Start()
    {
        // Clears the head before base setup, so Update skips it until MakeBottleAndVape assigns
        // one.
        m_Head = null;
        base.Start();
    }

    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as EvilEvaporateData;
        if (mCaster != null)
        {
            m_PowerCaster = mCaster;
            mCaster.CastPower(mPowerData.PowerID, new Action(UnleashPower));
        }
        else
        {
            m_PowerCaster = mEnemyCaster;
            MonoSingleton<PowerActivationManager>.Instance.ActivatePower(mPowerData.PowerID, GetDuration());
        }
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Picked once and shared by the sounds, effects, head and target search.
        m_SpawnPos = GetRandomPositionAroundCenter(0, 0, null, 0.2f);

        PlayAuraFX(m_Data.m_Aura_FX, m_Data.m_FXColours);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP_SFX, m_SpawnPos);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(POT_SFX, m_SpawnPos);
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(LOOP_SFX, m_SpawnPos);
		if (m_LoopSFX)
		{
			m_LoopSFX.SetPlayingCompleteCallback(delegate(BelmeZa.IAudioObject aAudioObject)
			{
				m_LoopSFX = null;//Can set to null as when this AudioObject has been stopped, it is removed from the list without having to be stopped and returned to the pool explicitly
			});
		}

        // The potion lasts RemainingTime plus m_WaitingTimeFadeParticules, so it outlives the
        // power by that fade time.
        PlayPowerFX(m_Data.m_Potion_FX, m_SpawnPos, Vector3.zero, RemainingTime + m_Data.m_WaitingTimeFadeParticules, RemainingTime);
        PlayZoneFX(m_Data.m_Zone_FX, m_Data.m_FXColours, m_SpawnPos);
        // Stopping by name first keeps a repeated unleash from running two head spawns at once.
        StopCoroutine("MakeBottleAndVape");
        StartCoroutine("MakeBottleAndVape");
    }

    void Update()
    {
        if (m_TargetHelper != null)
            m_TargetHelper.UpdateTargets();

        if (m_Head != null)
            m_Head.ManualUpdate(RemainingTime);
    }

    public void CreateTargetHelper()
    {
        m_TargetHelper = new TargetHelper();
        m_TargetHelper.OnCharacterAdded = OnCharacterAdded;
        m_TargetHelper.OnCharacterRemoved = OnCharacterRemoved;
        m_TargetHelper.RefreshTargetRule = RefreshTargetRule;
    }

    public void DeleteTargetHelper()
    {
        if (m_TargetHelper != null)
        {
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.OnCharacterRemoved = null;
            m_TargetHelper.RefreshTargetRule = null;
            m_TargetHelper.ClearTargets();

            m_TargetHelper = null;
        }
    }

    private void OnCharacterAdded(CharacterController a_Character)
    {
        // These forward to the head; CreateTargetHelper runs only after m_Head is assigned in
        // MakeBottleAndVape.
        m_Head.AddTarget(a_Character);
    }

    private void OnCharacterRemoved(CharacterController a_Character)
    {
        m_Head.RemoveTarget(a_Character);
    }

    private List<CharacterController> RefreshTargetRule()
    {
        List<CharacterController> newTragetList = new List<CharacterController>();

        // A knight caster targets enemies within m_ZoneFxRadius of the spawn point. Otherwise only
        // the controlled knight is a target, and only within m_MaxHeadRange, so a range of 6
        // accepts a squared distance of up to 36.
        if (IsCasterKnight)
        {
            newTragetList = CombatEnemyUtil.FindEnemiesInRange(m_SpawnPos, m_Data.m_ZoneFxRadius);
        }
        else
        {
            CharacterController knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
            // Compares squared distances, so m_MaxHeadRange acts as a linear range.
            if (Vector3.SqrMagnitude(m_SpawnPos - knight.Position) <= m_Data.m_MaxHeadRange * m_Data.m_MaxHeadRange)
                newTragetList.Add(knight);
        }

        return newTragetList;
    }

    private IEnumerator MakeBottleAndVape()
    {
        yield return new WaitForSeconds(m_Data.m_SpawnHeadDelay);
        PlayPowerFX(m_Data.m_Appear_FX, m_SpawnPos, Vector3.zero, FX_DURATION);
        // The spirit effect lasts one second past the power's remaining time.
        m_HeadFX = PlayPowerFX(m_Data.m_Spirit_FX, m_SpawnPos, Vector3.zero, RemainingTime + 1f);
        m_Head = m_HeadFX.GetComponentInChildren<EvilEvaporateVapeHead>();
        // OnHeadPooled clears m_Head when this effect returns to the pool, so Update and
        // ManagePowerDone stop using the head after that.
        m_HeadFX.OnAddedToPool += OnHeadPooled;
        m_Head.Init(m_Data, m_SpawnPos, m_PowerCaster);
        CreateTargetHelper();
    }

    private void OnHeadPooled(PlayingFX aFX)
    {
        if (aFX == m_HeadFX)
        {
            m_HeadFX.OnAddedToPool -= OnHeadPooled;
            if (m_Head != null)
                m_Head = null;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping coroutines first means a power that ends before m_SpawnHeadDelay never spawns a
        // head or helper.
        StopAllCoroutines();
        DeleteTargetHelper();
        if (m_Head != null)
        {
            m_Head.SpawnOut();
        }
        if (m_LoopSFX)
        {
            // A cancel cuts the loop at once and a normal end fades it over one second; a loop
            // that has already finished has nulled m_LoopSFX through its callback.
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1f);
        }
    }
}
