/// <summary>
/// A step inside a battle tutorial: the battle step begins it on its start trigger and completes
/// it on its end trigger; with no end trigger it completes once its dialog is over.
/// </summary>
public class BattleTutorialSubStep : AbstractTutorialStep
{
    public enum StartTrigger
    {
        OnknightReadyForBattle,
        EnemyWaveSpawn,
        EnemyWaveCompleted,
        ChestOpened,
        CombatWin,
        ReachNewBattleZone,
        OnFigthDoneOnTile,
        ChestSpawned
    }

    public enum EndTrigger
    {
        None,
        EnemyWaveCompleted,
        CombatWin,
        ReachNewBattleZone,
        OnBattleEventCompleted,
        ChestOpened
    }

    public StartTrigger m_StartTriggerType;
    public EndTrigger m_CompleteOnEvent;
    public int m_WaveIndex;
    public int m_BattleZoneTileIndex;
    public int m_ChestTileIndex;

    public override void Begin(bool aReset = false)
    {
        base.Begin(aReset);
        DoBegin();
    }

    protected virtual void DoBegin()
    {
        if (mDialogList != null && mDialogList.Count > 0)
        {
            ShowDialog();
        }
    }

    protected override void OnDialogCompleted()
    {
        if (m_CompleteOnEvent == EndTrigger.None)
        {
            Complete();
        }
    }
}
