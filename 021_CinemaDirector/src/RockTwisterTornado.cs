/*
 * Rock Twister's tornado, built on AbstractTornado. Init stores the data, starts the base tornado,
 * and prepares one StunnedEffectData that is reused for every stun. Enemies released while the
 * tornado is still running are stunned. PowerDone sets mTornadoEnded, so releases after that apply
 * no stun. Enemies that leave without spinning trigger a throw sound.
 */
using BelmeZa;
using UnityEngine;

public class RockTwisterTornado : AbstractTornado 
{
	protected override AbstractTornadoData Data 
    { 
        get {return mData;}
    }
	private const string THROWN_SFX = "RockThrow_SFX";
	private RockTwisterData mData;
	private bool mTornadoEnded;
	private StunnedEffectData mStunData;

	public void Init(Vector3 aDirection, CharacterController aCaster, RockTwisterData aData, GenericPowerData aPowerData)
	{
		mData = aData;
        InitTornado(aDirection, aCaster, aData);
        mTornadoEnded = false;
		mStunData = new StunnedEffectData()
		{
			m_Caster = aCaster,
			m_Duration = mData.m_StunDuration,
			m_PowerColor = aPowerData.PowerColor,
			m_PowerElement = aPowerData.m_PowerElement,
			m_StatusClass = typeof(StunnedEffect),
			m_Icon = EFX.STUNNED_FX
		};
	}

	protected override void EnemyIsReleasedFromTornado (CharacterController aCharacter)
	{
		base.EnemyIsReleasedFromTornado(aCharacter);

		if (!mTornadoEnded)
		{
			ApplyStun(aCharacter);
		}
	}

	protected override void NotSpinningEnemyLeaveTornado (CharacterController aCharacter)
	{
		base.NotSpinningEnemyLeaveTornado(aCharacter);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(THROWN_SFX, aCharacter.Position, 0, 500f);
    }

	private void ApplyStun(CharacterController characterController)
	{
		StunnedEffect stunnDOT = characterController.GetComponent<StunnedEffect>();

		// An enemy that already carries a StunnedEffect is left alone, so this tornado never
		// stacks or restarts a stun.
		if (stunnDOT == null)
		{
			stunnDOT = characterController.AddStatusEffect<StunnedEffect>(mStunData.m_PowerColor);
			// Init runs only when AddStatusEffect actually returned an effect.
			if(stunnDOT)
			{
				stunnDOT.Init(mStunData);
			}
		}
	}

	 public override void OnEnterPool()
    {
        StopAllCoroutines();
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

	public override void PowerDone(bool aIsCanceled)
	{
		base.PowerDone(aIsCanceled);
		StopAllCoroutines();
		mTornadoEnded = true;
	}
}
