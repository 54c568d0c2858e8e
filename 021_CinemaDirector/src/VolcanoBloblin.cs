/*
 * A FirestarterBloblin variant that spawns no other enemies and gains a fire-breath attack state.
 * SetupEnemy sets the base spawn count to zero and the spawn type to NONE, registers the breath as
 * an attack with cooldown and range from data, and wires the mouth's FireBreathAttack with a hit
 * callback and thrower. Entering the state triggers the animation, sound and glow; while it lasts
 * the visual turns toward the target at a capped rate. OnDragonBreathAnticipation and
 * OnDragonBreathStart start charging and firing, and exit, cutscene cancel and death each stop the
 * attack.
 */
using UnityEngine;
using BelmeZa;

public class VolcanoBloblin : FirestarterBloblin
{
    public enum VOLCANO_BLOBLIN_STATE
    {
        DRAGON_BREATH = 11,
    }

    private VolcanoBloblinData m_VolcanoBloblinData;
    private VolcanoBloblinVisualReference m_VisualData;
    private FireBreathAttack m_DragonBreathObj;
    private int m_DragonBreathDamage;
    private AudioObject m_DragonBreathSFX;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(VOLCANO_BLOBLIN_STATE.DRAGON_BREATH, StateMachineGame.TypeActionState.OnEnter, EnterDragonBreath);
        mStateMachine.AddState(VOLCANO_BLOBLIN_STATE.DRAGON_BREATH, StateMachineGame.TypeActionState.Update, UpdateDragonBreath);
        mStateMachine.AddState(VOLCANO_BLOBLIN_STATE.DRAGON_BREATH, StateMachineGame.TypeActionState.OnExit, ExitDragonBreath);

        base.InitStateMachine();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        // The damage is read once by stat name and reused for every breath hit.
        m_DragonBreathDamage = GetEnemyStat("Dragon_Breath");
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_NbGloblinToSpawn = 0;
        m_EnemyToSpawn = EEnemy.NONE;

        m_VolcanoBloblinData = (VolcanoBloblinData)GetEnemyData();
        m_VisualData = (VolcanoBloblinVisualReference)VisualReference;

        // The list is on the data object every instance and pooled reuse shares, so the breath entry
        // is added only when it is not there yet.
        if (!m_VolcanoBloblinData.m_Attack.Exists(aAttack => aAttack.m_AttackState == (int)VOLCANO_BLOBLIN_STATE.DRAGON_BREATH))
        {
            // The attack entry links this state to the cooldown and range from data.
            m_VolcanoBloblinData.m_Attack.Add(new EnemyAttack(m_VolcanoBloblinData.m_FireBreathCooldown, m_VolcanoBloblinData.m_FireBreathRange, false, (int)VOLCANO_BLOBLIN_STATE.DRAGON_BREATH));
        }

        m_DragonBreathObj = m_VisualData.m_FireBreathMouth.GetComponent<FireBreathAttack>();
        // Each hit reported by FireBreathAttack is routed to OnDragonBreathHit.
        m_DragonBreathObj.SetHitCallback(OnDragonBreathHit);
        m_DragonBreathObj.SetThrower(this);
    }

    protected void EnterDragonBreath()
    {
        LookAtTarget();

        mAnimator.SetTrigger("StartDragonBreath");
        // The sound name is built from the enemy's data name plus a fixed suffix; the handle is
        // kept so ExitDragonBreath can stop it.
        m_DragonBreathSFX = GameAudioManager.Instance.Play2DSound(GetEnemyData().Name + "_FireBreath_SFX");

        // The glow lasts 2 seconds and is parented to the glow anchor so it follows the mouth.
        GameObject lGlow = MonoSingleton<FXManager>.Instance.PlayFX(m_VolcanoBloblinData.m_DragonBreathGlow, m_VisualData.m_GlowPos.position, Vector3.zero, 2f, "CombatSpecific").gameObject;
        lGlow.transform.parent = m_VisualData.m_GlowPos;
    }

    protected void UpdateDragonBreath()
    {
        // RotateTowards caps the turn per frame: at 10 degrees per second and a 0.02-second frame,
        // the visual turns at most 0.2 degrees.
        m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards
            (m_VisualData.m_VisualParent.rotation, Quaternion.LookRotation((m_Target.transform.position - transform.position))
            , m_VolcanoBloblinData.m_FireBreathRotSpeed * Time.deltaTime);
    }

    protected void OnDragonBreathAnticipation()
    {
        m_DragonBreathObj.StartCharge(m_VolcanoBloblinData.m_DragonBreathMouthLight, m_VisualData.m_FireBreathMouth.transform);
    }

    protected void OnDragonBreathStart()
    {
        m_DragonBreathObj.StartAttack(m_VolcanoBloblinData.m_DragonBreathFire, m_VolcanoBloblinData.m_DragonBreathHitFrequency, m_VisualData.m_FireBreathFireBone);
    }

    public void OnDragonBreathHit(CharacterController aCharacController)
    {
        // A new HitData is built for each hit from the stat read in InitEnemyStats.
        HitData lHitData = new HitData(m_DragonBreathDamage, this, null);
        aCharacController.ReceiveHit(lHitData);
    }

    protected void ExitDragonBreath()
    {
        if(m_DragonBreathSFX != null)
        {
            // Clearing the handle after stopping keeps a second exit from stopping it again.
            m_DragonBreathSFX.Stop();
            m_DragonBreathSFX = null;
        }
        m_DragonBreathObj.StopAttack();
    }

    protected override void CancelAttackForCutscene()
    {
        base.CancelAttackForCutscene();
        // Stopping here keeps the breath from running on through a cutscene; OnEnemyDeath does the
        // same on death.
        m_DragonBreathObj.StopAttack();
    }

    protected override void OnEnemyDeath()
    {
        base.OnEnemyDeath();
        m_DragonBreathObj.StopAttack();
    }
}
