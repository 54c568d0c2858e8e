using System;
using System.IO;
using System.Linq;
using BelmeZa;
using UnityEngine;
using Xunit;

public class Part021Tests : IDisposable
{
    readonly string m_OldPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

    public Part021Tests()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "Part021Tests"));
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        WebRedirect.Clear();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_OldPath);
    }

    [Fact]
    public void BootReachesTheSplashScreenWithItsButtonsEnabled()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        Assert.True(ProgressionManager.IsInstantiated);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Resources/Configs/GuestData.bytes")));
    }

    // G14: the scan camera's way down from the first scan (Scanner): the clip's first event tells the scanner the camera
    // is down and stops the animator; once the impact shake is under way the scanner lets it go on to its second event.
    [Fact]
    public void ScanCameraGoesDownFromTheScanInTwoPartsAroundTheImpactShake()
    {
        GameObject lGo = new GameObject("WorldCamera");
        Animator lAnimator = lGo.AddComponent<Animator>();
        lAnimator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Scan/ShieldScanningCamera");
        ShieldScanningCamera lCamera = lGo.AddComponent<ShieldScanningCamera>();
        int lCompleted = 0;
        lCamera.OnAnimationCompleted += () => lCompleted++;

        lCamera.PlayGoDownScanOnly();
        EngineLoop.Step(25);
        Assert.Equal(0, lCompleted);
        EngineLoop.Step(10);
        Assert.Equal(1, lCompleted);
        Assert.False(lAnimator.enabled);
        EngineLoop.Step(100);
        Assert.Equal(1, lCompleted);

        lCamera.PlayImpactShakingAnimation(1f);
        lCamera.CompleteEndingAnimAfterShake();
        EngineLoop.Step(50);
        Assert.Equal(2, lCompleted);
        Assert.False(lAnimator.enabled);
    }

    // G47-G49: in a knight mission's fight, Clay's attack clip fires OnMeleeHit; the hit reaches the goblin in reach and shows
    // its damage number; the combo's next hits kill it, and the goblin dies back to its pool.
    [Fact]
    public void ClaysMeleeHitsKillAGoblinBackToThePool()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        MissionData lMission = Resources.Load<MissionData>("Missions/KnightMission1");
        UnityEngine.Object.Instantiate(lMission.m_SceneLevelDesign.target);
        UnityEngine.Object.Destroy(Camera.main.gameObject);
        UnityEngine.Object.Instantiate(Resources.Load("Combat/CombatCamera"));
        CombatTransitionManager.Instance.CurrentMissionData = lMission;
        EnemySpawnManager.Instance.PrepareForScene();
        CombatManager.Instance.PrepareForScene();
        CombatManager.Instance.SetMissionData(lMission);
        EnemySpawnManager.Instance.SetMissionData(lMission);
        EnemyData lGoblinData = EEnemyMap.GetEnemyData(EEnemy.GOBLIN);
        lGoblinData.ProgressionTable = lGoblinData.m_ProgressionTableData.target as EnemyProgressionTable;
        RData lGoblinVisual = lGoblinData.VisualReference;
        FXManager.Instance.AddCombatSpecificPool(lGoblinVisual, 1);
        FXManager.Instance.AddCombatSpecificPool(EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference, 1, true);
        foreach (PreloadingData lData in EKnightMap.GetKnightData(EKnightType.Clay).ToPreload.Concat(lGoblinData.ToPreload))
        {
            FXManager.Instance.AddCombatSpecificPool(lData.Object, lData.Quantity);
        }
        FXManager.Instance.LoadGenericCombatPool();
        FXManager.Instance.LoadCombatSpecificPool();
        EngineLoop.Step(5);
        CombatManager.Instance.SetupSelectedKnight(EKnightType.Clay);
        CombatManager.Instance.SpawnKnight(EKnightType.Clay, Vector3.zero);
        KnightController lKnight = CombatManager.Instance.GetControlledKnight();
        EnemyController lGoblin = EnemySpawnManager.Instance.CreateEnemy(EEnemy.GOBLIN, new Vector3(-1.5f, 0f, 0f));
        EngineLoop.Step(30);
        Assert.IsType<ClayController>(lKnight);
        Assert.IsType<Goblin>(lGoblin);
        int lLife = lGoblin.HP;

        lKnight.AttackTarget(lGoblin);
        EngineLoop.Step(30);
        Assert.InRange(lGoblin.HP, 1, lLife - 1);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<FloatingText>());

        for (int i = 0; i < 20 && !lGoblin.IsDead(); i++)
        {
            lKnight.AttackTarget(lGoblin);
            EngineLoop.Step(30);
        }
        Assert.True(lGoblin.IsDead());
        EngineLoop.Step(300);
        Assert.False(lGoblin.gameObject.activeInHierarchy);
        Assert.Same(lGoblin.gameObject, FXManager.Instance.GetFromPool(lGoblinVisual, "CombatSpecific"));
    }

    // G45-G47: the combat loader builds the try-it-now mission's fight (level content, knight, enemies, pools, screens); its
    // intro starts the combat zone with the initial goblin; Clay's attacks kill it, the wave after it comes and dies, and the
    // fight ends with the zone's chest; then the HUD's switch brings Macy in for Clay.
    [Fact]
    public void TheCombatLoaderBuildsAFightWhoseWavesDieUntilTheChestComesThenMacySwitchesIn()
    {
        Assert.Equal(0, Program.Main(new[] { "--fresh", "--frames", "1000" }));
        MissionData lMission = CombatManager.Instance.m_TryItNowMissionData.target as MissionData;
        UnityEngine.Object.Destroy(Camera.main.gameObject);
        CombatTransitionManager.Instance.CurrentMissionData = lMission;
        CombatManager.Instance.AutoSelectKnight(lMission);
        ProgressionManager.Instance.AddPlayerToParty(EKnightType.Macy);
        new CombatLoader().Load(CombatTransitionManager.Instance, lMission);
        for (int i = 0; i < 60 && CombatManager.Instance.GetControlledKnight() == null; i++)
        {
            EngineLoop.Step(10);
        }
        KnightController lKnight = CombatManager.Instance.GetControlledKnight();
        Assert.IsType<ClayController>(lKnight);
        EngineLoop.Step(120);
        Assert.True(EnemySpawnManager.Instance.IsFightOngoing);
        for (int i = 0; i < 200 && EnemySpawnManager.Instance.IsFightOngoing; i++)
        {
            CharacterController lEnemy = CombatManager.Instance.GetEnemyList().FirstOrDefault(e => !e.IsDead());
            if (lEnemy != null)
            {
                lKnight.AttackTarget(lEnemy);
            }
            EngineLoop.Step(20);
        }
        Assert.False(EnemySpawnManager.Instance.IsFightOngoing);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LootChest>());

        CombatManager.Instance.CombatHUD.SwitchKnights();
        EngineLoop.Step(300);
        Assert.IsType<MacyController>(CombatManager.Instance.GetControlledKnight());
        Assert.False(lKnight.gameObject.activeInHierarchy);
    }
}
