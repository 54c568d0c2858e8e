/*
 * Drives one sword of the tornado. Init sets the start angle and starts Appear and SpinGlobal.
 * Once Appear has faded the sword in, it starts SpinLocal and ManageCollisions. SpinGlobal orbits
 * the sword around the caster. ManageCollisions hits enemies touching the CollisionSampler once
 * per HitRate interval, and mInvincibleEnemies gives each enemy a short cooldown after a hit.
 * ManageDone stops all of these coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class SwordTornadoSword : MonoBehaviour
{
	public GameObject m_ToDissolve;
	public CollisionSampler m_CollisionSampler;

	private float mGlobalRotationSpeed;
	private float mLocalRotationSpeed;
	private KnightController mCaster;
	private SwordTornadoData mPowerData;
	private float mAngle;
	private float mHitTimer;
	/// <summary>
	/// Maps each recently hit enemy to its remaining cooldown in seconds. An entry is removed once
	/// its cooldown reaches zero.
	/// </summary>
	private Dictionary<GameObject, float> mInvincibleEnemies = new Dictionary<GameObject, float>();

	public void Init(KnightController aCaster, SwordTornadoData aPowerData, float aStartAngle)
	{
		mAngle = aStartAngle;
		transform.rotation = Quaternion.Euler(new Vector3(-90, 0, 0));
		mPowerData = aPowerData;
		mCaster = aCaster;
		mGlobalRotationSpeed = 0;
		mLocalRotationSpeed = 0;
		// Starting the timer at HitRate makes the first collision pass deal damage right away.
		mHitTimer = mPowerData.HitRate;
		StartCoroutine("Appear");
		StartCoroutine("SpinGlobal");
	}

	public void ManageDone(bool aIsCanceled)
	{
		StopAllCoroutines();
	}

	private IEnumerator ManageCollisions()
	{
		while (true)
		{
			mHitTimer += Time.deltaTime;
			
			List<GameObject> invincibleEnemiesToRemove = new List<GameObject>();
			// The keys are copied to a list first so the loop can change values. Removals wait for
			// the second loop.
			List<GameObject> enemies = new List<GameObject>(mInvincibleEnemies.Keys);
			for (int i = 0; i < enemies.Count; ++i)
			{
				GameObject enemy = enemies[i];
				mInvincibleEnemies[enemy] -= Time.deltaTime;
				if (mInvincibleEnemies[enemy] <= 0)
				{
					invincibleEnemiesToRemove.Add(enemy);
				}
			}

			for (int i = invincibleEnemiesToRemove.Count - 1; i >= 0; --i)
			{
				mInvincibleEnemies.Remove(invincibleEnemiesToRemove[i]);
			}

			// Contacts are sampled every frame but used only on frames when the hit timer has
			// reached HitRate.
			List<GameObject> collisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);
			// With HitRate 0.5 at 60 frames per second, damage lands about every 30 frames on
			// whatever touches the sword.
			if (mHitTimer >= mPowerData.HitRate)
			{
				mHitTimer = 0;
				HitData hit = new HitData(mPowerData.m_FlatBaseDamage, mCaster, mPowerData.GenericData.m_PowerElement) {
					AttackPowerPercent = mPowerData.AttackPowerPercent,
					PowerColor = mPowerData.GenericData.PowerColor,
					HitStrength = EHitStrength.MEDIUM
				};
				for (int i = collisionList.Count - 1; i >= 0; --i)
				{
					if (mInvincibleEnemies.ContainsKey(collisionList[i]))
					{
						continue;
					}

					EnemyController enemy = collisionList[i].GetComponent<EnemyController>();
					if (enemy != null)
					{
						// The knockback points from the caster through the sword, flattened onto
						// the ground plane, so enemies are pushed outward from the orbit.
						Vector3 direction = transform.position - mCaster.transform.position;
						direction.y = 0;
						direction.Normalize();
						
						enemy.KnockBack(direction, mPowerData.KnockbackForce);
						enemy.ReceiveHit(hit);
						MonoSingleton<FXManager>.Instance.PlayFX(mPowerData.ImpactFX, enemy.transform.position, transform.forward, 0.75f, "Power");
						// This 0.3 s cooldown matters only when HitRate is below 0.3. With the
						// default 0.5, it has expired before the next hit tick.
						mInvincibleEnemies[enemy.gameObject] = 0.3f;
					}
				}
			}

			yield return null;
		}
	}
	
	private IEnumerator Appear()
	{
		float dissolve = 0;
		
		while (dissolve < 1)
		{
			dissolve += Time.deltaTime;
			// Dissolve rises by one unit per second, so the sword fades in over about one second
			// before it starts spinning and dealing damage.
			m_ToDissolve.GetComponent<Renderer>().material.SetFloat("_Dissolve", dissolve);
			yield return null;
		}
		OnAppearDone();
	}

	private void OnAppearDone()
	{
		StartCoroutine("SpinLocal");
		StartCoroutine("ManageCollisions");
	}
	
	private IEnumerator SpinGlobal()
	{
		while (true)
		{
			Vector3 pos = Vector3.zero;
			// Sine feeds x and cosine feeds z, so angle 0 puts the sword 2.5 units toward +z from
			// the caster and pi puts it at -z. The height is fixed at world y 1.
			pos.x = mCaster.transform.position.x + Mathf.Sin(mAngle) * 2.5f;
			pos.y = 1;
			pos.z = mCaster.transform.position.z + Mathf.Cos(mAngle) * 2.5f;
			transform.position = pos;
			
			// Converts degrees per second to radians: 420 degrees per second times 0.01745 gives
			// about 7.33 radians per second.
			mAngle += mPowerData.MaxRotationAroundPlayerSpeed * 0.01745329252f * Time.deltaTime;
				
			yield return null;
		}
	}
	
	private IEnumerator SpinLocal()
	{
		while (true)
		{
			mGlobalRotationSpeed = Mathf.Min(mPowerData.MaxRotationAroundPlayerSpeed, mGlobalRotationSpeed + mPowerData.RotationsAcceleration * Time.deltaTime);
			mLocalRotationSpeed = Mathf.Min(mPowerData.MaxRotationAroundSelfSpeed, mLocalRotationSpeed + mPowerData.RotationsAcceleration * Time.deltaTime);
			// Spins the visual child about its local y axis at the full self-rotation speed from
			// the first frame of this coroutine.
			m_ToDissolve.transform.Rotate(0, -mPowerData.MaxRotationAroundSelfSpeed * Time.deltaTime, 0);
			yield return null;
		}
	}
}
