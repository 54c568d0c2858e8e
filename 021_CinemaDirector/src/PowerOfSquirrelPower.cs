using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using BelmeZa;

/// <summary>
/// Spawn a squirrel that will wreak havoc on the enemies.
/// mPowerData contains all the default values.
/// m_TypedPowerData contains all the specific values for this power.
/// </summary>
public class PowerOfSquirrelPower : Power
{
	#region Constants
	/// <summary>
	/// The Angle angle for a complete revolution.
	/// </summary>
	const float COMPLETE_REVOLUTION = 360;

	/// <summary>
	/// The number of angle to use around the circumference. Used to determine the impact range.
	/// </summary>
	const float ANGLE_INCREMENTATION = 10;

	/// <summary>
	/// A Y offset to use to heighten the element and the power range indicator.
	/// </summary>
	const float Y_OFFSET = 0.5F;

	/// <summary>
	/// A fraction of half for multiple uses.
	/// </summary>
	const float DEMI = 0.5F;
	#endregion

	#region Private Members
	private PowerOfSquirrelData m_TypedPowerData;
	private PowerOfSquirrelElement m_Element;
	private TransformationEffectData m_TransformationEffectData;
	private ParalyzedEffectData m_ParalyzedEffectData;
	private HealEffectData m_HealEffectData;
	private HitData m_HitData;
	private AudioObject m_LoopSfx;
	private List<PowerOfSquirrelCollectable> m_CollectableList;
	private List<CharacterController> m_ElementEnemyList;
	#endregion

	public PowerOfSquirrelPower() : base() {}

	/// <summary>
	/// Start the casting animation
	/// </summary>
	public override void Cast()
	{
		// Read here rather than in UnleashPower because the cast animation calls UnleashPower
		// back, and the hit, audio and element setup there all depend on this typed data.
		m_TypedPowerData = mPowerData.SpecificData as PowerOfSquirrelData;
		
		//Play cast animation of the caster
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	/// <summary>
	/// Activate the effect
	/// </summary>
	public override void UnleashPower()
	{
		//Initialize values
		m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster,  mPowerData.m_PowerElement)
		{
			AttackPowerPercent = m_TypedPowerData.m_AttackPercent,
			PowerColor = mPowerData.PowerColor,
		};
		// Fresh lists for each unleash; ManagePowerDone nulls both, so they must exist again
		// before any impact or collectable is handled.
		m_CollectableList = new List<PowerOfSquirrelCollectable>();
		m_ElementEnemyList = new List<CharacterController>();

		base.UnleashPower();

		//Squirrel appear
		AddCastingFx();

		//Cast the first element
		CreateElement();
	}
	
	/// <summary>
	/// Add the casting particual fx.
	/// </summary>
	private void AddCastingFx()
	{
		//appear sfx
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx); 
		//loop sfx on caster
		m_LoopSfx = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LoopSfx, mCaster.transform);
		// Play3DSoundWithParent can return null; the completion callback clears the field so
		// ManagePowerDone won't call Stop on a finished sound.
		if(m_LoopSfx != null)
		{
			m_LoopSfx.SetPlayingCompleteCallback ((BelmeZa.IAudioObject aAudioObject) => {
				m_LoopSfx = null;
			});
		}
		
		//Play one time fx on caster
		PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_CastingFx, mCaster.VisualTransform.position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime, false);
		fx.SetFxColor(m_TypedPowerData.m_CastingFxColorArray);
		// SimpleFollow keeps the one-shot cast fx on the caster as they move, instead of leaving
		// it at the spawn position.
		fx.gameObject.GetComponent<SimpleFollow>().m_Target = mCaster.VisualTransform;
	}

	/// <summary>
	/// Create the squirrel called "element"
	/// </summary>
	private void CreateElement()
	{
		//Position
		Vector3 pos = CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(UnityEngine.Random.value < DEMI ? m_TypedPowerData.m_ElementMinXRatio : m_TypedPowerData.m_ElementMaxXRatio, m_TypedPowerData.m_ElementYRatio));
		// Lifts the element above the ground point the camera ratio gives.
		pos.y += Y_OFFSET;

		//Set life time
		float lifeTime = m_TypedPowerData.m_ElementImpactCooldown + m_TypedPowerData.m_ElementImpactCooldown * m_TypedPowerData.m_ElementImpactCount;

		// The lifetime covers one initial cooldown plus one per impact, since Cooldown waits a
		// full cooldown before every jump. For example, a cooldown of 1.5 s and 4 impacts give 1.5
		// + 1.5 * 4 = 7.5 s, and the particle fade time is added on top.
		PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_ElementFx, pos, Vector3.zero, lifeTime + m_TypedPowerData.m_WaitingTimeFadeParticules, lifeTime, false);

		//Setup
		m_Element = fx.gameObject.GetComponent<PowerOfSquirrelElement>();
		// Subscribed before Init so that no impact raised during setup is lost; Cooldown and
		// ManagePowerDone both unsubscribe it.
		m_Element.OnImpact += OnImpact;
		m_Element.Init();

		//Start the loop
		StopCoroutine("Cooldown");
		// Stopping first keeps a single impact loop running if an element is created again.
		StartCoroutine("Cooldown");
	}

	/// <summary>
	/// Compute impact cooldown for the squirrel
	/// </summary>
	private IEnumerator Cooldown()
	{
		// One cached yield instruction is reused for every frame, which avoids allocating a new
		// one each time.
		WaitForEndOfFrame fps = new WaitForEndOfFrame();
		float cooldown = m_TypedPowerData.m_ElementImpactCooldown;
		int impactCount = m_TypedPowerData.m_ElementImpactCount;
		// With an impact count of zero or less the element never jumps, and the handler is removed
		// at once.
		while(impactCount > 0)
		{
			cooldown -= Time.deltaTime;
			if(cooldown <= 0)
			{
				//restart cooldown and try to spin to find a new element
				cooldown = m_TypedPowerData.m_ElementImpactCooldown;
				//If the element hasn't left,  find new enemy to focus
				InitElementAttack();
				--impactCount;
			}

			yield return fps;
		}

		// Taken off only after the final jump has landed: the element moves for the attack
		// duration, timed as it times it, and reports its landing at the end of that frame.
		if(m_TypedPowerData.m_ElementImpactCount > 0)
		{
			float attackTime = 0f;
			while(attackTime < m_TypedPowerData.m_ElementAttackDuration)
			{
				attackTime += Time.deltaTime;
				yield return fps;
			}
			yield return fps;
		}
		m_Element.OnImpact -= OnImpact;
	}
	
	/// <summary>
	/// Spin to find enemy to target
	/// </summary>
	private void InitElementAttack()
	{
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_JumpSfx); 
		// Enemies already in m_ElementEnemyList are passed in, so the element favours untouched
		// enemies over transformed ones.
		CharacterController target = CombatEnemyUtil.GetClosestEnemy(mCaster.Position, m_ElementEnemyList, true);
		if(target != null)
		{
			//Found a new enemy inside knight range
			m_Element.Attack(target.Position, target.transform, m_TypedPowerData.m_ElementAttackDuration);
			return;
		}

		//No new enemy found, just jump in a random spot where no other elements are
		float angle = Mathf.Round(UnityEngine.Random.value * COMPLETE_REVOLUTION);
		Vector3 position = Vector3.zero;
		// Walks the circle around the caster in 10° steps from a random start until a point lies
		// inside the arena. If no point on the circle is ever inside, this loop does not end.
		do
		{
			position = mCaster.Position;
			position.x += Mathf.Cos(Mathf.Round(angle) * Mathf.Deg2Rad) * m_TypedPowerData.m_ElementImpactRadius;
			position.z += Mathf.Sin(Mathf.Round(angle) * Mathf.Deg2Rad) * m_TypedPowerData.m_ElementImpactRadius;

			angle += ANGLE_INCREMENTATION;
		}while(!BelmeZa.MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(position));

		m_Element.Attack(position, m_TypedPowerData.m_ElementAttackDuration);
	}

	/// <summary>
	/// Called when the element reach the location of an  enemy
	/// </summary>
	/// <param name="a_Pos">The position to impact, also match the enemy's position</param>
	private void OnImpact(Vector3 a_Pos)
	{
		//Play random ventiller combo fx 
		PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_ComboImpactFx, a_Pos, Vector3.zero, m_TypedPowerData.m_ComboImpactFxDuration, -1, false);
		fx.SetFxColor(m_TypedPowerData.m_ComboImpactFxColorArray);

		//Get all enemies in element range
		CharacterController[] aroundEnemies = CombatEnemyUtil.GetEnemiesInRangeExcept(a_Pos, m_TypedPowerData.m_ElementImpactRadius, m_ElementEnemyList).ToArray();
		
		// The sound is picked before the early return, so an empty landing still plays the land
		// sound.
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(aroundEnemies.Length > 0 ? m_TypedPowerData.m_TransformSfx :  m_TypedPowerData.m_LandSfx); 

		if(aroundEnemies.Length <= 0)
		{
			return;
		}
		
		// Only enemies not yet affected are returned, so no enemy is transformed or subscribed
		// twice.
		for (int i = 0; i < aroundEnemies.Length; ++i)
		{
			//Cast to a basic enemy, most of spell affect them (not squirrel or stump, etc)
			EnemyController lEnemy = aroundEnemies[i] as EnemyController;
			
			//if enemy is an elite or boss, there is an immunity,  they can't be transformed!
			if(!IsEliteOrBossEnemy(lEnemy))
			{
				// Only enemies immune to both crowd control and status effects are skipped;
				// immunity to just one still lets them be transformed.
				if(!lEnemy.IsImmuneToCrowdControl || !lEnemy.IsImmuneToStatusEffect)
				{
					// Death and hit handlers are hooked before the hit below, so a kill by this
					// impact still drops a collectable.
					lEnemy.DeathReached += EnemyDeathReached;
					lEnemy.HitReceived += EnemyHitReceived;
					m_ElementEnemyList.Add(lEnemy);
					//Transform them
					AddTransformEffect(lEnemy);
					AddParazyleEffect(lEnemy);
				}
			}
			
			
			// Every enemy in range takes damage, elites and bosses included, even though only
			// non-elite enemies are transformed.
			lEnemy.ReceiveHit(m_HitData);
			
			//Only apply knockback, if the enemy is still alive
			if(lEnemy.HP > 0)
			{
				lEnemy.KnockBack(m_TypedPowerData.m_KnockBackForce, a_Pos, m_TypedPowerData.m_ElementImpactRadius);
			}
		}
	}

	/// <summary>
	/// Elites and bosses can't be transformed. The cast on the calling line assumes each enemy is
	/// an EnemyController.
	/// </summary>
	private bool IsEliteOrBossEnemy(EnemyController aEnemy)
	{
		bool lIsThereAnImmunity = false;
		
		if(aEnemy.IsElite)
		{
			lIsThereAnImmunity = true;
		}
		
		if(aEnemy.IsBoss)
		{
			lIsThereAnImmunity = true;
		}
		
		return lIsThereAnImmunity;
	}

	/// <summary>
	/// Called when an enemy is hit
	/// </summary>
	private void EnemyHitReceived(CharacterController a_Enemy, float a_Damage)
	{
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_TransformHittedSfx); 
	}

	/// <summary>
	/// Called when an enemy affected by the power die
	/// </summary>
	private void EnemyDeathReached(CharacterController a_Enemy)
	{
		// Unhooked first, so a second death event can't spawn a second collectable or explosion.
		a_Enemy.DeathReached -= EnemyDeathReached;
		a_Enemy.HitReceived -= EnemyHitReceived;
		AddExplosionFx(a_Enemy.Position);
		AddCollectable(a_Enemy.Position);
		m_ElementEnemyList.Remove(a_Enemy);
	}

	/// <summary>
	/// Add explosion fx on dead enemy
	/// </summary>
	/// <param name="a_Pos">The position to adopt</param>
	private void AddExplosionFx(Vector3 a_Pos)
	{
		//Eplode the squirrel and show the item underneat
		PlayPowerFX(m_TypedPowerData.m_ExplosionFx, a_Pos, Vector3.zero, m_TypedPowerData.m_ExplosionFxDuration, -1, false);
	}

	/// <summary>
	/// Create the idle fx and setup the collectable
	/// </summary>
	/// <param name="a_Pos">The position to adopt</param>
	private void AddCollectable(Vector3 a_Pos)
	{
		//show the item underneath the enemies
		PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_CollectableFx, a_Pos, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime, false);

		// The pickup lasts only as long as the power has left, so it disappears together with the
		// power.
		PowerOfSquirrelCollectable collectable = fx.gameObject.GetComponent<PowerOfSquirrelCollectable>();
		collectable.m_LootDistance = m_TypedPowerData.m_CollectableDistance;
		collectable.m_LifeTime = RemainingTime;
		collectable.OnMagnetStarted += OnMagnetStarted;
		collectable.OnObjectGrounded += OnObjectGrounded;
		collectable.OnObjectLooted += OnObjectLooted;
		collectable.SpawnAt(a_Pos, true, m_TypedPowerData.m_CollectableExplosionForce);
		
		m_CollectableList.Add(collectable);
	}

	/// <summary>
	/// Called when the collectable get magnetized
	/// </summary>
	private void OnMagnetStarted(PowerOfSquirrelCollectable a_Collectable)
	{
		// Once magnetized, a late grounded event must not start an idle fx, and any idle fx
		// already running fades out.
		a_Collectable.OnMagnetStarted -= OnMagnetStarted;
		a_Collectable.OnObjectGrounded -= OnObjectGrounded;
		if(a_Collectable.m_IdleFx != null)
		{
			a_Collectable.m_IdleFx.FadeAndAddToPool(m_TypedPowerData.m_CollectableIdleFxFadeOut);
		}
	}

	/// <summary>
	/// Called when the collectable touch the ground after the explosion
	/// </summary>
	private void OnObjectGrounded(PowerOfSquirrelCollectable a_Collectable)
	{
		// One-shot handler: only the first landing after the scatter starts the idle fx.
		a_Collectable.OnObjectGrounded -= OnObjectGrounded;
		//Start waiting fx of the collectable after touch the ground
		a_Collectable.m_IdleFx = PlayPowerFX(m_TypedPowerData.m_CollectableIdleFx, a_Collectable.transform.position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime, false);
	
	}

	/// <summary>
	/// Called when the collectable is looted by the player
	/// </summary>
	private void OnObjectLooted(PowerOfSquirrelCollectable a_Collectable)
	{
		a_Collectable.OnMagnetStarted -= OnMagnetStarted;
		a_Collectable.OnObjectGrounded -= OnObjectGrounded;
		a_Collectable.OnObjectLooted -= OnObjectLooted;
		// Taken out of the list so ManagePowerDone won't touch a pickup that has already been
		// looted.
		m_CollectableList.Remove(a_Collectable);
		
		//Heal character with each collectable touch
		if(m_HealEffectData == null)
		{
			CreateHealData();
		}
		
		mCaster.Heal(m_HealEffectData);
	}

	/// <summary>
	/// Build heal effect information.
	/// </summary>
	private void CreateHealData()
	{
		m_HealEffectData = new HealEffectData(PowerUtil.GetEffect(m_TypedPowerData.m_CollectableHealPercent, mPowerData.PowerColor))
		{
			m_PowerElement = mPowerData.m_PowerElement,
			m_PowerColor = mPowerData.PowerColor,
			m_WantSFX = true,
			m_SFX = m_TypedPowerData.m_HealSfx
		};
	}
	
	/// <summary>
	/// Add Transformation status effect to the enemy base on parameters inside m_TransformationEffectData.m_StatusClass
	/// </summary>
	/// <param name="a_Enemy">The Enemy affected</param>
	private void AddTransformEffect(CharacterController a_Enemy)
	{
		TransformationEffect transformerEffect = a_Enemy.GetComponent<TransformationEffect>();
		// An effect from this same caster is left alone, so repeated impacts don't stack or
		// restart it.
		if(transformerEffect != null && transformerEffect.Caster == mCaster)
		{
			
			return;
		}
		
		transformerEffect = a_Enemy.AddStatusEffect<TransformationEffect>(mPowerData.PowerColor);
		
		if (transformerEffect != null)
		{
			if(m_TransformationEffectData == null)
			{
				CreateTransformEnemy();
			}
			// The shared data is updated on every call, so each new transform ends together with
			// the power.
			m_TransformationEffectData.m_Duration = RemainingTime;
			transformerEffect.Init(m_TransformationEffectData);
		}
	}

	/// <summary>
	/// Add Paralyze status effect on the enemy. 
	/// </summary>
	/// <param name="a_Enemy">The Enemy affected</param>
	private void AddParazyleEffect(CharacterController a_Enemy)
	{
		ParalyzedEffect paralyzeEffect = a_Enemy.GetComponent<ParalyzedEffect>();
		// Same rule as the transform: a paralysis already applied by this caster is not added
		// again.
		if(paralyzeEffect != null && paralyzeEffect.Caster == mCaster)
		{
			
			return;
		}
		
		paralyzeEffect = a_Enemy.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor);
		
		if (paralyzeEffect != null)
		{
			if(m_ParalyzedEffectData == null)
			{
				CreateParalyzedEffectData();
			}
			// The shared data's duration is set to the time left before each Init.
			m_ParalyzedEffectData.m_Duration = RemainingTime;
			paralyzeEffect.Init(m_ParalyzedEffectData);
		}
	}

	/// <summary>
	/// Build the transform effect of 'm_TransformationEffectData.m_StatusClass'
	/// </summary>
	private void CreateTransformEnemy()
	{
		m_TransformationEffectData = new TransformationEffectData
		{
			m_Caster = mCaster,
			m_StatusEffectFX = m_TypedPowerData.m_TransformationFx,
			m_PoolName = "Power",
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement,
			m_StatusClass = typeof(TransformationEffect),
		};
	}

	/// <summary>
	/// Build the paralyze effect of 'm_ParalyzedEffectData.m_StatusClass'
	/// </summary>
	private void CreateParalyzedEffectData()
	{
		m_ParalyzedEffectData = new ParalyzedEffectData()
		{
			m_Caster = mCaster,
			m_PowerColor = mPowerData.PowerColor,
			m_StatusClass = typeof(ParalyzedEffect),
			m_PowerElement = mPowerData.m_PowerElement
		};
	}

	/// <summary>
	/// Called when the effect is done. Clean all and reset memebers.
	/// </summary>
	/// <param name="a_IsPowerCanceled">True if the power has been canceled. False otherwise.</param>
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stops Cooldown first, so no jump or impact can fire after cleanup begins.
		StopAllCoroutines();
		//Unspawn the squirrel
		if (m_Element != null)
		{
			m_Element.OnImpact -= OnImpact;
			m_Element = null;
		}
		//Stop loop sound of the squirrel
		if (m_LoopSfx != null)
		{
			// A canceled power cuts the loop sound at once; a normal end fades it out.
			m_LoopSfx.Stop(a_IsPowerCanceled ? 0 : m_TypedPowerData.m_LoopSfxFadeOut);
		}
		//Cancel remaining allied enemies
		if( m_ElementEnemyList != null)
		{
			ResetElementEnemyList();
		}
		
		//Cancel remaining collectable that has not been magnetized
		if(m_CollectableList != null)
		{
			ResetCollectableList();
		}
	}

	/// <summary>
	/// Clean the enemies affected by the power
	/// </summary>
	private void ResetElementEnemyList()
	{
		//Make our allied enemy attack each other
		while (m_ElementEnemyList.Count > 0)
		{
			// The list is emptied from the front, and a destroyed enemy is removed without being
			// touched.
			CharacterController target = m_ElementEnemyList[0];
			if (target != null)
			{
				target.DeathReached -= EnemyDeathReached;
				target.HitReceived -= EnemyHitReceived;
				AddExplosionFx(target.Position);
				// Only effects this caster applied are ended, which leaves effects from other
				// casters in place.
				StatusEffect effect = target.GetComponent<TransformationEffect>();
				if (effect != null && effect.Caster == mCaster)
				{
					effect.EndEffect();
				}
				effect = target.GetComponent<ParalyzedEffect>();
				if (effect != null && effect.Caster == mCaster)
				{
					effect.EndEffect();
				}
			}
			m_ElementEnemyList.RemoveAt(0);
		}
		// Nulled so a second ManagePowerDone call skips this cleanup.
		m_ElementEnemyList = null;
	}

	/// <summary>
	/// Clean the collectable fx
	/// </summary>
	private void ResetCollectableList()
	{
		// Pickups still in play are only unsubscribed here; their fx end with their own lifetimes.
		while (m_CollectableList.Count > 0)
		{
			PowerOfSquirrelCollectable collectable = m_CollectableList[0];
			if (collectable != null)
			{
				collectable.OnMagnetStarted -= OnMagnetStarted;
				collectable.OnObjectGrounded -= OnObjectGrounded;
				collectable.OnObjectLooted -= OnObjectLooted;
			}
			m_CollectableList.RemoveAt(0);
		}
		m_CollectableList = null;
	}
	
}
