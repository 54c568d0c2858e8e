/*
 * Runs a three-phase combo power for the player's mech and loads the data, effects and sound banks
 * it needs. InitComboPower sorts three scanned powers into a fixed order and gives each one a
 * phase: conjuration, behavior and outcome. It then loads each power's category and phase data,
 * and shows the charged-combo widget. ExecuteComboPower starts the cast, and the mech calls back
 * into StartConjuringPhase. From there, events and the ActivateEffectsDelayed coroutine chain the
 * behavior and outcome phases until StopComboPower returns every phase object to its pool. Sound
 * banks and the FX pool are filled from the same loaded phase data, so InitComboPower must finish
 * before they are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using BelmeZa;
using I2.Loc;

public class ComboPowerManager : MonoSingleton<ComboPowerManager>
{
    /// <summary>
    /// Upper bound used by the ShockWaveDamageModifier setter clamp; a value of 12 is stored as 10.
    /// </summary>
    public const float MAX_SHOCK_WAVE_DAMAGE_MODIFIER = 10.0f;
    /// <summary>
    /// Placeholders inside the combo name template; GetComboNameFromSortedCategories replaces each
    /// one with the translated part for its phase.
    /// </summary>
    public const string CONJURATION_TAG = "{Conjuration}";
    public const string BEHAVIOR_TAG = "{Behavior}";
    public const string OUTCOME_TAG = "{Outcome}";
    /// <summary>
    /// Localization term for the name template; when no translation is found, COMBO_NAME_DEFAULT is
    /// used instead.
    /// </summary>
    public const string COMBO_NAME = "2017/ComboCategories/Generic";
    /// <summary>
    /// Fallback template that puts the three parts in phase order: conjuration, then behavior, then
    /// outcome.
    /// </summary>
    public const string COMBO_NAME_DEFAULT = "{Conjuration}{Behavior}{Outcome}";

    /// <summary>
    /// Keys are localization language codes, and each value is an ordering of the indices 0, 1 and
    /// 2.
    /// </summary>
    public Dictionary<string, List<int>> m_ComboVOOrder = new Dictionary<string, List<int>>()
    {
        { "ro", new List<int>(){1,0,2} },
        { "it", new List<int>(){1,0,2} },
        { "es", new List<int>(){1,0,2} },
        { "es-MX", new List<int>(){1,0,2} },
        { "fr", new List<int>(){1,0,2} },
        { "fr-BE", new List<int>(){1,0,2} },

        //second category - first category - third category
        { "ko", new List<int>(){2,0,1} },
        { "da", new List<int>(){2,0,1} },
        { "sv", new List<int>(){2,0,1} },
        { "nl", new List<int>(){2,0,1} },
        { "hu", new List<int>(){2,0,1} },
        { "zh-HK", new List<int>(){2,0,1} },
        { "zh-TW", new List<int>(){2,0,1} },

        //first category - second category - third category
        { "fi", new List<int>(){0,2,1} },
        { "zh-CN", new List<int>(){0,2,1} }
    };

    #region Fields

    public int test;

    //[HideInInspector] allows defining fields without showing them in inspector.
    [HideInInspector]
    public EPower m_ScanPower1;

    [HideInInspector]
    public EPower m_ScanPower2;

    [HideInInspector]
    public EPower m_ScanPower3;

    /// <summary>
    /// Holds the list of predefined combos; an index into its m_Combos selects both a fixed name
    /// and a dedicated VO bundle.
    /// </summary>
    public PredefinedComboNames m_PredefinedComboName;

    /// <summary>
    /// Phase assets taken from the three loaded categories in LoadComboCategories; they stay null
    /// until that coroutine has run.
    /// </summary>
    private ConjurationPhaseData m_ConjurationData;
    private BehaviorPhaseData m_BehaviorData;
    private OutcomePhaseData m_OutcomeData;

    /// <summary>
    /// Category 1 comes from sorted power 0, category 2 from power 1 and category 3 from power 2.
    /// </summary>
    ComboCategoryData m_Category1;
    ComboCategoryData m_Category2;
    ComboCategoryData m_Category3;

    /// <summary>
    /// Live phase instances taken from the FX pool; they are non-null only while a combo is
    /// running, and StopComboPower nulls them again.
    /// </summary>
    ComboPowerConjuration m_ConjuringPhase = null;
    ComboPowerBehavior m_BehaviorPhase = null;
    ComboPowerOutcome m_OutcomePhase = null;

    /// <summary>
    /// Power data for each phase; m_OutcomePhasePower is assigned last during loading, so
    /// LoadComboPowersSoundBanks polls it to tell when loading has finished.
    /// </summary>
    GenericPowerData m_ConjuringPhasePower;
    GenericPowerData m_BehaviorPhasePower;
    GenericPowerData m_OutcomePhasePower;

    /// <summary>
    /// Every bank loaded through LoadSoundBank is recorded here so that UnloadComboPowersSoundBanks
    /// can release it.
    /// </summary>
    List<RData> m_CategoriesSoundBankLoaded = new List<RData>();

    private float m_ComboPowerElementModifier = 1.0f;
    private float m_ShockWaveDamageModifier = 1.0f;

    #endregion

    public event Action OnCategoryPowerUpdated;
    public event Action OnComboPowerCasted;
    public event Action OnComboPowerFinished;

    private bool m_IsComboPowerActive = false;
    private bool m_IsCasting = false;

    public event Action OnGroudPunched;
    /// <summary>
    /// Charged-combo widget loaded at the end of InitComboPower; the ground punch shows it and the
    /// outcome phase fades it.
    /// </summary>
    protected CombatDamageFX m_ComboActivatedUI;

    protected override void Init()
    {}

    /// <summary>
    /// Goes through the setter, so 1.0 lies within the 0 to 2 clamp and is stored unchanged.
    /// </summary>
    public void ClearComboPowerElementModifier()
    {
        ComboPowerElementModifier = 1.0f;
    }

    /// <summary>
    /// After this call m_ComboActivatedUI is null, so InitComboPower must run again before another
    /// ground punch shows the widget.
    /// </summary>
    public void UnloadUI()
    {
                MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.ComboChargedFx);
        m_ComboActivatedUI = null;
    }

    /// <summary>
    /// Stop combo power.
    /// </summary>
    /// <param name="aIsPowerCanceled">Combo is canceled.</param>
    public void StopComboPower(bool aIsPowerCanceled = false)
    {
        // Runs at the start of every cast, through ExecuteComboPower, and at every end, so it must
        // leave the manager idle however far the previous combo got.
        HideComboActivatedUI();

        //stop all coroutines
        StopAllCoroutines();

        // Set before the phases are torn down; the setter notifies the mech's immunity and raises
        // OnComboPowerFinished only if the combo was active.
        IsComboPowerActive = false;

        // Each phase is terminated, returned to its pool and unhooked, then set to null, so a
        // second call does nothing for that phase.
        if (m_ConjuringPhase != null)
        {
            m_ConjuringPhase.TerminatePhase(aIsPowerCanceled);
            m_ConjuringPhase.GetComponent<PlayingFX>().AddToPool();
            m_ConjuringPhase.ConjurationDone -= OnConjurationDone;
            m_ConjuringPhase = null;
        }
        if (m_BehaviorPhase != null)
        {
            m_BehaviorPhase.TerminatePhase(aIsPowerCanceled);
            m_BehaviorPhase.GetComponent<PlayingFX>().AddToPool();
            m_BehaviorPhase = null;
        }

        if (m_OutcomePhase != null)
        {
            m_OutcomePhase.TerminatePhase(aIsPowerCanceled);
            m_OutcomePhase.GetComponent<PlayingFX>().AddToPool();
            m_OutcomePhase.OnOutcomePhaseDone -= OnOutcomePhaseDone;
            m_OutcomePhase.OnOutcomePhaseNearlyDone -= OnOutcomePhaseNearlyDone;
            m_OutcomePhase = null;
        }

        // Power SFX are cut only on cancel; a normal finish from OnOutcomePhaseDone lets the
        // sounds play out.
        if (aIsPowerCanceled)
        {
            MonoSingleton<AudioManager>.Instance.StopCategory(SoundCategory.POWER_SFX.ToString());
        }
    }

    /// <summary>
    /// Execute the combo power.
    /// </summary>
    public void ExecuteComboPower()
    {
        MechController mechController = CombatManager.Instance.GetControlledKnight() as MechController;

        // Does nothing if no mech is controlled or the mech is crowd-controlled.
        if (mechController && !mechController.IsCrowdControlled())
        {
            // Passing true clears any combo still running and stops its power SFX before the new
            // cast begins.
            StopComboPower(true);

            if (OnComboPowerCasted != null)
            {
                OnComboPowerCasted();
            }

            IsComboPowerActive = true;

            // The mech calls StartConjuringPhase when its cast animation reaches that point;
            // nothing spawns here.
            mechController.CastComboPower(StartConjuringPhase);

            mechController.DisablePhysics(false, true, true);

            // Removing the handler before adding it keeps exactly one subscription, however many
            // times a combo is executed.
            MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
            MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
        }
    }

    /// <summary>
    /// Triggered when power canceled.
    /// </summary>
    /// <param name="aPower">Canceled Power</param>
    private void OnPowerCanceled(EPower aPower)
    {
        // Rolls back the cast on the mech side: it triggers the cancel animation, turns physics
        // back on and ends the activation component, then tears down the phases.
        MechController mechController = CombatManager.Instance.GetControlledKnight() as MechController;
        if (mechController != null && mechController.GetAnimator() != null)
        {
            mechController.GetAnimator().SetTrigger("PowerCanceled");
            mechController.EnablePhysics();

            ComboPowerActivation pca = mechController.GetComponent<ComboPowerActivation>();
            if (pca)
            {
                pca.EndPowerActivation();
            }
        }

        StopComboPower(true);
        IsCasting = false;
    }

    /// <summary>
    /// Needs ConjuringData, so LoadComboCategories must have completed first; the effect is placed
    /// at this manager's position.
    /// </summary>
    private void StartConjuringPhase()
    {
        // Load FX prefab
        GameObject comboConjureFx = MonoSingleton<FXManager>.Instance.PlayFX(ConjuringData.m_PhaseFX, 0f, FXManager.POWER_POOL_GROUP_NAME).gameObject;

        // Set position and activate
        comboConjureFx.transform.position = transform.position;
        comboConjureFx.SetActive(true);
        m_ConjuringPhase = comboConjureFx.GetComponent<ComboPowerConjuration>();

        // Removing the handler before adding it stops a reused pooled instance from calling
        // OnConjurationDone twice.
        m_ConjuringPhase.ConjurationDone -= OnConjurationDone;
        m_ConjuringPhase.ConjurationDone += OnConjurationDone;

        m_ConjuringPhase.InitialisePhase(ConjuringData, m_ConjuringPhasePower);
    }

    #region ActivateEffects
    /// <summary>
    /// Unhooks first, so one conjuration spawns only one behavior phase even if it signals again.
    /// </summary>
    private void OnConjurationDone(Transform aImpactPoint, ComboPowerConjuration conjuration)
    {
        conjuration.ConjurationDone -= OnConjurationDone;

        InstantiateBehaviorPhase(aImpactPoint);

        StartCoroutine(ActivateEffectsDelayed(aImpactPoint));
    }

    /// <summary>
    /// Timeline after the conjuration lands: wait the delay, punch the ground, then activate the
    /// behavior and wait half its duration. It then spawns the outcome, waits the delay again and
    /// activates the outcome. With a delay d and a behavior duration of 4 s, the outcome spawns at
    /// d+2 s and activates at 2d+2 s.
    /// </summary>
    private IEnumerator ActivateEffectsDelayed(Transform aImpactPoint)
    {
        yield return new WaitForSeconds(PowerUtil.PHASE_ACTIVATION_DELAY);

        GroundPunchGenericEffects();

        if (OnGroudPunched != null)
        {
            OnGroudPunched();
        }

        // Each phase is tested, because StopComboPower may have cleared it during a wait.
        if (m_ConjuringPhase)
            m_ConjuringPhase.OnGroundPunch();

        if (m_BehaviorPhase)
        {
            m_BehaviorPhase.ActivateEffects();
            yield return new WaitForSeconds(m_BehaviorData.m_Duration * 0.5f);
        }

        // If there is no behavior phase, the outcome spawns right after the ground punch, with no
        // half-duration wait.
        InstantiateOutcomePhase(aImpactPoint);

        yield return new WaitForSeconds(PowerUtil.PHASE_ACTIVATION_DELAY);

        if (m_OutcomePhase)
            m_OutcomePhase.ActivateEffects();
    }

    /// <summary>
    /// Spawns at the impact point given by the conjuration; its effects start later, in
    /// ActivateEffectsDelayed.
    /// </summary>
    private void InstantiateBehaviorPhase(Transform aImpactPointList)
    {
        GameObject golemBehaviorFx = MonoSingleton<FXManager>.Instance.PlayFX(BehaviorData.m_PhaseFX, aImpactPointList.position, Vector3.zero, 0f, FXManager.POWER_POOL_GROUP_NAME).gameObject;

        m_BehaviorPhase = golemBehaviorFx.GetComponent<ComboPowerBehavior>();
        m_BehaviorPhase.InitialisePhase(BehaviorData, m_BehaviorPhasePower);
    }

    /// <summary>
    /// Stops potential GroundPunchImmunity powers and triggers other similar logic
    /// </summary>
    private void GroundPunchGenericEffects()
    {
        // Expects a controlled mech and a loaded m_ComboActivatedUI; both are used without null
        // checks.
        MechController mech = CombatManager.Instance.GetControlledKnight() as MechController;

        mech.BreakGPIs();

        m_ComboActivatedUI.gameObject.SetActive(true);
        m_ComboActivatedUI.Wobble();

        //Apply to existing enemies
        List<CharacterController> aEnemyList = CombatEnemyUtil.GetEnemiesInRange(mech.transform.position, mech.GetMechData().m_ShockWaveRange);
        for (int i = 0; i < aEnemyList.Count; i++)
        {
            StoneArmorEffect stoneArmorEffect = aEnemyList[i].transform.GetComponent<StoneArmorEffect>();

            if (stoneArmorEffect != null)
            {
                //It will not do anything if there is no StoneArmorEffect on the target GameObject.
                stoneArmorEffect.EndEffect();
            }
        }

        CombatManager.Instance.AddCameraShake(new CamShake(1.5f, 85f, 0.955f));
    }

    /// <summary>
    /// Spawns the outcome phase at the impact point; the activation delay in ActivateEffectsDelayed
    /// comes after this, so ActivateEffects runs later.
    /// </summary>
    private void InstantiateOutcomePhase(Transform aImpactPointList)
    {
        GameObject golemOutcomeFx = MonoSingleton<FXManager>.Instance.PlayFX(OutcomeData.m_PhaseFX, aImpactPointList.position, Vector3.zero, 0f, FXManager.POWER_POOL_GROUP_NAME).gameObject;
        golemOutcomeFx.SetActive(true);

        m_OutcomePhase = golemOutcomeFx.GetComponent<ComboPowerOutcome>();

        m_OutcomePhase.InitialisePhase(OutcomeData, m_OutcomePhasePower);
        // These handlers are removed either by the handlers themselves or by StopComboPower.
        m_OutcomePhase.OnOutcomePhaseDone += OnOutcomePhaseDone;
        m_OutcomePhase.OnOutcomePhaseNearlyDone += OnOutcomePhaseNearlyDone;
    }

    private void OnOutcomePhaseNearlyDone()
    {
        // Unhooks first, so the fade runs once per outcome phase.
        m_OutcomePhase.OnOutcomePhaseNearlyDone -= OnOutcomePhaseNearlyDone;

        FadeOutComboActivatedUI();
    }

    private void OnOutcomePhaseDone()
    {
        m_OutcomePhase.OnOutcomePhaseDone -= OnOutcomePhaseDone;

        // A finished outcome ends the whole combo without a cancel, so power SFX keep playing.
        StopComboPower(false);
    }
    #endregion

    #region Power selection for combos

    //Called when the combo menu is loaded for the first time
    public IEnumerator InitComboPower()
    {
        // Entry point from the scan slots: EPower values are converted to power data, then passed
        // to the sorting overload.
        List<EPower> powerList = new List<EPower>();
        powerList.Add(m_ScanPower1);
        powerList.Add(m_ScanPower2);
        powerList.Add(m_ScanPower3);
        yield return InitComboPower(powerList);
    }

    public IEnumerator InitComboPower(List<EPower> aPowerList)
    {
        List<GenericPowerData> powerData = new List<GenericPowerData>();
        for (int i = 0; i < aPowerList.Count; i++)
        {
            powerData.Add(EPowerMap.GetPowerData(aPowerList[i]));
        }

        yield return InitComboPower(powerData);
    }

    /// <summary>
    /// Sorting first means the same three powers always give the same phase assignment. Only after
    /// the categories load is the widget screen requested and kept as CombatDamageFX; the `as` cast
    /// leaves it null if the screen is another type.
    /// </summary>
    public IEnumerator InitComboPower(List<GenericPowerData> aPowerList)
    {
        //In order for combos to have a unique name that is not affect by the order in which players scan, we need to sort this list
        List<EPower> result = SortScannedPowerForCombo(aPowerList);

        yield return LoadComboCategories(result);

        BelmeZa.Coroutine<UIScreen> screenLoader = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.ComboChargedFx, null);
        yield return screenLoader.coroutine;
        m_ComboActivatedUI = screenLoader.Value as CombatDamageFX;
    }

    /// <summary>
    /// Reads exactly three entries: entry 0 supplies the conjuration phase of its category, entry 1
    /// the behavior phase and entry 2 the outcome phase. Each RData is loaded, its target is kept,
    /// and the RData is then disposed.
    /// </summary>
    private IEnumerator LoadComboCategories(List<EPower> aPowerList)
    {
        RData rDataCategory1 = EComboCategoryMap.GetValue(PowerUtil.GetPowerData(aPowerList[0]).m_Category);
        RData rDataCategory2 = EComboCategoryMap.GetValue(PowerUtil.GetPowerData(aPowerList[1]).m_Category);
        RData rDataCategory3 = EComboCategoryMap.GetValue(PowerUtil.GetPowerData(aPowerList[2]).m_Category);

        yield return rDataCategory1.Load();
        yield return rDataCategory2.Load();
        yield return rDataCategory3.Load();

        m_Category1 = rDataCategory1.target as ComboCategoryData;
        m_Category2 = rDataCategory2.target as ComboCategoryData;
        m_Category3 = rDataCategory3.target as ComboCategoryData;

        rDataCategory1.Dispose();
        rDataCategory2.Dispose();
        rDataCategory3.Dispose();

        // Load combo phase data
        yield return m_Category1.m_ConjuringPhase.Load();
        yield return m_Category2.m_BehaviorPhase.Load();
        yield return m_Category3.m_OutcomePhase.Load();

        m_ConjurationData = m_Category1.m_ConjuringPhase.target as ConjurationPhaseData;
        m_BehaviorData = m_Category2.m_BehaviorPhase.target as BehaviorPhaseData;
        m_OutcomeData = m_Category3.m_OutcomePhase.target as OutcomePhaseData;

        m_Category1.m_ConjuringPhase.Dispose();
        m_Category2.m_BehaviorPhase.Dispose();
        m_Category3.m_OutcomePhase.Dispose();

        // m_OutcomePhasePower is assigned last, because LoadComboPowersSoundBanks treats it as the
        // sign that loading has finished.
        m_ConjuringPhasePower = PowerUtil.GetPowerData((aPowerList[0]));
        m_BehaviorPhasePower = PowerUtil.GetPowerData((aPowerList[1]));
        m_OutcomePhasePower = PowerUtil.GetPowerData((aPowerList[2]));

        if (OnCategoryPowerUpdated != null)
        {
            OnCategoryPowerUpdated();
        }
    }

    /// <summary>
    /// Keeps the caller's order as the phase order and does not load the widget screen, unlike
    /// InitComboPower.
    /// </summary>
    public IEnumerator InitComboPowerWithoutSort(List<EPower> aPowerList)
    {
        yield return LoadComboCategories(aPowerList);
    }
    #endregion

    /// <summary>
    /// Place both scanned Powers in the order of the GDE Powers.
    /// This allows us having unique combo names without depending on the scan order.
    /// </summary>
    public List<EPower> SortScannedPowerForCombo(List<GenericPowerData> aPowerList)
    {
        // Only the first three entries are used. They are sorted by CollectionID, and the ID sum
        // picks a rotation. With IDs 3, 5 and 7 the sum is 15 and 15 % 3 = 0, so the order stays
        // 3, 5, 7. With IDs 1, 2 and 4 the sum is 7 and 7 % 3 = 1, so the result is 4, 1, 2. The
        // result depends only on which powers are in the list, never on the order they were
        // scanned.
        List<GenericPowerData> powerList;
        powerList = new List<GenericPowerData>() { aPowerList[0], aPowerList[1], aPowerList[2] };
        powerList.Sort((p1, p2) => p1.CollectionID.CompareTo(p2.CollectionID));
        int sum = powerList[0].CollectionID + powerList[1].CollectionID + powerList[2].CollectionID;

        List<EPower> orderedPowerList;
        orderedPowerList = new List<EPower>() { EPower.NONE, EPower.NONE, EPower.NONE };

        orderedPowerList[sum % 3] = powerList[0].PowerID;
        orderedPowerList[(sum + 1) % 3] = powerList[1].PowerID;
        orderedPowerList[(sum + 2) % 3] = powerList[2].PowerID;



        //By doing this the list is an ordered one.
        return orderedPowerList;
    }

    private void HideComboActivatedUI()
    {
        // Safe to call before the widget exists; it does nothing when the reference is null or
        // already hidden.
        if (m_ComboActivatedUI != null && m_ComboActivatedUI.gameObject.activeInHierarchy)
        {
            m_ComboActivatedUI.gameObject.SetActive(false);
        }
    }

    private void FadeOutComboActivatedUI()
    {
        // Unlike HideComboActivatedUI this does not check for null, so it relies on the widget
        // loaded by InitComboPower.
        if (m_ComboActivatedUI.gameObject.activeInHierarchy)
        {
            m_ComboActivatedUI.FadeOut();
        }
    }

    public ReadOnlyCollection<EPower> GetEquippedPowers()
    {
        List<EPower> powers;
        // Builds a new list each call and returns a read-only wrapper, so callers cannot change
        // the slots; the order is unsorted slot order.
        powers = new List<EPower>()
		{
			m_ScanPower1,
			m_ScanPower2,
			m_ScanPower3
		};

        return powers.AsReadOnly();
    }

    #region Soundbanks loading
    public IEnumerator LoadComboPowersSoundBanks()
    {
        // Polls each frame until the outcome phase power is set, which happens last in
        // LoadComboCategories.
        while (MonoSingleton<ComboPowerManager>.Instance.m_OutcomePhasePower == null)
        {
            yield return null;
        }

        // A predefined combo loads one shared VO bundle, while any other combo loads a VO bundle
        // for each phase's category.
        int predefinedIndex = MonoSingleton<ComboPowerManager>.Instance.IsSelectedComboPredifined();

        if (predefinedIndex != -1)
        {
            yield return StartCoroutine(LoadComboPredefinedSoundBanks(m_PredefinedComboName.m_Combos[predefinedIndex].m_PredefinedVO));
        }
        else
        {
            yield return StartCoroutine(LoadComboCategorySoundBanks(MonoSingleton<ComboPowerManager>.Instance.Category1.m_CategoryName, "Conjuration", MonoSingleton<ComboPowerManager>.Instance.ConjuringData.m_SoundBankToLoad));
            yield return StartCoroutine(LoadComboCategorySoundBanks(MonoSingleton<ComboPowerManager>.Instance.Category2.m_CategoryName, "Behavior", MonoSingleton<ComboPowerManager>.Instance.BehaviorData.m_SoundBankToLoad));
            yield return StartCoroutine(LoadComboCategorySoundBanks(MonoSingleton<ComboPowerManager>.Instance.Category3.m_CategoryName, "Outcome", MonoSingleton<ComboPowerManager>.Instance.OutcomeData.m_SoundBankToLoad));
        }
    }

    public void UnloadComboPowersSoundBanks()
    {
        // Nothing has been loaded until the categories exist, so there is nothing to release.
        if (MonoSingleton<ComboPowerManager>.Instance.Category1 == null)
        {
            return;
        }

        int predefinedIndex = MonoSingleton<ComboPowerManager>.Instance.IsSelectedComboPredifined();

        // Mirrors the choice made in LoadComboPowersSoundBanks, so the same bundles are closed
        // that were opened.
        if (predefinedIndex != -1)
        {
            CloseComboPredefinedPowerBundle(m_PredefinedComboName.m_Combos[predefinedIndex].m_PredefinedVO);
        }
        else
        {
            CloseComboPowerBundle(MonoSingleton<ComboPowerManager>.Instance.Category1.m_CategoryName, "Conjuration");
            CloseComboPowerBundle(MonoSingleton<ComboPowerManager>.Instance.Category2.m_CategoryName, "Behavior");
            CloseComboPowerBundle(MonoSingleton<ComboPowerManager>.Instance.Category3.m_CategoryName, "Outcome");
        }

        // Releases every bank recorded by LoadSoundBank, disposes it, then empties the list so a
        // later load starts fresh.
        for (int i = 0; i < m_CategoriesSoundBankLoaded.Count; i++)
        {
            MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_CategoriesSoundBankLoaded[i]);
            m_CategoriesSoundBankLoaded[i].Dispose();
        }

        m_CategoriesSoundBankLoaded.Clear();
    }

    private void CloseComboPowerBundle(string aCategoryName, string aPhaseName)
    {
        // Bundles are opened and closed only when asset bundles are active.
        if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
        {
            MonoSingleton<AssetBundleManager>.Instance.CloseBundle(PowerUtil.GetComboCategoryBundleVOKey(aCategoryName, aPhaseName));
        }
    }

    private IEnumerator LoadComboCategorySoundBanks(string aCategoryName, string aPhaseName, RData aSoundBankToLoad)
    {
        // The bundle must be open before the VO bank inside it is requested.
        if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
        {
            yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle(PowerUtil.GetComboCategoryBundleVOKey(aCategoryName, aPhaseName)));
        }

        // The phase's own SFX bank goes into the power SFX category, which StopComboPower stops on
        // cancel; the VO bank is optional.
        yield return StartCoroutine(MonoSingleton<ComboPowerManager>.Instance.LoadSoundBank(aSoundBankToLoad, SoundCategory.POWER_SFX.ToString()));

        RData soundBankRData = PowerUtil.GetComboCategoryVOSoundBank(aCategoryName, aPhaseName);

        if (!RData.IsNullOrEmpty(soundBankRData))
        {
            yield return StartCoroutine(MonoSingleton<ComboPowerManager>.Instance.LoadSoundBank(soundBankRData, SoundCategory.VO.ToString()));
        }
    }

    private void CloseComboPredefinedPowerBundle(string aPredefinedId)
    {
        if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
        {
            // The key is built from the VO language code at call time, so it must match the
            // language used when the bundle was opened.
            MonoSingleton<AssetBundleManager>.Instance.CloseBundle("ComboPredefined/" + aPredefinedId + "VO" + "/" + LocalizationManager.CurrentLanguageCodeVO);
        }
    }

    private IEnumerator LoadComboPredefinedSoundBanks(string aPredefinedId)
    {
        if (MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive)
        {
            // For an id X and language code fr, the bundle is ComboPredefined/XVO/fr and the bank
            // name is XVO_fr.
            yield return StartCoroutine(MonoSingleton<AssetBundleManager>.Instance.OpenBundle("ComboPredefined/" + aPredefinedId + "VO" + "/" + LocalizationManager.CurrentLanguageCodeVO));
        }

        // All three phases' SFX banks are loaded here, because the predefined path does not go
        // through LoadComboCategorySoundBanks.
        yield return StartCoroutine(MonoSingleton<ComboPowerManager>.Instance.LoadSoundBank(MonoSingleton<ComboPowerManager>.Instance.ConjuringData.m_SoundBankToLoad, SoundCategory.POWER_SFX.ToString()));
        yield return StartCoroutine(MonoSingleton<ComboPowerManager>.Instance.LoadSoundBank(MonoSingleton<ComboPowerManager>.Instance.BehaviorData.m_SoundBankToLoad, SoundCategory.POWER_SFX.ToString()));
        yield return StartCoroutine(MonoSingleton<ComboPowerManager>.Instance.LoadSoundBank(MonoSingleton<ComboPowerManager>.Instance.OutcomeData.m_SoundBankToLoad, SoundCategory.POWER_SFX.ToString()));

        string soundBankVOPath = "ComboPredefined/" + aPredefinedId + "VO";
        string soundBankVOName = aPredefinedId + "VO" + "_" + LocalizationManager.CurrentLanguageCodeVO;
        RData soundBankRData = new RData(soundBankVOPath, soundBankVOName, typeof(GameObject));

        if (RData.IsNullOrEmpty(soundBankRData))
        {
            yield break;
        }

        yield return StartCoroutine(MonoSingleton<ComboPowerManager>.Instance.LoadSoundBank(soundBankRData, SoundCategory.VO.ToString()));
    }

    /// <summary>
    /// Skips empty references and banks the AudioManager already reports as loaded, so each bank is
    /// recorded and loaded once. The RData is added to m_CategoriesSoundBankLoaded before the audio
    /// load, so it is released on unload even if the load is stopped partway.
    /// </summary>
    public IEnumerator LoadSoundBank(RData aSoundBankToLoad, string aCategory)
    {
        if (RData.IsNullOrEmpty(aSoundBankToLoad))
        {
            yield break;
        }


        if (!MonoSingleton<AudioManager>.Instance.IsSoundBankLoaded(aSoundBankToLoad))
        {
            yield return aSoundBankToLoad.Load();
            m_CategoriesSoundBankLoaded.Add(aSoundBankToLoad);
            yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(aSoundBankToLoad, aCategory), null);
            aSoundBankToLoad.Dispose();
        }
    }

    #endregion

    #region Accessors
    public void AddComboPowerDataToPool()
    {
        // The pool is filled once: one instance of each phase FX plus every preload entry at its
        // listed quantity. It needs all three phase data loaded first.
        if (!MonoSingleton<FXManager>.Instance.IsPowerPoolLoaded)
        {
            MonoSingleton<FXManager>.Instance.AddPowerPool(ConjuringData.m_PhaseFX, 1);
            foreach (var item in ConjuringData.m_ToPreload)
                MonoSingleton<FXManager>.Instance.AddPowerPool(item.Object, item.Quantity);

            MonoSingleton<FXManager>.Instance.AddPowerPool(BehaviorData.m_PhaseFX, 1);
            foreach (var item in BehaviorData.m_ToPreload)
                MonoSingleton<FXManager>.Instance.AddPowerPool(item.Object, item.Quantity);

            MonoSingleton<FXManager>.Instance.AddPowerPool(OutcomeData.m_PhaseFX, 1);
            foreach (var item in OutcomeData.m_ToPreload)
                MonoSingleton<FXManager>.Instance.AddPowerPool(item.Object, item.Quantity);
        }
    }
    public ConjurationPhaseData ConjuringData
    {
        get
        {
            return m_ConjurationData;
        }
        
    }
    public BehaviorPhaseData BehaviorData
    {
        get
        {
            return m_BehaviorData;
        }
        
    }
    public float BehaviorRemainingTime
    {
        get
        {
            // Returns 0 when no behavior phase is running.
            return m_BehaviorPhase != null ? m_BehaviorPhase.RemainingTime : 0;
        }
    }
    public OutcomePhaseData OutcomeData
    {
        get
        {
            return m_OutcomeData;
        }
        
    }
    public ComboCategoryData Category1 { get { return m_Category1; } }
    public ComboCategoryData Category2 { get { return m_Category2; } }
    public ComboCategoryData Category3 { get { return m_Category3; } }

    public float RechargeRateSum
    {
        get
        {
            // Returns 0 until all three categories are loaded; after that it is the sum of their
            // recharge rates.
            if (m_Category1 == null || m_Category2 == null || m_Category3 == null)
            {
                return 0.0f;
            }

           return m_Category1.m_RechargeRate +
                  m_Category2.m_RechargeRate +
                  m_Category3.m_RechargeRate;
        }
    }

    public float DurationSum
    {
        get
        {
            // Needs BehaviorData to be loaded; the conjuration part is a fixed constant.
            return (PowerUtil.CONJURATION_DURATION +
                    BehaviorData.m_Duration);
        }

    }

    public bool IsCasting
    {
        get { return m_IsCasting; }
        set { m_IsCasting = value; }
    }

    public float ComboPowerElementModifier
    {
        get
        {
            return m_ComboPowerElementModifier;
        }
        set
        {
            // Clamped to the range 0 to 2: 3.5 is stored as 2 and -1 as 0.
            m_ComboPowerElementModifier = Mathf.Clamp(value, 0, 2.0f);
        }
    }

    public float ShockWaveDamageModifier
    {
        get
        {
            return m_ShockWaveDamageModifier;
        }
        set
        {
            m_ShockWaveDamageModifier = Mathf.Clamp(value, 0, MAX_SHOCK_WAVE_DAMAGE_MODIFIER);
        }
    }

    public bool IsComboPowerActive
    {
        get
        {
            return m_IsComboPowerActive;
        }

        set
        {
            // Repeated assignments of the same value do nothing, so the immunity notice and the
            // finished event fire only on a real change.
            if (m_IsComboPowerActive == value)
            {
                return;
            }

            m_IsComboPowerActive = value;

            MechController mechController = CombatManager.Instance.GetControlledKnight() as MechController;
            if (mechController != null)
            {
                mechController.NotifyImmunityChanged();
            }

            // The finished event fires only on a change to false, never when a combo starts.
            if (!m_IsComboPowerActive &&
                OnComboPowerFinished != null)
            {
                OnComboPowerFinished();
            }
        }
    }
    #endregion

    #region Logic
    //Convenient accessors for tutorial
    public EComboCategory GetConjurationComboCategory
    {
        get
        {
            return Category1.m_Category;
        }
    }

    public EComboCategory GetBehaviorComboCategory
    {
        get
        {
            return Category2.m_Category;
        }
    }

    public EComboCategory GetOutcomeComboCategory
    {
        get
        {
            return Category3.m_Category;
        }
    }

    /// <summary>
    /// Return -1 if not predefined combo
    /// </summary>
    public int IsSelectedComboPredifined()
    {
        List<EPower> powerList;
        powerList = new List<EPower>() {
            m_ConjuringPhasePower.PowerID,
            m_BehaviorPhasePower.PowerID,
            m_OutcomePhasePower.PowerID };

        return IsPredifined(powerList);
    }

    //Check if a combo is predefined
    int IsPredifined(List<EPower> aPower)
    {
        PredefinedCombo comboData;
        int comboCount = m_PredefinedComboName.m_Combos.Count;

        for (int i = 0; i < comboCount; i++)
        {
            comboData = m_PredefinedComboName.m_Combos[i];

            if (aPower.Contains(comboData.m_Id1) &&
                aPower.Contains(comboData.m_Id2) &&
                aPower.Contains(comboData.m_Id3))
            {
                return i;
            }

        }
        return -1;
    }

    public string GetComboName(EPower aPower1, EPower aPower2, EPower aPower3)
    {
        return this.GetComboName(PowerUtil.GetPowerData(aPower1), PowerUtil.GetPowerData(aPower2), PowerUtil.GetPowerData(aPower3));
    }

    /// <summary>
    /// Sorting first gives one name for a set of powers, in any argument order. A predefined match
    /// returns its fixed name; otherwise the name is built from each sorted power's category.
    /// </summary>
    public string GetComboName(GenericPowerData power1, GenericPowerData power2, GenericPowerData power3)
    {
        List<EPower> sortedList = SortScannedPowerForCombo(new List<GenericPowerData>() { power1, power2, power3 });
		
        int predefinedId = IsPredifined(sortedList);

        if(predefinedId != -1)
        {
            return m_PredefinedComboName.m_Combos[predefinedId].m_PredefinedName.Text;
        }

        return this.GetComboNameFromSortedCategories(PowerUtil.GetComboCategoryData(sortedList[0]), PowerUtil.GetComboCategoryData(sortedList[1]), PowerUtil.GetComboCategoryData(sortedList[2]));
    }

    private string GetComboNameFromSortedCategories(ComboCategoryData categ1, ComboCategoryData categ2, ComboCategoryData categ3)
    {
        string gameComboName;

        // The translated template decides where each part goes, so languages can reorder the tags.
        if (!LocalizationManager.TryGetTermTranslation(ComboPowerManager.COMBO_NAME, out gameComboName))
            gameComboName = ComboPowerManager.COMBO_NAME_DEFAULT;

        // Each tag is replaced by the translation of its phase term, built from the category name.
        gameComboName = gameComboName.Replace(CONJURATION_TAG, LocalizationManager.GetTermTranslation(CONJURATION_STRING.Replace("{0}", categ1.m_CategoryName)));
        gameComboName = gameComboName.Replace(BEHAVIOR_TAG, LocalizationManager.GetTermTranslation(BEHAVIOR_STRING.Replace("{0}", categ2.m_CategoryName)));
        gameComboName = gameComboName.Replace(OUTCOME_TAG, LocalizationManager.GetTermTranslation(OUTCOME_STRING.Replace("{0}", categ3.m_CategoryName)));

        return gameComboName;
    }

    #endregion

    /// <summary>
    /// Term keys for each phase part; {0} is replaced by the category name before translation.
    /// </summary>
    private const string CONJURATION_STRING = "2017/ComboCategories/{0}Conjuration";
    private const string BEHAVIOR_STRING = "2017/ComboCategories/{0}Behaviour";
    private const string OUTCOME_STRING = "2017/ComboCategories/{0}Outcome";
}
