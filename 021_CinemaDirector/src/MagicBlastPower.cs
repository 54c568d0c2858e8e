/*
 * Marks enemies the caster hits while the power lasts, and after a delay drops a homing projectile
 * on each one. UnleashPower builds one shared HitData and subscribes OnHitEnemy to the caster.
 * Each new targetable enemy goes into m_BlastedEnemies with its aura FX and gets a SpawnProjectile
 * coroutine. That dictionary is the shared state: a projectile keeps homing while its target is a
 * key, and the key is removed either by MagicBlastProjectile on impact or by OnDeathReached.
 * ManagePowerDone stops the coroutines, returns projectiles and auras to the pool and unhooks
 * every event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;


public class MagicBlastPower : Power
{
    private const float FADE_OUT_LOOP = 2f;

    private             MagicBlastData          m_TypedPowerData;
	private PlayingFX                           m_KnightAuraFX;
	private RData                               m_CurrentWeapFX;
	private PlayingFX							m_Weapon2xFX;
	/// <summary>
	/// Keys are enemies already marked, so an enemy gets at most one projectile until it is
	/// removed; values are their aura FX.
	/// </summary>
	private Dictionary<CharacterController ,PlayingFX> m_BlastedEnemies;
	private	HitData								m_HitData;
	private	AudioObject							m_LoopSFX = null;
	private List<PlayingFX>						m_LiveProjectiles = new List<PlayingFX>();

	public override void Cast()
	{
        m_TypedPowerData = mPowerData.SpecificData as MagicBlastData;
               
        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
    }

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_BlastedEnemies = new Dictionary<CharacterController, PlayingFX>();
		// One HitData is built per unleash and passed to every projectile, so all explosions share
		// the same damage settings.
		m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage , mCaster , mPowerData.m_PowerElement);
		m_HitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
		m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;
		mCaster.OnHitEnemy += OnHitEnemy;

		//setting the aura of the knight
		m_KnightAuraFX = PlayPowerFX(m_TypedPowerData.m_AuraFX , mCaster.Position , Vector3.zero , GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules , GetDuration() , false);
		m_KnightAuraFX.transform.SetParent(mCaster.transform);

		//starting the loop SFX of the knight
        m_LoopSFX = GameAudioManager.Instance.Play3DSoundWithParent (m_TypedPowerData.m_MagicLoopSFX, mCaster.transform,1.0f,0.0f);

        if(m_LoopSFX != null)
			{
			// Clearing m_LoopSFX when the loop ends keeps ManagePowerDone from fading a sound that
			// has already finished.
			m_LoopSFX.SetPlayingCompleteCallback(
		        delegate(IAudioObject aAudioObject)
		        {
					m_LoopSFX = null;
		        }
				);
		}


        AddWeaponFX();    
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
        // Stopping coroutines first ends every SpawnProjectile loop before the dictionary it polls
        // is set to null below.
        base.StopAllCoroutines();

		foreach(PlayingFX liveProjectile in m_LiveProjectiles)
		{
			// Projectiles still in flight are pooled here, because their coroutines were stopped
			// before they could pool them.
			liveProjectile.AddToPool();
		}
		m_LiveProjectiles.Clear();

		if(mCaster != null)
		{
			mCaster.OnHitEnemy -= OnHitEnemy;
		}

		if(m_LoopSFX != null)
		{
			m_LoopSFX.FadeOut(FADE_OUT_LOOP);
			m_LoopSFX = null;
		}

		if(m_BlastedEnemies != null)
		{
			// Each marked enemy is unhooked from DeathReached, so OnDeathReached cannot later run
			// against the cleared dictionary, and its aura is pooled.
			foreach(KeyValuePair<CharacterController ,PlayingFX> dictionaryWhithoutNoe in m_BlastedEnemies)
			{
				dictionaryWhithoutNoe.Key.DeathReached -= OnDeathReached;
				dictionaryWhithoutNoe.Value.AddToPool();
			}
			m_BlastedEnemies.Clear();
			m_BlastedEnemies = null;
		}
	}

	private void OnHitEnemy(GameObject aEnemy, HitData aDamage) 
	{
		EnemyController character = aEnemy.GetComponent<EnemyController>();

		// Non-enemies, enemies already marked and untargetable ones are ignored, so repeated hits
		// on one enemy add nothing.
		if(character != null && !m_BlastedEnemies.ContainsKey(character) && character.IsTargetable())
		{
			character.DeathReached += OnDeathReached;

			//Playing the impactFX
			PlayingFX knightsImpactFX = PlayPowerFX(m_TypedPowerData.m_Generic_KnightsImpactFX , character.Position , Vector3.zero , m_TypedPowerData.m_DelayBeforeFall , -1 , false);
			knightsImpactFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_FXColors);

			PlayingFX auraFX = PlayPowerFX(m_TypedPowerData.m_EnemyAuraFX , character.Position , Vector3.zero , m_TypedPowerData.m_DelayBeforeFall , -1 , false);
			// Parented to the enemy so that the aura moves with it.
			auraFX.transform.SetParent(aEnemy.transform);
			m_BlastedEnemies.Add(character , auraFX);

            // start projectile
            StartCoroutine(SpawnProjectile(character));

            GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_EnemyTargetedSFX , aEnemy.transform.position);
		}	
	}

	/// <summary>
	/// Waits m_DelayBeforeFall, spawns the projectile m_ProjectileHeight above the enemy along its
	/// up axis, then steers it toward the enemy each frame until the enemy leaves m_BlastedEnemies.
	/// </summary>
	private IEnumerator SpawnProjectile(CharacterController aEnemy)
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeFall);

        PlayingFX projectile = PlayPowerFX(m_TypedPowerData.m_ProjectileFX , aEnemy.Position + aEnemy.transform.up*m_TypedPowerData.m_ProjectileHeight , Vector3.zero , 0 , -1 , false);
		m_LiveProjectiles.Add(projectile);

		// The projectile gets the same dictionary instance, so when it removes its target, the
		// loop below ends on the next frame.
		projectile.GetComponent<MagicBlastProjectile>().Init(m_TypedPowerData , aEnemy , m_BlastedEnemies , m_HitData);

		while (m_BlastedEnemies.ContainsKey(aEnemy))
		{
			// Each frame covers a fraction of the remaining offset: with a speed of 10 and a 0.02
			// s frame that is 20 percent of the gap, so the projectile slows as it closes in.
			projectile.transform.Translate((aEnemy.Position - projectile.transform.position) * m_TypedPowerData.m_ProjectileSpeed * Time.deltaTime);
			yield return null;
		}

		// Removing it from m_LiveProjectiles before pooling keeps ManagePowerDone from pooling it
		// a second time.
		m_LiveProjectiles.Remove(projectile);
		projectile.AddToPool();
	}

	private void OnDeathReached(CharacterController aEnemy) 
	{
		PlayingFX auraFX = null;
		// Unsubscribing first means a second DeathReached for this enemy does nothing here.
		aEnemy.DeathReached -= OnDeathReached;


            if (m_BlastedEnemies != null)
            {
                // The dictionary is null after ManagePowerDone; removing the key here also ends
                // that enemy's projectile loop.
                m_BlastedEnemies.TryGetValue(aEnemy , out auraFX);
                if (auraFX != null)
                {
					//aura display
					auraFX.AddToPool();
                    m_BlastedEnemies.Remove(aEnemy);
                }
            }
	}

	#region WEAPON_FX
	/*
	 create two weapon trail.
	*/
	private void AddWeaponFX()
	{
        SetCurrentKnightFX();


        m_Weapon2xFX = PlayPowerFX(m_CurrentWeapFX , mCaster.GetWeaponBone().position , Vector3.zero , GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules , GetDuration() , false);
		
		MeleeWeaponTrail knightWeaponTrail = m_Weapon2xFX.GetComponent<MeleeWeaponTrail>();

		// Attached to the weapon bone with zeroed local position and rotation, so the trail sits
		// on the weapon.
		m_Weapon2xFX.transform.parent = mCaster.GetWeaponBone().transform;
		m_Weapon2xFX.transform.localPosition = Vector3.zero;
		m_Weapon2xFX.transform.localEulerAngles = Vector3.zero;

        m_Weapon2xFX.SetFxColor(m_TypedPowerData.m_FXColors);

        SetWeaponFXColor();

        knightWeaponTrail.enabled = true;
    }

    private void SetCurrentKnightFX()
    {
        // Knight types without a case leave m_CurrentWeapFX as it was.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_CurrentWeapFX = m_TypedPowerData.m_ClayWeapFX;
                break;

            case EKnightType.Macy:
                m_CurrentWeapFX = m_TypedPowerData.m_MacyWeapFX;
                break;

            case EKnightType.Aaron:
                m_CurrentWeapFX = m_TypedPowerData.m_AaronWeapFX;
                break;

            case EKnightType.Lance :
                 m_CurrentWeapFX = m_TypedPowerData.m_LanceWeapFX;
            break;

            case EKnightType.Axl:
                m_CurrentWeapFX = m_TypedPowerData.m_AxelWeapFX;
                break;
        }
    }

    private void SetWeaponFXColor()
    {
        // Aaron keeps the trail's own colors; for every other knight, each trail color is replaced
        // by m_TrailColor.
        if(mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail knightWeaponTrail = m_Weapon2xFX.GetComponent<MeleeWeaponTrail>();
            Color[] colors = knightWeaponTrail._colors;
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = m_TypedPowerData.m_TrailColor;
            }
            knightWeaponTrail._colors = colors;
        }
    }
	#endregion
}
