/*
 * Runs a timed boss ability as a state machine. After Init supplies data, hit data, the caster and
 * the vehicle's renderers, StartMaelstromOfDarknessAndFire moves through casting, a teleport of a
 * separately instantiated Jestro to a random tagged location, a growing damage sphere that hits
 * the controlled knight on a tick, a teleport back and a fatigue pause, then returns to Idle.
 * Update, FixedUpdate and LateUpdate pass straight to the state machine, and each timed state
 * leaves once StateTimer passes its duration from the data. The vehicle rider and the standalone
 * Jestro share one dissolve coroutine slot, so only one dissolve runs at a time.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaelstromOfDarknessAndFire : MonoBehaviour
{
    public CollisionSampler m_DamageSphereCollisionSampler;
    public SphereCollider m_DamageSphereCollider;

    private StateMachineGame m_StateMachine;
    private MaelstromOfDarknessAndFireData m_Data;
    private HitData m_HitData;
    private GameObject[] m_TeleportLocations;
    private Renderer[] m_VehicleJestroRenderers;
    private GameObject m_Jestro;
    private Animator m_JestroAnimator;
    /// <summary>
    /// Init seeds this with the tick delay, so the first contact in a Nova deals damage at once.
    /// After each hit it restarts from zero.
    /// </summary>
    private float m_NovaDamageTickTimer;
    /// <summary>
    /// Makes DARK_NOVA_SFX play once per cast. It is cleared in Init,
    /// StartMaelstromOfDarknessAndFire and Reset.
    /// </summary>
    private bool m_NovaSFXTriggered;
    private MaelstromOfDarknessAndFireCaster m_Caster;
    /// <summary>
    /// Shared by every dissolve, whether of the vehicle rider or the standalone Jestro. Starting a
    /// new dissolve stops the running one midway and leaves its materials at their last value.
    /// </summary>
    private Coroutine m_VehicleJestroDisolveCoroutine;
    private PlayingFX m_JestroTeleportVFX;
    private PlayingFX m_JestroDomeVFX;
    private PlayingFX m_JestroNovaVFX;

    [HideInInspector]
    public bool m_JestroAboard = true;
    /// <summary>
    /// Negative, so it is not a valid index until PickCurrentTeleportLocaiton assigns one on
    /// entering the teleport state.
    /// </summary>
    private int m_CurrentTeleportLocation = -1337;

    private const string JESTRO_TELEPORT_ANIM_FLAG = "Teleport";
    private const string JESTRO_TELEPORT_LOCATION_TAG = "JestroTeleportLocation";
    private const string DISSOLVE_MATERIAL_PROPERTY_NAME = "_Dissolve";
    private const string MAELSTROM_SFX = "JestroVehicle_MaelstromStart_SFX";
    private const string DARK_NOVA_SFX = "JestroVehicle_DarkEnergyAppear_SFX";
    private const string DARK_NOCE_HIT_TICK_SFX = "Hit_DarkEnergy_Ball";

    void Awake()
    {
        // Runs before the state machine exists and stops any playing maelstrom sound. m_Jestro is
        // still null here, so ResetJestro returns early.
        Reset();
        m_StateMachine = new StateMachineGame();
        InitStateMachine();
    }

    /// <summary>
    /// Must run before StartMaelstromOfDarknessAndFire, because every state reads m_Data and the
    /// teleport array. A repeated call keeps a valid teleport array and an existing Jestro
    /// instance.
    /// </summary>
    public void Init(MaelstromOfDarknessAndFireCaster aCaster, MaelstromOfDarknessAndFireData aData, HitData aHitData, Renderer[] aVehicleJestroRenderers)
    {
        m_Caster = aCaster;
        m_Data = aData;
        m_HitData = aHitData;
        m_VehicleJestroRenderers = aVehicleJestroRenderers;
        m_NovaSFXTriggered = false;
        m_NovaDamageTickTimer = m_Data.m_JestroNovaDamageTickDelay;
        FillTeleportLocations();
        SetupJestro();
    }

    //Starting Point for the Maelstrom of Darkness and Fire
    public void StartMaelstromOfDarknessAndFire()
    {
        // Idle registers no Update handler, so only this call starts a cycle.
        m_StateMachine.SetState(eMaelstromStates.JestroCasting);
        m_NovaSFXTriggered = false;
    }

    private enum eMaelstromStates
    {
        Idle,
        JestroCasting,
        JestroTeleport,
        JestroNova,
        JestroTeleportBack,
        JestroFatigue
    }

    #region Setup
    private void FillTeleportLocations()
    {
        // The cached array is kept only when it is non-empty and has no null entry; otherwise it
        // is looked up again by tag. At least one tagged object must exist, because the teleport
        // and Nova states index this array.
        if (TeleportLocationsSanityCheck())
            return;

        m_TeleportLocations = GameObject.FindGameObjectsWithTag(JESTRO_TELEPORT_LOCATION_TAG);
    }

    private bool TeleportLocationsSanityCheck()
    {
        if (m_TeleportLocations == null || m_TeleportLocations.Length == 0)
            return false;

        for (int i = 0; i < m_TeleportLocations.Length; i++)
        {
            if (m_TeleportLocations[i] == null)
                return false;
        }

        return true;
    }

    private void SetupJestro()
    {
        // Both references must be set to skip, so a repeated Init reuses the instantiated Jestro.
        if (m_Jestro != null && m_JestroAnimator != null)
            return;

        m_Jestro = Instantiate(m_Data.m_JestroReference);
        // Parks the new instance under this object, inactive, until the teleport state moves it.
        ResetJestro();
        m_DamageSphereCollider.enabled = false;
        m_JestroAnimator = m_Jestro.GetComponent<Animator>();
        m_JestroAnimator.runtimeAnimatorController = m_Data.m_JestroController;
    }

    private void InitStateMachine()
    {
        //Idle State
        m_StateMachine.AddState(eMaelstromStates.Idle, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
        // JestroCasting registers only an Update handler, which just waits out the casting time.
        m_StateMachine.AddState(eMaelstromStates.JestroCasting, StateMachineGame.TypeActionState.Update, OnUpdateJestroCasting);

        //JestroTeleport State
        m_StateMachine.AddState(eMaelstromStates.JestroTeleport, StateMachineGame.TypeActionState.OnEnter, OnEnterJestroTeleport);
        m_StateMachine.AddState(eMaelstromStates.JestroTeleport, StateMachineGame.TypeActionState.Update, OnUpdateJestroTeleport);
        m_StateMachine.AddState(eMaelstromStates.JestroTeleport, StateMachineGame.TypeActionState.OnExit, OnExitJestroTeleport);

        //JestroNova State
        m_StateMachine.AddState(eMaelstromStates.JestroNova, StateMachineGame.TypeActionState.OnEnter, OnEnterJestroNova);
        m_StateMachine.AddState(eMaelstromStates.JestroNova, StateMachineGame.TypeActionState.Update, OnUpdateJestroNova);
        m_StateMachine.AddState(eMaelstromStates.JestroNova, StateMachineGame.TypeActionState.OnExit, OnExitJestroNova);

        //JestroTeleportBack
        m_StateMachine.AddState(eMaelstromStates.JestroTeleportBack, StateMachineGame.TypeActionState.OnEnter, OnEnterTeleportBack);
        m_StateMachine.AddState(eMaelstromStates.JestroTeleportBack, StateMachineGame.TypeActionState.Update, OnUpdateTeleportBack);
        m_StateMachine.AddState(eMaelstromStates.JestroTeleportBack, StateMachineGame.TypeActionState.OnExit, OnExitTeleportBack);

        //JestroFatigue
        m_StateMachine.AddState(eMaelstromStates.JestroFatigue, StateMachineGame.TypeActionState.OnEnter, OnEnterJestroFatigue);
        m_StateMachine.AddState(eMaelstromStates.JestroFatigue, StateMachineGame.TypeActionState.Update, OnUpdateJestroFatigue);
        m_StateMachine.AddState(eMaelstromStates.JestroFatigue, StateMachineGame.TypeActionState.OnExit, OnExitJestroFatigue);

        m_StateMachine.SetState(eMaelstromStates.Idle);
    }
    #endregion

    #region StateMachine Status Methods
    void Update()
    {
        m_StateMachine.SMUpdate();
    }

    void FixedUpdate()
    {
        m_StateMachine.SMFixedUpdate();
    }

    void LateUpdate()
    {
        m_StateMachine.SMLateUpdate();
    }
    #endregion

    #region Idle
    private void OnEnterIdle()
    { }
    #endregion

    #region JestroCasting
    private void OnUpdateJestroCasting()
    {
        if (m_StateMachine.StateTimer > m_Data.m_VehicleJestroCastingDuration)
            m_StateMachine.SetState(eMaelstromStates.JestroTeleport);
    }
    #endregion

    #region JestroTeleport
    private void OnEnterJestroTeleport()
    {
        m_JestroAboard = false;
        // The location is chosen here, but Jestro and the damage sampler only move there on exit,
        // after the teleport duration. Meanwhile the vehicle rider dissolves out at this object's
        // position.
        PickCurrentTeleportLocaiton();
        m_JestroTeleportVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroTeleportVFXRData, transform.position);
        DissolveVehicleJestro(true);
    }

    private void OnUpdateJestroTeleport()
    {
        if (m_StateMachine.StateTimer > m_Data.m_JestroTeleportDuration)
            m_StateMachine.SetState(eMaelstromStates.JestroNova);
    }

    private void OnExitJestroTeleport()
    {
        // Both moves happen on exit, before the Nova state plays its effects at the chosen
        // location and enables damage.
        TeleportJestroToCurrentTeleport();
        TeleportDamageSphereToCurrentTeleport();
    }

    private void PickCurrentTeleportLocaiton()
    {
        // Random.Range with ints excludes the upper bound, so with four locations the index is 0
        // to 3.
        m_CurrentTeleportLocation = UnityEngine.Random.Range(0, m_TeleportLocations.Length);
    }
    #endregion

    #region JestroNova
    private void OnEnterJestroNova()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(MAELSTROM_SFX);
        m_JestroDomeVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroDomeVFXRData, m_TeleportLocations[m_CurrentTeleportLocation].transform.position);
        m_JestroNovaVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_NovaVFXRDATA, m_TeleportLocations[m_CurrentTeleportLocation].transform.position);
        // Damage starts at the initial radius. IncreaseDamageSphereSize switches to the full
        // radius once the growth delay passes.
        m_DamageSphereCollider.enabled = true;
        m_DamageSphereCollider.radius = m_Data.m_JestroDamageSphereInitialRadius;
        // Runs after m_JestroNovaVFX is assigned above, because it reads that effect's particle
        // systems.
        SetupNovaParticleSystem();
    }

    private void OnUpdateJestroNova()
    {
        DomeAndNovaDamage();
        IncreaseDamageSphereSize();
        if (m_StateMachine.StateTimer > m_Data.m_JestroNovaPhaseDuration)
        {
            m_StateMachine.SetState(eMaelstromStates.JestroTeleportBack);
        }
    }

    private void OnExitJestroNova()
    {
        // The dome and nova effects fade out. The teleport effect stays until the teleport-back
        // state replaces it.
        if (m_JestroDomeVFX != null)
        {
            m_JestroDomeVFX.FadeAndAddToPool();
        }

        if (m_JestroNovaVFX != null)
        {
            m_JestroNovaVFX.FadeAndAddToPool();
        }

        // Damage ends with the phase. Both sounds are stopped even if the growth delay was never
        // reached.
        m_DamageSphereCollider.enabled = false;
        MonoSingleton<GameAudioManager>.Instance.StopSound(MAELSTROM_SFX);
        MonoSingleton<GameAudioManager>.Instance.StopSound(DARK_NOVA_SFX);
    }

    private void DomeAndNovaDamage()
    {
        m_NovaDamageTickTimer += Time.deltaTime;
        // A hit lands only when the accumulated time exceeds the delay and the sampler touches the
        // controlled knight. With a 0.5 delay, a knight staying inside is hit on the first frame
        // after each 0.5 of accumulated time. A knight outside lets the timer keep growing, so the
        // next contact hits at once.
        if (m_NovaDamageTickTimer > m_Data.m_JestroNovaDamageTickDelay && m_DamageSphereCollisionSampler.IsCollidingWith(CombatManager.Instance.GetControlledKnight().gameObject))
        {
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(DARK_NOCE_HIT_TICK_SFX);
            CombatManager.Instance.GetControlledKnight().ReceiveHit(m_HitData);
            m_NovaDamageTickTimer = 0;
        }
    }

    private void IncreaseDamageSphereSize()
    {
        // Before the growth delay the sphere keeps its initial radius.
        if (m_StateMachine.StateTimer > m_Data.m_JestroNovaGrowthDelay)
        {
            if (!m_NovaSFXTriggered)
            {
                MonoSingleton<GameAudioManager>.Instance.Play2DSound(DARK_NOVA_SFX);
                m_NovaSFXTriggered = true;
            }

            m_DamageSphereCollider.enabled = true;
            // From here the radius stays at the full value, and growth comes only from the
            // transform's uniform scale.
            m_DamageSphereCollider.radius = m_Data.m_JestroDamageSphereRadius;
            // The curve is sampled at the fraction of post-delay phase time elapsed. With delay 1
            // and phase 7, a StateTimer of 4 gives (4 - 1) / (7 - 1) = 0.5. The phase duration
            // must exceed the growth delay for this fraction to be defined.
            float scale = m_Data.m_JestroNovaGrowthRate.Evaluate((m_StateMachine.StateTimer - m_Data.m_JestroNovaGrowthDelay) / (m_Data.m_JestroNovaPhaseDuration - m_Data.m_JestroNovaGrowthDelay));
            Vector3 localScale = new Vector3(scale, scale, scale);
            m_DamageSphereCollider.transform.localScale = localScale;
        }
    }


    private void SetupNovaParticleSystem()
    {
        ParticleSystem[] allParticles = m_JestroNovaVFX.gameObject.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < allParticles.Length; i++)
        {
            var main = allParticles[i].main;
            // Matches the particles to the damage sphere. They start after the growth delay, live
            // for the rest of the phase (7 - 1 = 6 with the defaults, never below 0), and grow
            // over their lifetime by the same curve, at multiplier 1, that scales the collider.
            main.startDelay = m_Data.m_JestroNovaGrowthDelay;
            main.startLifetime = Mathf.Max(0, m_Data.m_JestroNovaPhaseDuration - m_Data.m_JestroNovaGrowthDelay);

            var sizeOverLifetime = allParticles[i].sizeOverLifetime;
            sizeOverLifetime.enabled = true;
            sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(1f, m_Data.m_JestroNovaGrowthRate);
        }
    }
    #endregion

    #region TeleportBack
    private void OnEnterTeleportBack()
    {
        // The standalone Jestro dissolves out where it stands at the teleport location.
        m_JestroTeleportVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroTeleportVFXRData, m_Jestro.transform.position);
        DissolveJestro(true);
    }

    private void OnUpdateTeleportBack()
    {
        if (m_StateMachine.StateTimer > m_Data.m_JestroTeleportDuration)
            m_StateMachine.SetState(eMaelstromStates.JestroFatigue);
    }

    private void OnExitTeleportBack()
    {
        // The previous teleport effect is pooled before its reference is overwritten. The new one
        // plays at this object, where the vehicle rider dissolves back in.
        if (m_JestroTeleportVFX != null)
        {
            m_JestroTeleportVFX.AddToPool();
        }
        m_JestroTeleportVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroTeleportVFXRData, transform.position);
        DissolveVehicleJestro(false);
    }
    #endregion

    #region JestroFatigue
    private void OnEnterJestroFatigue()
    {
        m_Caster.OnJestroFatigueStart();
    }

    private void OnUpdateJestroFatigue()
    {
        if (m_StateMachine.StateTimer > m_Data.m_JestroFatigueDuration)
            m_StateMachine.SetState(eMaelstromStates.Idle);
    }

    private void OnExitJestroFatigue()
    {
        m_Caster.OnJestroFatigueEnd();
        m_JestroAboard = true;
    }

    #endregion

    private void TeleportDamageSphereToCurrentTeleport()
    {
        // Moves the sampler that DomeAndNovaDamage tests against, so contact is checked at the
        // chosen location.
        m_DamageSphereCollisionSampler.transform.position = m_TeleportLocations[m_CurrentTeleportLocation].transform.position;
    }

    private void TeleportJestroToCurrentTeleport()
    {
        if (m_JestroTeleportVFX != null)
        {
            m_JestroTeleportVFX.AddToPool();
        }

        m_JestroTeleportVFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_JestroTeleportVFXRData, m_TeleportLocations[m_CurrentTeleportLocation].transform.position, Vector3.zero, 3);
        // Once detached from this object, the position and rotation below are plain world values.
        m_Jestro.transform.SetParent(null);
        m_Jestro.transform.position = m_TeleportLocations[m_CurrentTeleportLocation].transform.position;
        m_Jestro.transform.rotation = Quaternion.identity;
        m_Jestro.SetActive(true);
        m_JestroAnimator.SetBool(JESTRO_TELEPORT_ANIM_FLAG, true);
        // Uses the shared coroutine slot, so it stops the vehicle rider's dissolve-out if that is
        // still running. At the default speed 1, the two-unit dissolve takes about 2, less than
        // the default teleport duration of 3, so it has usually finished.
        DissolveJestro(false);
    }

    private void DissolveJestro(bool aDisappear)
    {
        Renderer[] renderer = m_Jestro.GetComponentsInChildren<Renderer>();
        // Renderers are collected fresh from the instance on each call. This path also uses the
        // vehicle dissolve speed.
        DissolveCharacter(renderer, aDisappear, m_Data.m_VehicleJestroTeleportDissolveSpeed);
    }

    private void DissolveVehicleJestro(bool aDisappear)
    {
        DissolveCharacter(m_VehicleJestroRenderers, aDisappear, m_Data.m_VehicleJestroTeleportDissolveSpeed);
    }

    /// <summary>
    /// Gathers every material of every given renderer into one list, so a single coroutine drives
    /// them together.
    /// </summary>
    private void DissolveCharacter(Renderer[] aRendererArray, bool aDisappear, float aSpeed)
    {
        List<Material> allMaterials = new List<Material>();
        for (int i = 0; i < aRendererArray.Length; i++)
        {
            Material[] materials = aRendererArray[i].materials;
            for (int j = 0; j < materials.Length; j++)
            {
                allMaterials.Add(materials[j]);
            }
        }

        if (m_VehicleJestroDisolveCoroutine != null)
        {
            StopCoroutine(m_VehicleJestroDisolveCoroutine);
        }

        m_VehicleJestroDisolveCoroutine = StartCoroutine(DissolveMaterials(allMaterials, aDisappear, aSpeed));
    }

    private IEnumerator DissolveMaterials(List<Material> m_DissolveMaterials, bool aDisappear, float aSpeed)
    {
        // Disappearing drives _Dissolve from 1 down to -1, and appearing drives it from -1 up to
        // 1; direction is the opposite sign of the start value. Each frame adds speed times frame
        // time, so at speed 1 the sweep takes about 2, and the last step can pass the end value
        // slightly.
        float dissolve = aDisappear ? 1 : -1;
        int direction = Math.Sign(dissolve) * -1;
        while (aDisappear ? dissolve > -1f : dissolve < 1f)
        {
            dissolve += aSpeed * Time.deltaTime * direction;

            for (int i = 0; i < m_DissolveMaterials.Count; i++)
            {
                // Materials without the property are skipped.
                if (m_DissolveMaterials[i].HasProperty(DISSOLVE_MATERIAL_PROPERTY_NAME))
                    m_DissolveMaterials[i].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, dissolve);
            }
            yield return null;
        }
    }

    ///Leaving this script in a non-combat start state
    private void Reset()
    {
        // Effects are pooled at once here, not faded as they are on leaving the Nova state.
        if (m_JestroTeleportVFX != null)
        {
            m_JestroTeleportVFX.AddToPool();
        }

        if (m_JestroDomeVFX != null)
        {
            m_JestroDomeVFX.AddToPool();
        }

        if (m_JestroNovaVFX != null)
        {
            m_JestroNovaVFX.AddToPool();
        }

        m_JestroAboard = true;
        ResetJestro();
        m_NovaSFXTriggered = false;
        MonoSingleton<GameAudioManager>.Instance.StopSound(MAELSTROM_SFX);
    }

    private void ResetJestro()
    {
        if (m_Jestro == null)
            return;
        // Parents Jestro under this object and deactivates it. The position set is the world
        // origin, not a local offset.
        m_Jestro.transform.SetParent(transform);
        m_Jestro.transform.position = Vector3.zero;
        m_Jestro.SetActive(false);
    }
}

/// <summary>
/// This contains a few numbers for the Maelstrom of Darkness and fire. 
/// </summary>
[Serializable]
public class MaelstromOfDarknessAndFireData
{
    /// <summary>
    /// The defaults give a full cycle of 1.5 + 3 + 7 + 3 + 2.5 = 17 in StateTimer units, across
    /// casting, teleport, Nova, teleport back and fatigue.
    /// </summary>
    public float m_VehicleJestroCastingDuration = 1.5f;
    public float m_VehicleJestroTeleportDissolveSpeed = 1f;
    public float m_JestroTeleportDuration = 3f;
    public float m_JestroNovaPhaseDuration = 7f;
    /// <summary>
    /// Minimum time between Nova hits, and also the starting value of the tick timer.
    /// </summary>
    public float m_JestroNovaDamageTickDelay = 0.5f;
    public float m_JestroNovaGrowthDelay = 1f;
    /// <summary>
    /// Radius used during the growth delay. After that the full radius below applies, scaled by the
    /// curve.
    /// </summary>
    public float m_JestroDamageSphereInitialRadius = 6.4f;
    public float m_JestroDamageSphereRadius = 16f;
    public float m_JestroFatigueDuration = 2.5f;
    /// <summary>
    /// Sampled from 0 to 1 across the post-delay Nova time. Its value is both the collider's
    /// uniform scale and the particles' size over lifetime.
    /// </summary>
    public AnimationCurve m_JestroNovaGrowthRate;
    public RData m_JestroTeleportVFXRData;
    public RData m_JestroDomeVFXRData;
    public RData m_NovaVFXRDATA;
    public RData m_NovaHitVFXRData;
    public RData m_StunnedVFXRData;
    public RuntimeAnimatorController m_JestroController;
    public GameObject m_JestroReference;
}

[Serializable]
public class JestroVehicleMightinessData
{
    public float m_Duration;
    public float m_DamageBuffPercent;
}
