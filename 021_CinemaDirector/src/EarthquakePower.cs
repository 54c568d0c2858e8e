/*
 * Opens a crack in the middle of the combat zone. Qualifying enemies that touch it while it is
 * open are stunned, lose physics and are collected into a list. Once m_CrackOpenTime has run down,
 * the crack stops accepting enemies and turns solid. Half a second later every collected enemy is
 * knocked out, and after m_CrackClosedTime the closing sound plays. UnleashPower must run before
 * OpenCrack because it builds the list and stun data the coroutine uses. Enemies returned to the
 * pool get their physics, visuals and stun restored through ResetEnemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class EarthquakePower : Power
{
    /// <summary>
    /// An enemy more than this far below the player spawn height counts as having fallen through
    /// and is frozen.
    /// </summary>
    private const float MAX_Y_THRESHOLD = 4.0f;
    private const float Y_OFFSET = 2.0f;

    private const string CRACK_SFX = "EarthquakeAppear_SFX";
    private const string FALL_SFX = "EarthquakeFall_SFX";
    private const string CLOSE_SFX = "EarthquakeClose_SFX";

	private EarthquakeData mEarthquakeData;

	private CollisionSampler mSampler;
	private BoxCollider mCollider;

	private PlayingFX mCrackFX;
	
	private List<CharacterController> mEnemiesInCrack;
	private StunnedEffectData mStunData;
	private WaitForSeconds mWaitForCloseFinish;
	
	public override void Cast()
	{
		mEarthquakeData = mPowerData.SpecificData as EarthquakeData;
		mCaster.CastPower(mEarthquakeData.GenericData.PowerID, UnleashPower);
	}

	private void AddStunnedEffect(CharacterController a_Enemy)
	{
		// An enemy that already has a stun effect is left alone, so repeated entries do not stack
		// stuns.
		StunnedEffect effect = a_Enemy.GetComponent<StunnedEffect>();
		
		if( effect != null )
		{
			return;
		}
		
		effect = a_Enemy.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);
		
		if( effect != null )
		{
			effect.Init(mStunData);
		}
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		mWaitForCloseFinish = new WaitForSeconds(mEarthquakeData.m_CrackClosedTime);
		mStunData = new StunnedEffectData()
		{
			m_Duration = GetDuration(),
			m_Icon = EFX.NONE,
			m_StatusClass = typeof(StunnedEffect),
			m_PowerColor = mPowerData.PowerColor,
			m_PowerElement = mPowerData.m_PowerElement
		};

		mEnemiesInCrack = new List<CharacterController>();

		// Started by name so that ManagePowerDone can stop it with StopCoroutine("OpenCrack").
		StartCoroutine("OpenCrack");
	}

	private IEnumerator OpenCrack()
    {
		MonoSingleton<CombatManager>.Instance.AddCameraShake(mEarthquakeData.m_CamShake);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(CRACK_SFX);

		Vector3 centerArena;
		// If the zone lookup throws for any reason, the crack falls back to the world point under
		// the centre of the first screen camera.
		try{
			centerArena = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
		}catch{
            centerArena = CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.CombatHUD.m_ScreenCameras[0],  new Vector2(0.5f, 0.5f));
		}

		mCrackFX = PlayPowerFX(mEarthquakeData.m_CrackFX, centerArena, Vector3.zero, GetDuration());
		
		// Sinks the crack effect Y_OFFSET below the point it was spawned at.
		mCrackFX.transform.position = mCrackFX.transform.position - new Vector3(0f, Y_OFFSET, 0f);

		GetFxItems(mCrackFX);

		float timeLeftToAddCollision = mEarthquakeData.m_CrackOpenTime;

		// Counts down frame by frame and keeps catching falling enemies until the open time is
		// used up.
		while (timeLeftToAddCollision > 0)
        {
			timeLeftToAddCollision-=Time.deltaTime;
			StopEnemiesBeforeKillHack();
			yield return new WaitForEndOfFrame();
		}
        
		// From here the collider is solid and new arrivals are no longer added to the list.
		SetupCollision();

		yield return new WaitForSeconds(0.5f);
		KillAllEnemiesInList();

		yield return mWaitForCloseFinish;
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(CLOSE_SFX);
    }
    
	private void KillAllEnemiesInList()
	{
		for (int i = 0; i < mEnemiesInCrack.Count; i++)
		{
			mEnemiesInCrack[i].GoKO();
		}
    }
    
    // Compensate delta time in List.
    // When target is killed into collision exit, trigger is not fired.
    private void StopEnemiesBeforeKillHack()
    {
		// With the spawn point at y 0, the limit is -4, so an enemy at y -5 is frozen, hidden and
		// moved back to y 0.
		float limitMinYPosition = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y - MAX_Y_THRESHOLD;
		for (int i = 0; i < mEnemiesInCrack.Count; i++)
		{
			CharacterController enemyController = mEnemiesInCrack[i];
			if(enemyController.Position.y < limitMinYPosition)
			{
				enemyController.DisablePhysics(true, true, true);
				MakeEnemyInvisible(enemyController, true);

				enemyController.transform.position = 
                    new Vector3
                    {
                        x = enemyController.transform.position.x,
                        y = MonoSingleton<CombatManager>.Instance.GetPlayerSpawnPoint().y,
                        z = enemyController.transform.position.z
                    };
			}
		}
	}

	private void MakeEnemyInvisible(CharacterController enemy, bool isInvisible)
	{
		Transform visualParent = enemy.GetComponent<CharacterVisualReference>().m_VisualParent;
		Transform visualChild ;

		int childCount = visualParent.childCount;
		for (int i = 0; i < childCount; i++)
		{
			visualChild = visualParent.GetChild(i);
			visualChild.gameObject.SetActive(!isInvisible);
		}
	}
    
	private void SetupCollision ()
	{
		mCollider.isTrigger = false;
        mSampler.OnCollisionStart -= OnEnterCrack;
	}

	private void GetFxItems( PlayingFX theCrackFX )
	{
		mCollider = theCrackFX.GetComponentInChildren<BoxCollider>();
		mCollider.isTrigger = true;
        mSampler = theCrackFX.GetComponentInChildren<CollisionSampler>();
        mSampler.OnCollisionStart += OnEnterCrack;
	}

	private void OnEnterCrack (GameObject anEnteringCharacter)
	{
	    // The cast gives null for characters that are not enemies, and the check below then skips
	    // them.
	    EnemyController _enemy = anEnteringCharacter.GetComponent<CharacterController>() as EnemyController;
        
		// Bosses, elites and untargetable enemies cannot fall in.
		if (_enemy && _enemy.IsTargetable() && !_enemy.IsBoss && !_enemy.IsElite)
		{
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(FALL_SFX,_enemy.Position);

			AddStunnedEffect( _enemy );
			_enemy.DisablePhysics(true, false, false);
            _enemy.GoStun(mEarthquakeData.Duration, mPowerData.PowerColor);
			mEnemiesInCrack.Add(_enemy);
			// Restores the enemy when it is pooled, because its physics and visuals were turned
			// off here.
			_enemy.OnAddedToPool += ResetEnemy;
		}
	}
    
	private void ResetEnemy (CharacterController anEliminatedEnemy)
	{
		// Unsubscribes first, so each enemy is reset only once per fall.
		anEliminatedEnemy.OnAddedToPool -= ResetEnemy;
		
		anEliminatedEnemy.EnablePhysics();
		MakeEnemyInvisible(anEliminatedEnemy, false);
        
		anEliminatedEnemy.RemoveStun();
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Enemies already in the crack keep their pool callback; the list and the crack listener are dropped.
		StopCoroutine("OpenCrack");

		if(mSampler != null)
		{
			mSampler.OnCollisionStart -= OnEnterCrack;
		}

		if(mEnemiesInCrack != null)
		{
			mEnemiesInCrack.Clear();
			mEnemiesInCrack = null;
		}
	}
}
