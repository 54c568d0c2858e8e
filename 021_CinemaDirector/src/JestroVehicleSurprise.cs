/*
 * Timed surprise box that ends by spawning a weakened enemy. Init resets, stores the data, enemy
 * registrator and end callback, rebuilds the state machine and enters StartSurprise. That state
 * shows a flash and plays a sound, then raises the Activate animator flag after m_ShrinkInDelay.
 * OnScaleUpAnimationOver then moves to PlayMusic, which moves to SpawnEnemy after
 * m_MusicPlayDuration. SpawnEnemy spawns one enemy after m_SpawnEnemyDelay and calls Reset;
 * Reset's switch to Idle runs the exit action that invokes the end callback. Reset also clears
 * m_Initialized, so the box stays idle until Init runs again.
 */
using System;
using BelmeZa;
using UnityEngine;

public class JestroSurprise : MonoBehaviour
{
    public Animator m_Animator;
    [SerializeField] private SkinnedMeshRenderer m_SurpriseBoxRenderer;

    private JestroSurpriseEnemyRegistrator<EnemyController> m_JestroSurpriseEnemyRegistrator;
    private JestroSurpriseData m_JestroSurpriseData;
    private StateMachineGame m_StateMachine;
    private PlayingFX m_VoidFlashFX;
    private PlayingFX m_MusicFX;
    private PlayingFX m_SmokePuffFX;
    private Action m_OnJestroSurpriseEndCallback;
    private bool m_Initialized;
    
    private enum eJestroSurpriseState
    {
        Idle,
        StartSurprise,
        PlayMusic,
        SpawnEnemy
    }

    private const string ACTIVATION_FLAG = "Activate";
    private const string BOX_APPEAR_SFX = "JestroVehicle_BoxAppear_SFX";
    private const string BOX_OPEN_SFX = "JestroVehicle_BoxOpen_SFX";
    
    public void Init(JestroSurpriseData aData, JestroSurpriseEnemyRegistrator<EnemyController> aJestroSurpriseEnemyRegistrator, Action aOnJestroSurpriseEndCallback)
    {
        // Reset returns any previous run to Idle and pools its effects before the new data and
        // callback are stored.
        Reset();
        m_JestroSurpriseEnemyRegistrator = aJestroSurpriseEnemyRegistrator;
        m_JestroSurpriseData = aData;
        m_OnJestroSurpriseEndCallback = aOnJestroSurpriseEndCallback;
        InitStateMachine();
        m_Initialized = true;
        // Reset left the renderer enabled, so it is disabled here before the sequence starts.
        HideSurpriseBox();
        m_StateMachine.SetState(eJestroSurpriseState.StartSurprise);
    }

    private void InitStateMachine()
    {
        m_StateMachine = new StateMachineGame();
        m_StateMachine.AddState(eJestroSurpriseState.Idle, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);

        m_StateMachine.AddState(eJestroSurpriseState.StartSurprise, StateMachineGame.TypeActionState.OnEnter, OnEnterStartSurprise);
        m_StateMachine.AddState(eJestroSurpriseState.StartSurprise, StateMachineGame.TypeActionState.Update, OnUpdateStartSurprise);
        m_StateMachine.AddState(eJestroSurpriseState.StartSurprise, StateMachineGame.TypeActionState.OnExit, OnExitStartSurprise);
        
        m_StateMachine.AddState(eJestroSurpriseState.PlayMusic, StateMachineGame.TypeActionState.OnEnter, OnEnterPlayMusic);
        m_StateMachine.AddState(eJestroSurpriseState.PlayMusic, StateMachineGame.TypeActionState.Update, OnUpdatePlayMusic);
        m_StateMachine.AddState(eJestroSurpriseState.PlayMusic, StateMachineGame.TypeActionState.OnExit, OnExitPlayMusic);

        m_StateMachine.AddState(eJestroSurpriseState.SpawnEnemy, StateMachineGame.TypeActionState.OnEnter, OnEnterSpawnEnemy);
        m_StateMachine.AddState(eJestroSurpriseState.SpawnEnemy, StateMachineGame.TypeActionState.Update, OnUpdateSpawnEnemy);
        m_StateMachine.AddState(eJestroSurpriseState.SpawnEnemy, StateMachineGame.TypeActionState.OnExit, OnExitSpawnEnemy);
        
        // Starting in Idle means the later switch to StartSurprise runs that state's enter action.
        m_StateMachine.SetState(eJestroSurpriseState.Idle);
    }

    private void Update()
    {
        // Update, FixedUpdate and LateUpdate forward to the state machine only between Init and
        // Reset.
        if (!m_Initialized) return;
        m_StateMachine.SMUpdate();
    }

    private void FixedUpdate()
    {
        if (!m_Initialized) return;
        m_StateMachine.SMFixedUpdate();
    }

    private void LateUpdate()
    {
        if (!m_Initialized) return;
        m_StateMachine.SMLateUpdate();
    }

    private void OnEnterIdle()
    {}

    private void OnEnterStartSurprise()
    {
        // Clearing the flag on entry lets a reused box replay its activation animation.
        m_Animator.SetBool(ACTIVATION_FLAG, false);
        m_VoidFlashFX = MonoSingleton<FXManager>.Instance.PlayFX(m_JestroSurpriseData.m_VoidFlashFXRData, transform.position, Vector3.zero, 0.0f, "CombatSpecific");
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(BOX_APPEAR_SFX);
    }

    private void OnUpdateStartSurprise()
    {
        // The flag is set once, after the state has run longer than m_ShrinkInDelay.
        if (!m_Animator.GetBool(ACTIVATION_FLAG) && m_StateMachine.StateTimer > m_JestroSurpriseData.m_ShrinkInDelay) m_Animator.SetBool(ACTIVATION_FLAG, true);
    }

    //Called Through Animation Event
    public void OnScaleUpAnimationOver()
    {
        // An event that arrives after Reset is ignored, so it cannot restart the sequence.
        if (!m_Initialized) return;
        m_StateMachine.SetState(eJestroSurpriseState.PlayMusic);
    }

    private void OnExitStartSurprise()
    {
        if(m_VoidFlashFX != null) m_VoidFlashFX.AddToPool();
        m_VoidFlashFX = null;
    }

    private void OnEnterPlayMusic()
    {
        m_MusicFX = MonoSingleton<FXManager>.Instance.PlayFX(m_JestroSurpriseData.m_MusicFXRData, transform.position, Vector3.zero, 0.0f, "CombatSpecific");
    }

    private void OnUpdatePlayMusic()
    {
        if (m_StateMachine.StateTimer > m_JestroSurpriseData.m_MusicPlayDuration) 
            m_StateMachine.SetState(eJestroSurpriseState.SpawnEnemy);
    }

    private void OnExitPlayMusic()
    {
        if(m_MusicFX != null) m_MusicFX.AddToPool();
        m_MusicFX = null;
    }

    private void OnEnterSpawnEnemy()
    {
        m_SmokePuffFX = MonoSingleton<FXManager>.Instance.PlayFX(m_JestroSurpriseData.m_SmokePuffFXRData, transform.position, Vector3.zero, 0.0f, "CombatSpecific");
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(BOX_OPEN_SFX);
        
    }

    private void OnUpdateSpawnEnemy()
    {
        // The box hides at the earlier delay. The second call at the spawn delay does no harm,
        // because HideSurpriseBox returns when the box is already hidden.
        if (m_StateMachine.StateTimer > m_JestroSurpriseData.m_HideSurpriseBoxDelay) HideSurpriseBox();

        if (m_StateMachine.StateTimer > m_JestroSurpriseData.m_SpawnEnemyDelay)
        {
            HideSurpriseBox();

            // Keeps the registered count at the cap: with m_MaximumAmountOfEnemies 3 and three
            // enemies registered, 3 > 2, so the first one is killed before the new one spawns.
            if (m_JestroSurpriseEnemyRegistrator.GetRegisteredJestroSurpriseEnemiesCount() > m_JestroSurpriseData.m_MaximumAmountOfEnemies - 1)
            {
                m_JestroSurpriseEnemyRegistrator.KillFirstJestroSurpriseEnemy();
            }

            SpawnRandomEnemy();
            
            // Reset clears m_Initialized, so this branch spawns only once per Init.
            Reset();
        }
    }

    private void OnExitSpawnEnemy()
    {
        // Runs when SpawnEnemy is left, which happens through Reset after a spawn or through kill.
        if (m_OnJestroSurpriseEndCallback != null) m_OnJestroSurpriseEndCallback();
    }

    private void SpawnRandomEnemy()
    {
        if (m_JestroSurpriseData.m_SurpriseEnemy.Length == 0) return;

        // Range with int arguments excludes the upper bound, so every index of the array can be
        // picked with equal chance.
        int randomEnemyIndex = UnityEngine.Random.Range(0, m_JestroSurpriseData.m_SurpriseEnemy.Length);
        EnemyController newEnemy = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(m_JestroSurpriseData.m_SurpriseEnemy[randomEnemyIndex], transform.position, MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform);
        
        // The nerf is passed negated, so the default 0.5 becomes -0.5.
        newEnemy.AddDealtDamageMultiplier(-(m_JestroSurpriseData.m_SpawnedEnemyDamageNerf));
        // MaxHP 25 with a nerf of 0.5 gives 12.5, truncated to 12. MaxHP 1 gives 0, which is
        // raised to the floor of 1. HP is set to the new maximum so the enemy starts at full
        // health.
        int nerfedMaxHp = Mathf.Max(1, (int)(newEnemy.MaxHP * m_JestroSurpriseData.m_SpawnedEnemyHPNerf));
        newEnemy.MaxHP = nerfedMaxHp;
        newEnemy.HP = nerfedMaxHp;
        // Registered so the cap check above can count it and remove it later.
        m_JestroSurpriseEnemyRegistrator.RegisterJestroSurpriseEnemy(newEnemy);
    }

    private void DisplaySurpriseBox()
    {
        if (m_SurpriseBoxRenderer.enabled) return;
        m_SurpriseBoxRenderer.enabled = true;
    }

    private void HideSurpriseBox()
    {
        if (!m_SurpriseBoxRenderer.enabled) return;
        m_SurpriseBoxRenderer.enabled = false;
    }

    private void Reset()
    {
        
        // Null on the first Init, when no state machine exists yet.
        if(m_StateMachine != null) m_StateMachine.SetState(eJestroSurpriseState.Idle);
        DisplaySurpriseBox();
        if(m_VoidFlashFX != null) m_VoidFlashFX.AddToPool();
        if(m_MusicFX != null) m_MusicFX.AddToPool();
        if(m_SmokePuffFX != null) m_SmokePuffFX.AddToPool();
        m_VoidFlashFX = null;
        m_MusicFX = null;
        m_SmokePuffFX = null;
        m_Initialized = false;
    }

    /// <summary>
    /// Public teardown that only resets; the end callback fires only if this leaves SpawnEnemy.
    /// </summary>
    public void kill()
    {
        Reset();
    }
}

[System.Serializable]
public class JestroSurpriseData
{
    public EEnemy[] m_SurpriseEnemy;
    public RData m_VoidFlashFXRData;
    public RData m_MusicFXRData;
    public RData m_SmokePuffFXRData;
    /// <summary>
    /// These delays and durations are compared with the state machine's StateTimer.
    /// </summary>
    public float m_ShrinkInDelay = 1.0f;
    public float m_MusicPlayDuration = 4.0f;
    public float m_HideSurpriseBoxDelay = 0.16f;
    public float m_SpawnEnemyDelay = 0.35f;
    
    /// <summary>
    /// Cap used by the spawn check; the registrator's first enemy is killed once the count reaches
    /// it.
    /// </summary>
    public int m_MaximumAmountOfEnemies = 3;

    [Header("The Higher The Value The Weaker The Damage")]
    public float m_SpawnedEnemyDamageNerf = 0.5f;
    [Header("the Lower The Value The Lower The Max HP")]
    public float m_SpawnedEnemyHPNerf = 0.5f;
}
