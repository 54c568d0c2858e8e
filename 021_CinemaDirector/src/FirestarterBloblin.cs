/*
 * Extends the pounding enemy so that each landing raises a pillar of flame on the ground beneath
 * it. InitStateMachine adds a pound state, whose entry starts the base PoundAttack and whose exit
 * returns target effects to the pool, and then sends the enemy straight into MOVE. SetupEnemy
 * passes the pound duration and damage to InitPoundingGoblin. A large fire is attached to the
 * flame base after spawning, stopped on knockout, and pooled with the enemy. A knockout with
 * goblins still left to spawn plays sounds, starts the spawn coroutine and spawns a blueprint in
 * place of the base knockout.
 */
using UnityEngine;
using BelmeZa;
public class FirestarterBloblin : PoundingBloblin {

    public enum FIRESTARTER_BLOBLIN_STATE
    {
        POUND_ATTACK = 10,
        COUNT = 11
    }

    protected float mFirebreathCountDown;
    protected EHitStrength mInitialHitResistance;
    protected FirestarterBloblinData m_Data;
    protected int m_PillarOfFlameDamage;
	protected FirestarterBloblinVisualReference m_Visual;
    protected PlayingFX m_Fire;

    protected EEnemy m_EnemyToSpawn;

	protected override void InitStateMachine()
    {
        mStateMachine.AddState(FIRESTARTER_BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterPoundAttack);
        mStateMachine.AddState(FIRESTARTER_BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitPoundAttack);

	    base.InitStateMachine();

        // The enemy starts moving as soon as its states are registered.
        ChangeState(CHARACTER_STATE.MOVE);
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        // Pillar damage comes from the "DoT" stat.
        m_PillarOfFlameDamage = GetEnemyStat("DoT");
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = GetEnemyData() as FirestarterBloblinData;
		m_Visual = VisualReference as FirestarterBloblinVisualReference;
        
		// The pound duration comes from the data and the damage from the base Damage.
		InitPoundingGoblin(m_Data.m_PoundDuration, Damage, 5, m_EnemyToSpawn);
    }

    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();

        m_Fire = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_BLOBLIN_FIRE_LARGE, transform.position, Vector3.zero, 0f);
        // If no effect is returned, the enemy carries on without the body fire.
        if(m_Fire)
        {
            m_Fire.transform.parent = m_Visual.m_FlameBase;
            m_Fire.transform.localPosition = Vector3.zero;
        }
    }

    protected override void OnEnterIdle()
    {
        base.OnEnterIdle();
    }

    /// <summary>
    /// The enemy turns toward its target every frame before the base idle logic runs.
    /// </summary>
    protected override void OnUpdateIdle()
    {
        LookAtTarget();

        base.OnUpdateIdle();
    }

    private void OnEnterPoundAttack()
    {
        PoundAttack();
    }

    protected override void OnLand()
    {
        base.OnLand();

        // The ray starts one unit above the enemy and points down, so ground slightly above its
        // feet is still found.
        Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);
        RaycastHit hit = new RaycastHit();
        // Without a hit on the terrain, no pillar and no sound are produced.
        if(Physics.Raycast(ray, out hit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
        {
            Vector3 pos = hit.point;
           
            PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PillarOfFlame, pos, Vector3.forward, 3);
            if(!RData.IsNullOrEmpty(m_Data.m_PillarOfFlameBurst))
            {
                MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PillarOfFlameBurst, pos, Vector3.forward, 3);
            }

			// The pillar hits with m_PillarOfFlameDamage once per hit-frequency interval, with
			// this enemy as the hitter. The burst effect only plays when the data sets one.
			PillarOfFlame aPillar = fx.GetComponent<PillarOfFlame>();
			aPillar.Init(this, m_Data.m_PillarOfFlameHitFrequency, m_PillarOfFlameDamage, "CombatSpecific");

            MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform);
        }
    }

    private void OnExitPoundAttack()
    {
        ReturnTargetFXToPool();
    }

    /// <summary>
    /// The emitters are only stopped here. The effect itself is pooled in OnEnterPool.
    /// </summary>
    protected override void OnEnterKO() {
        if (m_Fire) {
            MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Fire.gameObject);
        }

        // With no goblins left to spawn, the base knockout runs instead.
        if (m_NbGloblinToSpawn <= 0) {
            base.OnEnterKO();
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Death_SFX", transform);

        StartCoroutine(DestroyAndSpawnGoblin());
        MonoSingleton<AudioManager>.Instance.PlaySound("Bloblin_Explode_SFX", transform);
        SpawnBlueprint();
    }

    public override void OnEnterPool()
    {
        if (m_Fire)
        {
            m_Fire.AddToPool();
        }
        base.OnEnterPool();
    }

}
