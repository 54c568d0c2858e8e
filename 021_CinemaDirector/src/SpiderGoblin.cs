/// <summary>
/// Spider goblin built on the acid spider goblin. Setup copies hit resistance, attack cooldown
/// bounds and the mouth transform from its own data and visuals, and idle switches to acid spitting
/// once the attack countdown runs down.
/// </summary>
public class SpiderGoblin : AcidSpiderGoblin
{
    private SpiderGoblinData mData;
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        mData = GetData() as SpiderGoblinData;
        mInitialHitResistance = mData.HitStrengthResistance;
        m_MinAttackCooldown = mData.MinAttackCooldown;
        m_MaxAttackCooldown = mData.MaxAttackCooldown;
        m_Mouth = (VisualReference as SpiderGoblinVisualReference).Mouth;
    }
    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        mPoolDamage = GetEnemyStat("Damage_Pool");
    }
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
        {
            // Rerolled before leaving idle, so returning to idle does not fire another spit at
            // once.
            RandomizeAttackCountDown();
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID);
        }
    }
    public override void StartCombat()
    {
        RandomizeAttackCountDown();
        base.StartCombat();
    }
}
