/*
 * Spawns a ring of knight clones around the caster that enemies target instead of the caster. The
 * power ends when every clone has been removed, when the fight ends, or shortly after casting if
 * no enemy is present. Cast resolves the typed CloningData and hands UnleashPower to the caster as
 * a callback; UnleashPower spawns the clones through a pooled CloneFX and subscribes to each
 * clone's removal event. A removed clone gets its collider disabled, and SetEnemiesTarget reads
 * that flag to pick the next decoy, falling back to the caster. KnightClone is the decoy itself:
 * it registers with CombatManager while enabled and loses one HP per hit.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class CloningPower : Power
{
    private const string LOOP_SFX_FADE_IN = "LoopSfxFadeIn";
    private const float WAIT_TIME = 1f; //Wait time for sfx to play

    /// <summary>
    /// Set in Cast, and read by every later method for clone count, HP, audio and timing values, so
    /// Cast has to run before UnleashPower.
    /// </summary>
    private CloningData m_TypedPowerData;

    /// <summary>
    /// The clones this power still tracks. SpawnClones fills it in reverse CloneFX order, and
    /// DeactivateActiveClone sets it to null, which SetEnemiesTarget treats as having no clones.
    /// </summary>
    private List<KnightClone> mCloneList;
    private CloneFX mCloneFX;
    private AudioObject m_MagicLoopSfx;
    private PlayingFX m_cloneGameObject;

    /// <summary>
    /// Number of clones removed so far; once it reaches m_CloneCount the power is forced done.
    /// </summary>
    private int m_CurrentCount = 0;

    public CloningPower()
			: base()
	{
	}

	public override void Cast()
	{
        // The as cast yields null when SpecificData is of another type.
        m_TypedPowerData = mPowerData.SpecificData as CloningData; 
		mCaster.CastPower(mPowerData.PowerID,UnleashPower);
	}
	
	public override void UnleashPower()
	{
        base.UnleashPower();
        // Removed again in ManagePowerDone and OnFightDone, so a fight that ends mid-power forces
        // the power to finish.
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFightDone;
        // Reset on each cast so the removals counted in OnCloneRemoved start from zero.
        m_CurrentCount = 0;
        mCloneList = new List<KnightClone>();
		SpawnClones();
        m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSfxLinkage);
        
        // When no enemy is present, NoEnemies rechecks after a delay and ends the power if the
        // arena is still empty.
        if (CombatEnemyUtil.GetEnemyCount() <= 0)
        {
            StartCoroutine(NoEnemies());
        }
	}

    private IEnumerator NoEnemies()
    {
        // With a spawn-in duration of 0.5 this waits 1.5 seconds, and enemies that spawn in that
        // window keep the power running.
        yield return new WaitForSeconds(WAIT_TIME + m_TypedPowerData.m_LoopSfxSpawnInDuration);
        if (CombatEnemyUtil.GetEnemyCount() <= 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    private void SpawnClones()
	{
		// Kept in m_cloneGameObject so that StopAll can return it to the pool.
		m_cloneGameObject = PlayPowerFX( EFX.KNIGHT_CLONE, transform.position, Vector3.forward, 0f, -1, false);
        mCloneFX = m_cloneGameObject.GetComponent<CloneFX>();

		List<KnightClone> cloneList = mCloneFX.GetCloneList();
	
		// A reused pooled CloneFX may still hold clones from a previous cast, so its list is
		// cleared before spawning.
		if(cloneList != null)
		{
			mCloneFX.ClearCloneList();
		}

		List<Vector3> spawnPositions = new List<Vector3>();

		float spawnCircleRadius = 4f;
	
		// Clones are spread evenly on a 4-unit circle. With m_CloneCount 4, deltaAngle is π/2 and
		// the (x,z) offsets are (0,4), (4,0), (0,-4) and (-4,0).
		float deltaAngle = 2*Mathf.PI / m_TypedPowerData.m_CloneCount;

		Vector3 newSpawnPoint = Vector3.zero;
		for(int i = 0 ; i < m_TypedPowerData.m_CloneCount ; ++i)
		{
			// Y stays 0; only x and z follow the caster.
			newSpawnPoint = Vector3.zero;
	
			//Calculate the position around the caster
			newSpawnPoint.x = mCaster.transform.position.x + spawnCircleRadius * Mathf.Sin(deltaAngle * i);
            newSpawnPoint.z = mCaster.transform.position.z + spawnCircleRadius * Mathf.Cos(deltaAngle * i);
			
            // Each circle point is replaced by the closest arena position for this object's
            // collider before it is used.
            spawnPositions.Add(MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(  gameObject.GetComponent<Collider>(), newSpawnPoint ));
		}
	
		mCloneFX.Spawn(mCaster.GetKnightType(),spawnPositions, m_TypedPowerData.m_CloneMaxHP);
		
		cloneList = mCloneFX.GetCloneList();

		// Walking backwards stores clones in mCloneList in reverse of CloneFX order.
		// SetEnemiesTarget picks the last enabled entry, which is the earliest-spawned clone still
		// standing.
		for(int i = cloneList.Count - 1; i >= 0 ; i--)
		{
            // An enabled collider marks a clone as live; OnCloneRemoved and DeactivateActiveClone
            // disable it.
            cloneList[i].GetComponent<Collider>().enabled = true;
			//Apply relic effect
            cloneList[i].HP = (int)GetEffect(cloneList[i].HP);
            cloneList[i].OnRemoveClone += OnCloneRemoved;
            this.mCloneList.Add(cloneList[i]);
		}
	}
	/// <summary>
	/// Invoked by KnightClone.RemoveClone. It unsubscribes first, so a second removal event from
	/// the same clone is not counted again.
	/// </summary>
	private void OnCloneRemoved(KnightClone aClone)
	{
		aClone.OnRemoveClone -= OnCloneRemoved;
		aClone.GetComponent<Collider>().enabled = false;
        m_CurrentCount++;
        // Runs after the collider is disabled, so enemies move off this clone to another live
        // clone or to the caster.
        SetEnemiesTarget();

        // Targets the CloneFX object shared by all clones, not only the removed one.
        MonoSingleton<FXManager>.Instance.StopParticleEmitters(mCloneFX.gameObject, false);
        MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitForDissolve(aClone));

        // With 3 clones, the third removal ends the power and retargets enemies once more.
        if (m_CurrentCount >= m_TypedPowerData.m_CloneCount)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
            SetEnemiesTarget();
        }
	}

    /// <summary>
    /// Every targetable enemy except bosses and enemies immune to this power's color gets the same
    /// target. That target is the last clone in mCloneList whose collider is still enabled,
    /// otherwise the caster. Nothing happens when the caster is null.
    /// </summary>
    private void SetEnemiesTarget()
    {
        if (mCaster != null)
        {
            HitableObject target = mCaster;
            if (mCloneList != null)
            {
                for (int i = 0; i < mCloneList.Count; i++)
                {
                    if(mCloneList[i].GetComponent<Collider>().enabled)
                    {
                        target = mCloneList[i];
                    }
                }
            }
            List<CharacterController> enemyList = CombatEnemyUtil.GetTargetableEnemyList();
            for (int j = 0; j < enemyList.Count; j++)
			{
                if((enemyList[j].GetEnemyController() != null &&
                    enemyList[j].GetEnemyController().IsBoss)
                    || enemyList[j].IsImmuneToColor(mPowerData.PowerColor))
                    continue;

				(enemyList[j] as EnemyController).SetTarget(target);
			}
        }
    }

    /// <summary>
    /// Lowers the material's _Dissolve value by one per second until it passes -1, then hides the
    /// clone; starting at 0 this takes about one second.
    /// </summary>
    private IEnumerator WaitForDissolve(KnightClone aClone)
    {
        float dissolve = aClone.gameObject.GetComponent<Renderer>().material.GetFloat("_Dissolve");

        while(dissolve > -1f)
        {
            dissolve -= Time.deltaTime;
            aClone.gameObject.GetComponent<Renderer>().material.SetFloat("_Dissolve", dissolve);
            yield return 0;
        }
        aClone.gameObject.SetActive(false);
    }

    /// <summary>
    /// Disables each tracked clone's collider, detaches the removal handler so no further removals
    /// are counted, and unregisters the clone as a decoy. Nulling the list makes SetEnemiesTarget
    /// fall back to the caster.
    /// </summary>
    private void DeactivateActiveClone()
    {
		if(mCloneList == null)
			return;

        int numberOfCloneActive = mCloneList.Count;

        for (int i = 0; i < numberOfCloneActive; i++)
        {
			mCloneList[i].GetComponent<Collider>().enabled = false;
            mCloneList[i].OnRemoveClone -= OnCloneRemoved;
			MonoSingleton<CombatManager>.Instance.UnregisterDecoy(mCloneList[i]);
        }
        mCloneList.Clear();
        mCloneList = null;
    }
	/// <summary>
	/// Cancellation tears down at once. A normal finish waits m_WaitingTimeFadeParticules in
	/// WaitUntilDone before StopAll.
	/// </summary>
	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
        if(m_MagicLoopSfx)
        {
            m_MagicLoopSfx.Stop(1f);
        }
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
		if(a_IsPowerCanceled)
		{
            StopAll(true);
		}
		else
		{
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitUntilDone());
		}
	}
	
    /// <summary>
    /// Counts frame time up to the fade delay; with no typed data it goes straight to StopAll.
    /// </summary>
    private IEnumerator WaitUntilDone()
	{
        if(m_TypedPowerData != null)
        {
            float time = 0f;
            while(time < m_TypedPowerData.m_WaitingTimeFadeParticules)
            {
                time += Time.deltaTime;
                yield return 0;
            }
        }
        
        StopAll();
	}

    /// <summary>
    /// The null checks, together with nulling m_cloneGameObject after pooling it, make a repeated
    /// call skip work already done.
    /// </summary>
    private void StopAll(bool aIsCanceled = false)
    {
        if (mCloneFX != null)
        {
            List<KnightClone> cloneList = mCloneFX.GetCloneList();

            if (cloneList != null)
            {
                mCloneFX.ClearCloneList();
            }
        }

        DeactivateActiveClone();
        // Runs after the list was nulled, so every eligible enemy is retargeted to the caster.
        SetEnemiesTarget();

        if (m_MagicLoopSfx != null)
        {
            // A canceled power cuts the sound at once; otherwise it fades over one second.
            m_MagicLoopSfx.Stop(aIsCanceled ? 0f : 1f);
        }

        if (m_cloneGameObject != null)
        {
            m_cloneGameObject.AddToPool();
            m_cloneGameObject = null;
        }
    }

    private void OnFightDone()
    {
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }
}

/// <summary>
/// The decoy spawned by CloneFX. It removes itself when its HP runs out or when one of the powers
/// in POWER_LIST reports its duration done.
/// </summary>
public class KnightClone : HitableObject
{
	public event Action<KnightClone> OnRemoveClone;
    /// <summary>
    /// While true, hits still raise OnReceiveHit but cost no HP, and IsDead reports false.
    /// </summary>
    public bool m_IsInvicible = false;

    public int HP
    {
        get { return mHP; }
        set { mHP = value; }
    }

    public event Action<HitData> OnReceiveHit;

    readonly List<EPower> POWER_LIST = new List<EPower>() { EPower.CLONING, EPower.EGG_OF_DOOM };
    private void OnPowerDurationDone(EPower aPower)
    {
        if (POWER_LIST.Contains(aPower))
        {
            RemoveClone();
        }
    }

    /// <summary>
    /// OnReceiveHit fires before the invincibility check, so listeners see every hit. Each hit
    /// costs exactly one HP, whatever the hit data: HP 3 survives two hits and is removed on the
    /// third.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
	{
        if (OnReceiveHit != null)
        {
            OnReceiveHit(aHitData);
        }

        if (m_IsInvicible)
        {
            return;
        }
		mHP--;
		if(mHP <= 0)
		{
			RemoveClone();
		}
	}

	public override bool IsDead()
	{
        if (m_IsInvicible)
        {
            return false;
        }
		return base.IsDead();
	}
	
	/// <summary>
	/// Raises OnRemoveClone first so CloningPower counts the removal, then stops listening for
	/// power ends and unregisters the decoy. The object stays active here; WaitForDissolve hides it
	/// later.
	/// </summary>
	public void RemoveClone()
	{
		if(OnRemoveClone != null)
			OnRemoveClone(this);

        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
        MonoSingleton<CombatManager>.Instance.UnregisterDecoy(this);
	}

    /// <summary>
    /// Paired with the unsubscribe and UnregisterDecoy in RemoveClone.
    /// </summary>
    public void OnEnable()
    {
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
        MonoSingleton<CombatManager>.Instance.RegisterDecoy(this);
    }
}
