/*
 * Drives one beetle bomb through a timed state machine in Update, from activation FX and spawning
 * to walking at a target and exploding with area damage. Init must run first; until then Update
 * does nothing, and a state's work runs only when mTimer is zero or below. A knight caster gets a
 * beetle that unburrows at the spawn point and walks to the closest enemy. Any other caster gets a
 * beetle that hangs in the air until m_DontWait is set, then falls and walks toward the controlled
 * knight, blinking before it explodes. Kill returns every FX still held to the pool and resets
 * scale and animator speed.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System;

public class BeetleBomb : MonoBehaviour
{
	public GameObject m_Beetle;
	/// <summary>
	/// Invoked with this instance in the EXPLODE state, after damage is dealt and the beetle is
	/// hidden.
	/// </summary>
	public Action<BeetleBomb> OnPowerDone;

	private BeetleBombData mData;
	private CharacterController mCaster;
	private PlayingFX mMarkerFX;
	private PlayingFX mActivateFX;
	private PlayingFX mSpawnFX;
	private PlayingFX m_TargetFX;
	private ColorModifier m_ColorModifier;
	/// <summary>
	/// Gates Update: a state's work runs only on frames where this is zero or below. States that
	/// set no new value leave it negative, so they run on every frame.
	/// </summary>
	private float mTimer = 0;
	/// <summary>
	/// Seconds left before the beetle explodes; it counts down only during BEETLE_WALK.
	/// </summary>
	private float mExplodeTimer = 0;
	/// <summary>
	/// Remaining height above ground during the fall. It is measured in BEETLE_APPEAR and reduced
	/// on each FALL frame until it reaches MIN_HEIGHT_BEETLE.
	/// </summary>
	private float m_DistanceWithGround = 0f;	

	private enum BeetleBomePowerState
	{
		NONE,
		INIT,
		ACTIVATE,
		SPAWN,
		BEETLE_APPEAR,
		BEETLE_WALK,
		EXPLODE,
		WAIT,
		FALL,
		END,
	}

	BeetleBomePowerState mState = BeetleBomePowerState.NONE;

	/// <summary>
	/// Grows the target FX only on X and Z, so the ground marker widens without getting taller.
	/// </summary>
	private Vector3 SCALE_VECTOR = new Vector3(1,0,1);

	private Vector3 mSpawnPosition = new Vector3();

	private bool mIsInitialized = false;

	/// <summary>
	/// Set from outside to release a waiting beetle; the WAIT state checks it each frame and calls
	/// StopWait when it is true.
	/// </summary>
	public bool m_DontWait = false;

	private Animator m_Animator;

	private const string FALL_ANIM = "Fall";

	private Vector3 m_FallVector;

	/// <summary>
	/// The fall stops once the beetle is this high above the ground, not at zero.
	/// </summary>
	private const float MIN_HEIGHT_BEETLE = 2.5f;

	/// <summary>
	/// World Y height that ResetTargetHeight pins the target marker to.
	/// </summary>
	private const float MIN_HEIGHT_TARGET = 0.1f;

	private const float TARGET_TIME_FX = 3f;

	private HitData m_HitData;

	private LayerMaskConstants m_LayerEnemy;

	const string FALL_SOUND = "Beetle_Fall";
	const string WARNING_SOUND = "Beetle_Warning";
	private AudioObject m_FallSFX;

	private float m_FallDistance;

	/// <summary>
	/// OverridenPosition is used only when aOverridePosition is true; otherwise the spawn point is
	/// the caster's visual position plus SpawnLocalPos. mTimer ends at 0, so the first Update frame
	/// leaves INIT.
	/// </summary>
	public void Init(CharacterController aCaster, BeetleBombData aData, bool aOverridePosition = false, Vector3 OverridenPosition = new Vector3())
	{
		mData = aData;
		mCaster = aCaster;
		mTimer = aData.ActivateTimer;
		mSpawnPosition =  aOverridePosition ? OverridenPosition : mCaster.VisualTransform.transform.position + mData.SpawnLocalPos;
		mState = BeetleBomePowerState.INIT;
		mTimer = 0;
		mExplodeTimer = aData.ExplosionTimer;
		mIsInitialized = true;
		m_Beetle.SetActive(false);
		m_DistanceWithGround = 0;
		m_Animator = gameObject.GetComponent<Animator>();
		// Fall speed as a per-second downward vector, whose magnitude is the height lost per
		// second. For example, a speed of 5 over a 10-unit gap reaches 2.5 after 1.5 seconds.
		m_FallVector = Vector3.down*mData.m_FallSpeed;
		m_FallDistance = m_FallVector.magnitude;

		// Multiplies the current scale; Kill sets it back to one.
		transform.localScale = transform.localScale* mData.m_BeetleScale;

		// A knight caster's hit adds attack-power scaling and the power colour, and targets the
		// ENEMY layer. Any other caster hits only the KNIGHT layer with flat damage.
		if(mCaster.IsKnight())
		{
			m_HitData = new HitData(mData.FlatBaseDamage, mCaster, mData.GenericData.m_PowerElement)
			{
				AttackPowerPercent = mData.AttackPowerDamagePercent, 
				PowerColor = mData.GenericData.PowerColor,
			};
			m_LayerEnemy = LayerMaskConstants.ENEMY;
		}

		else
		{
			m_HitData = new HitData(mData.FlatBaseDamage, mCaster, mData.GenericData.m_PowerElement);
			m_LayerEnemy = LayerMaskConstants.KNIGHT;
		}
	}

	void Update()
	{
		if (!mIsInitialized)
			return;

		mTimer -= Time.deltaTime;

		// WAIT, FALL and BEETLE_WALK (after its delay) set no new timer, so they run on every
		// frame.
		if (mTimer <= 0)
		{
			switch (mState)
			{
				case BeetleBomePowerState.INIT:
					mState = BeetleBomePowerState.ACTIVATE;
					break;

				case BeetleBomePowerState.ACTIVATE:
					// Only a knight caster plays the activate FX and waits ActivateTimer;
					// otherwise SPAWN follows on the next frame.
					if (mCaster.IsKnight())
					{
						MonoSingleton<AudioManager>.Instance.PlaySound("Leg_Appear");
						mActivateFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.ActivateFX, mCaster.transform.position, Vector3.forward, mData.Duration + mData.m_WaitingTimeFadeParticules, "Power", mData.Duration);
						mActivateFX.SetParent(mCaster.transform);
						mTimer = mData.ActivateTimer;
					}
					mState = BeetleBomePowerState.SPAWN;
					break;

				case BeetleBomePowerState.SPAWN:
					if (mCaster.IsKnight())
					{
						mSpawnFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.SpawnFX, mSpawnPosition, Vector3.forward, 0, "Power");
						mMarkerFX = MonoSingleton<FXManager>.Instance.PlayFX(mData.MarkerFX, mSpawnPosition, Vector3.forward, 0, "Power");
						// Parenting the marker to the beetle makes it follow the beetle as it
						// walks.
						mMarkerFX.transform.SetParent(m_Beetle.transform); 
						mMarkerFX.transform.localPosition = Vector3.zero;
					}

					mTimer = mData.BeetleAppearTime;
					mState = BeetleBomePowerState.BEETLE_APPEAR;

					break;

				case BeetleBomePowerState.BEETLE_APPEAR:
					m_Beetle.SetActive(true);
					// A knight's beetle unburrows in place and walks after WaitGoAttackTimer. Any
					// other caster's beetle is held in the air at the spawn point in WAIT, with a
					// target FX placed on the ground below it.
					if (mCaster.IsKnight())
					{
						m_Beetle.transform.position = mSpawnPosition;

						MonoSingleton<AudioManager>.Instance.PlaySound("Beetle_Unearths");

						m_Animator.SetTrigger("OnUnburrow");
						mTimer = mData.WaitGoAttackTimer;

						mState = BeetleBomePowerState.BEETLE_WALK;
					}
					else
					{
						transform.position = mSpawnPosition;
						m_Animator.SetBool(FALL_ANIM, true);
						m_Beetle.transform.localPosition = Vector3.zero;
						m_Beetle.transform.localRotation = Quaternion.identity;		
						mState = BeetleBomePowerState.WAIT;
						m_DistanceWithGround = CombatEnemyUtil.GetDistanceWithGround(m_Beetle.transform.position);
						Vector3 targetPos = transform.position + Vector3.down * m_DistanceWithGround;
						m_TargetFX = FXManager.Instance.PlayFX(mData.TargetFX, targetPos, Vector3.zero, 0, "Power", -1f);
						m_TargetFX.transform.localScale = m_TargetFX.transform.localScale*mData.m_BeetleScale;
					}
					break;
				
				case BeetleBomePowerState.WAIT:
					// Stays here each frame until m_DontWait is set, while ResetTargetHeight keeps
					// the marker at ground level.
					if(m_DontWait)
					{
						StopWait();
					}
					else
					{
						// wait
					}
					ResetTargetHeight();
					break;

				case BeetleBomePowerState.FALL:
					// Each frame moves the beetle down by the fall speed and widens the target
					// marker. Once within MIN_HEIGHT_BEETLE, it removes the marker, ends the fall
					// animation and starts the walk delay.
					if(m_DistanceWithGround > MIN_HEIGHT_BEETLE)
					{
						m_DistanceWithGround -= m_FallDistance*Time.deltaTime;
						transform.position += m_FallVector * Time.deltaTime;
						m_TargetFX.gameObject.transform.localScale += SCALE_VECTOR * mData.m_TargetScaleSpeed*Time.deltaTime;
						ResetTargetHeight();
					}
					else
					{
						mTimer = mData.WaitGoAttackTimer;
						mState = BeetleBomePowerState.BEETLE_WALK;
						if(m_TargetFX != null)
						{
							RemoveTarget();
						}
						m_Animator.SetBool(FALL_ANIM, false);
					}
					break;

				case BeetleBomePowerState.BEETLE_WALK:
					// GoToAttack reads mExplodeTimer before this frame's decrement.
					GoToAttack();
					mExplodeTimer -= Time.deltaTime;
					break;

				case BeetleBomePowerState.EXPLODE:
				{
					MonoSingleton<AudioManager>.Instance.PlaySound("Beetle_Explosion");
					if (mActivateFX != null)
					{
						// mActivateFX exists only for a knight caster, so the outro FX at the
						// caster plays only then.
						MonoSingleton<FXManager>.Instance.PlayFX(mData.ActivateOutFX, mCaster.transform.position, mActivateFX.transform.forward, 2f, "Power");
						mActivateFX.AddToPool();
						mActivateFX = null;
					}
					MonoSingleton<FXManager>.Instance.PlayFX(mData.ExplodeFX, m_Beetle.transform.position, Vector3.forward, 3, "Power");

					DoPowerDamage();

					m_Beetle.SetActive(false);

					if(OnPowerDone != null)
					{
						OnPowerDone.Invoke(this);
					}
					if(mCaster.IsKnight())
					{
						// Dirty fix
						// Because of ForcePowerDone of the framework, wich break if we
						// call a ForcePowerDone in ManagePowerDone, we must call
						// a ForcePowerDone once for our power duration.
						MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mData.GenericData.PowerID);
					}
					// END has no case, so the beetle stays idle from here until Kill is called.
					mState = BeetleBomePowerState.END;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Pins the target FX to a fixed world height, wherever it was spawned.
	/// </summary>
	private void ResetTargetHeight()
	{

		Vector3 pos = m_TargetFX.transform.position;
		pos.y = MIN_HEIGHT_TARGET;
		m_TargetFX.transform.position = pos;
	}

	/// <summary>
	/// Moves to FALL and plays the fall sound. The completion callback clears m_FallSFX, so Kill
	/// only stops a sound that is still playing.
	/// </summary>
	private void StopWait()
	{
		mState = BeetleBomePowerState.FALL;

		// Sound

		m_FallSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(FALL_SOUND); 
		if(m_FallSFX != null)
		{
			m_FallSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject)=>
			{
				m_FallSFX = null;
			});
		}
	}

	/// <summary>
	/// A knight's beetle chases the closest enemy; any other beetle chases the controlled knight.
	/// For a non-knight, blinking starts when mExplodeTimer drops below BlinkStartTimer, and the
	/// animator is frozen. From then on the beetle stops moving and waits for the timer to run out.
	/// </summary>
	private void GoToAttack()
	{
		if (mExplodeTimer > 0)
		{
			//the "controlled knight" is the knigth or the summoner in case of a boss. 
			CharacterController enemy = mCaster.IsKnight() ? CombatEnemyUtil.GetClosestEnemy(m_Beetle.transform.position) : MonoSingleton<CombatManager>.Instance.GetControlledKnight();
			if(m_ColorModifier != null)
			{
				return;
			}
			if(!mCaster.IsKnight())
			{
				if(mExplodeTimer <  mData.BlinkStartTimer)
				{
					m_ColorModifier = gameObject.AddComponent<ColorModifier>();
					m_ColorModifier.Init(Color.red, false, mData.m_BlinkSpeed, WARNING_SOUND);
					m_Animator.speed = 0;

				}

			}
			if (enemy != null)
			{
				MoveToEnemy(enemy);
			}
		}
		else
		{
			mState = BeetleBomePowerState.EXPLODE;
			// A negative timer makes the EXPLODE case run on the next frame without waiting.
			mTimer = -0.5f;
		}
	}

	/// <summary>
	/// Flattens the target to the beetle's height, so it turns and moves only horizontally, by up
	/// to MoveSpeed times the frame time.
	/// </summary>
	private void MoveToEnemy(CharacterController aEnemy)
	{
		// Dont go up and down the target
		Vector3 targetPos = aEnemy.transform.position;
		targetPos.y = m_Beetle.transform.position.y;

		m_Beetle.transform.forward = targetPos - m_Beetle.transform.position;
		m_Beetle.transform.position = Vector3.MoveTowards(m_Beetle.transform.position, targetPos, mData.MoveSpeed * Time.deltaTime);

		if (ShouldExplode(aEnemy))
		{
			// A knight's beetle explodes as soon as it is in reach. Any other has its timer cut to
			// BlinkStartTimer, so it starts blinking on the next frame and explodes about
			// BlinkStartTimer seconds later, e.g. 1.5 seconds for a value of 1.5.
			if(mCaster.IsKnight())
			{
				mState = BeetleBomePowerState.EXPLODE;
			}
			else
			{
				mExplodeTimer = mData.BlinkStartTimer;
			}
		}
	}

	private bool ShouldExplode(CharacterController aEnemy)
	{
		// Reach is a fixed 2 units, measured in 3D between beetle and enemy.
		return Vector3.Distance(m_Beetle.transform.position, aEnemy.transform.position) < 2f;
	}

	private void DoPowerDamage()
	{
		// Every character on the chosen layer within ExplosionRadius of the beetle receives the
		// same HitData.
		List<CharacterController> targetedEnemies = CombatEnemyUtil.GetEnemiesInRange(m_Beetle.transform.position, mData.ExplosionRadius, null, (int)m_LayerEnemy);
		for(int i = 0;i < targetedEnemies.Count; i++)
		{
			targetedEnemies[i].ReceiveHit(m_HitData);
		}
	}

	public void OnPowerDeactivated()
	{
		Kill();
	}

	private void RemoveTarget()
	{
		m_TargetFX.gameObject.transform.localScale = Vector3.one;
		m_TargetFX.transform.SetParent(null);
		m_TargetFX.AddToPool();
		m_TargetFX = null;
	}

	/// <summary>
	/// Returns every FX still held to the pool, ends any blink effect and stops a fall sound that
	/// is still playing. Scale and animator speed go back to their defaults.
	/// </summary>
	public void Kill()
	{
		m_DontWait = false;
		transform.localScale = Vector3.one;
		m_Animator.speed = 1;
		// Stop power Loop FX
		if (mActivateFX != null)
		{
			mActivateFX.AddToPool();
			mActivateFX = null;
		}

		if (mSpawnFX != null)
		{
			mSpawnFX.AddToPool();
			mSpawnFX = null;
		}

		if (mMarkerFX != null)
		{
			mMarkerFX.AddToPool();
			mMarkerFX = null;
		}

		if(m_TargetFX != null)
		{
			RemoveTarget();
		}

		if(m_ColorModifier != null)
		{
			m_ColorModifier.EffectDone();
		}

		if(m_FallSFX != null)
		{
			m_FallSFX.Stop();
			m_FallSFX = null;
		}
	}
}
