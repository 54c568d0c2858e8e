/*
 * Spider enemy that mixes acid spits with a slower web spit. A web countdown, loaded from
 * m_WebSpidCooldown, drains each frame in which the state machine's current state is not -1. Each
 * entry into the acid-spit state checks it first, so an elapsed countdown turns that attack into a
 * web spit, a close target makes the spider flee, and otherwise the spit animation plays. The spit
 * callbacks launch projectiles from the mouth.
 */
using UnityEngine;
using BelmeZa;

public class SpiderWebcrawler : AcidSpiderGoblin
{
    public enum SPIDER_WEBCRAWLER_STATE
    {
        SPIT_WEB = 13,
    }

    private SpiderWebcrawlerData mData;

    private float m_WebSpitCountdown;
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        mData = GetData() as SpiderWebcrawlerData;
        mInitialHitResistance = mData.HitStrengthResistance;
        m_MinAttackCooldown = mData.MinAttackCooldown;
        m_MaxAttackCooldown = mData.MaxAttackCooldown;

        m_WebSpitCountdown = mData.m_WebSpidCooldown;
        RandomizeAttackCountDown();

        m_Mouth = (VisualReference as SpiderWebcrawlerVisualReference).Mouth;
    }

    protected override void Update() {
        base.Update();
        if (mStateMachine.CurrentState != -1) {
            m_WebSpitCountdown -= Time.deltaTime;
        }
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
        {
            RandomizeAttackCountDown();
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID);
        }
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
    }
    
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(SPIDER_WEBCRAWLER_STATE.SPIT_WEB, StateMachineGame.TypeActionState.OnEnter, OnEnterWebSpit);
        base.InitStateMachine();
    }

    protected override void OnSpit()
    {
        FXManager.Instance.PlayFX(EFX.ACID_SHOOT, m_Mouth.position, transform.forward, CAN_ATTACK_MIN_COUNTDOWN);
        GameObject lyingAcid = FXManager.Instance.PlayFX(EFX.ACID_BALL, m_Mouth.position, transform.forward, 0f).gameObject;
        AcidProjectile acidProjectile = lyingAcid.GetComponent<AcidProjectile>();
        acidProjectile.Init(this, mData.AcidPuddleDuration, mData.AcidPuddleHitFrequency, Damage, mPoolDamage, false);
        acidProjectile.Shoot(mShootPosition, m_Mouth.position, 2f);

        AudioManager.Instance.PlaySound("SpiderGoblin_Attack_SFX", transform);
    }

    protected override void OnEnterSpitAcid()
    {
        mHitStrenghtResistance = EHitStrength.STRONG;
        mShootPosition = m_Target.transform.position;
        // Resistance and aim point are set before this branch, so they hold even when the state
        // switches away. Web spit is checked first, so with the countdown at -0.5 even a target
        // inside MIN_SPIT_DISTANCE gets webbed.
        if (m_WebSpitCountdown <= 0f) {
            RandomizeAttackCountDown();
            ChangeState(SPIDER_WEBCRAWLER_STATE.SPIT_WEB);
        } else if (Vector3.Distance(transform.position, m_Target.transform.position) <= MIN_SPIT_DISTANCE)
        {
            RandomizeAttackCountDown();
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.FLEE);
        }
        else
        {
            LookAtTarget();
            mAnimator.SetTrigger("SpitAcid");
        }
    }

    protected void OnEnterWebSpit() {
        LookAtTarget();
        mShootPosition = m_Target.transform.position;
        // Reloaded on entry, so with the default 10 the next web spit comes at the first acid-spit
        // entry after the countdown has drained again.
        m_WebSpitCountdown = mData.m_WebSpidCooldown;
        mAnimator.SetTrigger("SpitWeb");
    }

    protected void OnWebSpit() {
        FXManager.Instance.PlayFX(mData.m_WebShoot, m_Mouth.position, transform.forward, CAN_ATTACK_MIN_COUNTDOWN);
        GameObject lyingWeb = FXManager.Instance.PlayFX(mData.m_WebBall, m_Mouth.position, transform.forward, 0f).gameObject;
        WebProjectile webProjectile = lyingWeb.GetComponent<WebProjectile>();
        webProjectile.Init(this, mData);
        // Aims at the position saved on state entry, not where the target stands at release.
        webProjectile.Shoot(mShootPosition, m_Mouth.position, 2f);

        AudioManager.Instance.PlaySound("SpiderWebcrawler_SpecialAttack_SFX", transform);
    }
}
