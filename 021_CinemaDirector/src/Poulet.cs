/*
 * A lootable pickup that heals the controlled knight when collected and plays a heal FX attached
 * to whoever looted it, using a temporary FX instead when one was set. Pool entry and exit toggle
 * its idle and trail visuals and restore the physics that landing on the ground switches off.
 */
using UnityEngine;
using BelmeZa;


public class Poulet : LootableObject
{
	[SerializeField]
	RData				mHealFX;
	public float		mHealFXDuration = 2.0f;
	public GameObject	m_Trail;

	[SerializeField]
	public GameObject mIdleFX;

	bool m_UseTempHealFx = false;
	RData m_TempHealFx;

	private float		mHealValue;
	public void Init(float aHealValue, string aPowerPool = "CombatGeneric", Vector3 aPosition = new Vector3(), bool aUseSpawnAt = false, bool aExplode = false, float aLifeTime = -1f)
	{
        // Store values
        m_LifeTime = aLifeTime;
        mPoolGroupName = aPowerPool;
		mHealValue = aHealValue;
        // Only with aUseSpawnAt does it place itself through SpawnAt; otherwise it stays where it
        // is.
        if (aUseSpawnAt)
        {
        	SpawnAt(aPosition, aExplode);
        }

	}

	public override void OnEnterPool()
	{
		// Clearing the temporary FX makes the next use fall back to mHealFX unless
		// SetTemporaryHealFx is called again.
		m_UseTempHealFx = false;
		m_TempHealFx = null;
					
		if(mIdleFX != null)
		{
			mIdleFX.SetActive(false);
		}
		
		if (m_Trail != null)
			m_Trail.SetActive(false);
		
		base.OnEnterPool();
	}

	public override void OnExitPool()
	{
		// Undoes the frozen state set on landing so a reused pickup can fall again.
		GetComponent<Collider>().enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;

		m_LootDistance = 4f;

		if (m_Trail != null)
			m_Trail.SetActive(true);
		
		base.OnExitPool();
						
		if(mIdleFX != null)
			mIdleFX.SetActive(true);
	}

	protected override void OnCollisionEnter(Collision aOther)
	{
		base.OnCollisionEnter(aOther);

		// Touching the ground disables the collider and freezes the body, so the pickup stays
		// where it landed.
		if (aOther.gameObject.layer == LayerConstants.GROUND)
		{
			GetComponent<Collider>().enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;

			Vector3 pos = transform.position;
			pos.y = 0.05f;
		}
	}

	protected override void OnMagnetStart()
	{
		if(mIdleFX)
		{
			mIdleFX.SetActive(false);
			MonoSingleton<FXManager>.Instance.StopParticleEmitters(gameObject);
		}
	}
	
	protected override void OnLooted(CharacterController aLootedBy, ESFX aLootSound)
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("Eating_Chicken", transform.position, null, 1f, 0f, 0f);

		// The heal always goes to the controlled knight, while the FX below is parented to
		// aLootedBy so it follows the looter.
		CharacterController controlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		controlledKnight.Heal(mHealValue);

		if (m_UseTempHealFx)
		{
			if (!RData.IsNullOrEmpty(m_TempHealFx))
			{
				PlayingFX playingFx = MonoSingleton<FXManager>.Instance.PlayFX(m_TempHealFx, aLootedBy.Position, Vector3.zero, mHealFXDuration, mPoolGroupName);
				playingFx.transform.SetParent(aLootedBy.transform);
			}
		}
		else
		{
			if(!RData.IsNullOrEmpty(mHealFX))
			{
				PlayingFX playingFx = MonoSingleton<FXManager>.Instance.PlayFX(mHealFX, aLootedBy.Position, Vector3.zero, mHealFXDuration, mPoolGroupName);
				playingFx.transform.SetParent(aLootedBy.transform);	
			}
		}

		StopAllCoroutines();

		MonoSingleton<FXManager>.Instance.PlayFX(EFX.LOOT_COLLECT, transform.position, Vector3.one, 2f, "CombatGeneric");
		
		// The pickup returns its own PlayingFX to the pool, if it has one.
		PlayingFX fx = GetComponent<PlayingFX>();
		if(fx != null)
		{
			fx.AddToPool();
			fx = null;
		}
	}

	public void SetTemporaryHealFx(RData aFx)
	{
		m_UseTempHealFx = true;
		m_TempHealFx = aFx;
	}
}
