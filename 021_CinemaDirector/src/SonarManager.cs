/*
 * Runs the daily sonar hunt for studs on the world map. InitSonarManager configures the sonar, and
 * when the stored day-of-year differs from today it resets the day's counters and zone flags in
 * ProgressionManager; it may also start the delayed tutorial popup. A ready ActivateSonarPulse
 * counts a ping and, if no stud is out and the daily quota is unmet, places one in the nearest
 * uncompleted unlocked zone, then shows a timed hologram and compass. CollectStud grants the stud,
 * saves progress and clears the location so the next pulse can spawn again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using System;

public class SonarManager : MonoBehaviour
{
    public RData m_SonarDataRData;
    public SonarCollectible m_SonarCollectible;
    public Sonar m_Sonar;
    public Zone[] m_CollectibleLocations;
    public List<EScreen> m_NoHandPopupOnThisScreen = new List<EScreen>();

    /// <summary>
    /// Spawn point of the stud currently placed; null means none is out, which lets the next ready
    /// pulse spawn one.
    /// </summary>
    Transform m_CollectibleLocation = null;
    /// <summary>
    /// Seconds left before the hologram and compass are hidden; Update counts it down only while it
    /// is positive.
    /// </summary>
    float m_CompassTimer = 0.0f;
    SonarData m_SonarData = null;
    EStudType m_CurrentStudType;

    /// <summary>
    /// The order must match the weight arrays in SonarData, because GetStudTypeToSpawn casts a
    /// chosen index straight to this enum; the value is also saved as
    /// ProgressionManager.m_StudType.
    /// </summary>
    enum EStudType
    {
        RED,
        BLUE,
        WHITE,
        GREEN,
        YELLOW,
        BRONZE,
        SILVER,
        GOLD
    };

    Coroutine m_ShowTutorialSonarPopup = null;
    Coroutine m_UpdateTutorialSonarPopup = null;
    bool m_IsTutorialSonarActive = false;
    /// <summary>
    /// Keeps UpdateTutorialSonarPopup looping; HideTutorialSonarPopup clears it.
    /// </summary>
    bool m_UpdateSonarCheck = false;
    /// <summary>
    /// Pings since the last collected stud; the count is sent to analytics on collection and then
    /// reset.
    /// </summary>
    int m_PingCountBeforeFindStud = 0;

    //These values need to be updated to match the ones in the Pool Menu in ProgressionManager.
    const int LAST_MISSION_INDEX_ONBOARDING_LAVALAND = 3;
    /// <summary>
    /// Mission orders at or below each value select that region's weight table, and passing each
    /// value raises the daily stud quota by one.
    /// </summary>
    const int LAST_MISSION_INDEX_KNIGHTONIA = 14;
    const int LAST_MISSION_INDEX_AURUMVILLE = 28;
    const int LAST_MISSION_INDEX_WASTELAND = 45;

    #region Sonar

    public void InitSonarManager()
    {
        m_CollectibleLocation = null;
        if (!RData.IsNullOrEmpty(m_SonarDataRData))
        {
            m_SonarData = m_SonarDataRData.target as SonarData;
        }

        if (m_Sonar != null)
        {
            m_Sonar.InitSonar(
                m_SonarData.m_SonarCooldown, 
                m_SonarData.m_SonarSize, 
                m_SonarData.m_SonarDuration
            );
        }

        // A new day-of-year clears the day's spawn count, chosen type and tutorial flag, and
        // reopens every zone for spawning.
        if (MonoSingleton<ProgressionManager>.Instance.m_StudSpawnDay != DateTime.Now.DayOfYear)
        {
            MonoSingleton<ProgressionManager>.Instance.m_StudSpawnDay = DateTime.Now.DayOfYear;
            MonoSingleton<ProgressionManager>.Instance.m_StudSpawned = 0;
            MonoSingleton<ProgressionManager>.Instance.m_StudType = -1;
            MonoSingleton<ProgressionManager>.Instance.m_SonarDailyTutoShown = false;
            for (int i = 0; i < m_CollectibleLocations.Length; i++)
            {
                m_CollectibleLocations[i].SetCompleted(false);
            }
        }

        //If already entered the map after the Onboarding's problems have been resolved and the tuto has not been shown.
        if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep > EOnboardingStep.ExplainSonar
            && !MonoSingleton<ProgressionManager>.Instance.m_SonarDailyTutoShown)
        {
            // The popup appears only after m_TutoNoInputDelay seconds; any sonar pulse before then
            // stops it through HideTutorialSonarPopup.
            m_ShowTutorialSonarPopup = StartCoroutine(ShowTutorialSonarPopup());
        }
    }

    IEnumerator ShowTutorialSonarPopup()
    {
        yield return new WaitForSeconds(m_SonarData.m_TutoNoInputDelay);
        m_UpdateSonarCheck = true;
        m_UpdateTutorialSonarPopup = StartCoroutine(UpdateTutorialSonarPopup());
    }

    /// <summary>
    /// Stops the popup from opening if a Mission Confirm or another popup is open or if the Fortrex is moving, 
    /// even if the No Input timer has run out.
    /// </summary>
    IEnumerator UpdateTutorialSonarPopup()
    {
        // Checked every frame: blocked states hide the popup, otherwise it is shown.
        // m_IsTutorialSonarActive ensures each show or hide call happens once per change.
        while (m_UpdateSonarCheck)
        {
            MissionConfirm lMissionConfirm = MonoSingleton<WorldMapManager>.Instance.WorldMapHud.MissionConfirm;

            //If active, disable the Tutorial Popup.
            if ((lMissionConfirm != null && lMissionConfirm.m_IsMissionConfirmActive) || HasScreenNotAllowed())
            {
                if (m_IsTutorialSonarActive)
                {
                    m_IsTutorialSonarActive = false;
                    MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.TutorialSonarPopup);
                }
            }
            //If the Tutorial Popup should not be hidden but is not open, open it.
            else if (!m_IsTutorialSonarActive && m_UpdateSonarCheck)
            {
                m_IsTutorialSonarActive = true;
                MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.TutorialSonarPopup);
            }
            yield return null;
        }
    }

    bool HasScreenNotAllowed()
    {
        // Any listed screen that is currently open blocks the popup, and so does a busy Monstrox.
        for(int lIndex = 0; lIndex < m_NoHandPopupOnThisScreen.Count; ++lIndex)
        {
            if(MonoSingleton<UnityScreenManagerGame>.Instance.GetScreen(m_NoHandPopupOnThisScreen[lIndex]) != null)
            {
                return true;
            }
        }

        return MonoSingleton<WorldMapManager>.Instance.IsMonstroxBusy;
    }

    public void HideTutorialSonarPopup()
    {

        m_UpdateSonarCheck = false;

        if (m_ShowTutorialSonarPopup != null)
        {
            StopCoroutine(m_ShowTutorialSonarPopup);
        }

        if (m_UpdateTutorialSonarPopup != null)
        {
            StopCoroutine(m_UpdateTutorialSonarPopup);
        }

        // This is also called from OnDestroy, when the screen manager may already be gone; the
        // hide is skipped in that case.
        if (MonoSingleton<UnityScreenManagerGame>.IsInstantiated)
        {
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.TutorialSonarPopup);
        }
    }

    void SpawnCollectible()
    {
        // -1 means no type has been chosen since the last collection; otherwise the saved type is
        // reused, so a reload keeps the same stud.
        if(MonoSingleton<ProgressionManager>.Instance.m_StudType == -1)
        {
            m_CurrentStudType = GetStudTypeToSpawn();
            MonoSingleton<ProgressionManager>.Instance.m_StudType = (int)m_CurrentStudType;
        }
        else
        {
            m_CurrentStudType = (EStudType)MonoSingleton<ProgressionManager>.Instance.m_StudType;
        }


        // Picking the zone also marks it completed, so later studs today go to other zones until
        // the daily reset.
        EZone currentUncompletedZone = GetCurrentUncompletedZone();
        Transform randomSpawnPoint = GetRandomSpawnPoint(currentUncompletedZone);
        // With no matching zone entry the stud is not placed and m_CollectibleLocation stays null.
        if (randomSpawnPoint)
        {
            m_CollectibleLocation = randomSpawnPoint;
            m_SonarCollectible.transform.position = m_CollectibleLocation.position;

            //Tuto sonar in Onboarding.
            if (MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep == EOnboardingStep.ExplainSonar)
            {
                // The onboarding step completes only while the sonar tutorial popup is open;
                // otherwise the method returns with the stud already placed.
                if (MonoSingleton<UnityScreenManagerGame>.Instance.GetScreen(EScreen.TutorialSonarPopup) == null) 
                    return;
                MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
                MonoSingleton<WorldMapManager>.Instance.WorldMapHud.SetButtonsInteractability(true);
                MonoSingleton<OnboardingManager>.Instance.CompleteCurrentStep();
            }
        }

    }

    EStudType GetStudTypeToSpawn()
    {
        int[] lStudSpawnChance;

        // Example: a highest completed order of 20 is above 14 but at most 28, so the Aurumville
        // weights are used.
        if(MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder <= LAST_MISSION_INDEX_KNIGHTONIA)
        {
            lStudSpawnChance = m_SonarData.m_KnightoniaSpawnChance;
        }
        else if(MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder <= LAST_MISSION_INDEX_AURUMVILLE)
        {
            lStudSpawnChance = m_SonarData.m_AurumvilleSpawnChance;
        }
        else if(MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder <= LAST_MISSION_INDEX_WASTELAND)
        {
            lStudSpawnChance = m_SonarData.m_WastelandSpawnChance;
        }
        else
        {
            lStudSpawnChance = m_SonarData.m_RocklandSpawnChance;
        }

        int lNumberOfStudType = lStudSpawnChance.Length;
        int lTotalNumberOfWeight = 0;

        for (int lIndex = 0; lIndex < lNumberOfStudType; ++lIndex)
        {
            lTotalNumberOfWeight += lStudSpawnChance[lIndex];
        }

        // Weighted pick: with weights {5, 3, 2} the total is 10 and Random.Range returns 0 to 9. A
        // roll of 6 fails against 5, passes against 5 + 3 = 8, and gives index 1, BLUE.
        int lRandomSeed = UnityEngine.Random.Range(0, lTotalNumberOfWeight);
        // If the loop never breaks, index 0 (RED) is returned.
        int lTypeToSpawn = 0;
        int lMaxNumber = 0;

        for(int lIndex = 0; lIndex < lNumberOfStudType; ++lIndex)
        {
            lMaxNumber += lStudSpawnChance[lIndex];
            if (lRandomSeed < lMaxNumber)
            {
                lTypeToSpawn = lIndex;
                break;
            }
        }

        return (EStudType)lTypeToSpawn;
    }

    void Update()
    {
        // When the timer expires, the hologram is hidden and the sonar compass is removed.
        if (m_CompassTimer > 0.0f)
        {
            m_CompassTimer -= Time.deltaTime;
            if (m_CompassTimer <= 0.0f)
            {
                ActivateCollectibleHolowgram(false);
            }
        }
    }

    public void ActivateSonarPulse(Vector3 aPosition)
    {
        // Any pulse attempt, ready or not, counts as today's tutorial and hides the popup.
        MonoSingleton<ProgressionManager>.Instance.m_SonarDailyTutoShown = true;
        HideTutorialSonarPopup();

        if (m_Sonar.IsReady())
        {
            m_PingCountBeforeFindStud += 1;

            // A stud spawns only when none is out and today's quota is not met.
            if (IsSpawnReady())
            {
                SpawnCollectible();
            }
            m_Sonar.Activate(aPosition);
            MonoSingleton<GameAudioManager>.Instance.Play2DSound("SonarPing_SFX", 1.0f, 0.0f);
            // The hologram and compass show only while the quota is unmet, and they point at
            // m_CollectibleLocation.
            ActivateCollectibleHolowgram(!IsAllStudCollected());
        }
        else
        {
            // A pulse during cooldown shakes the Fortrex camera and plays a refusal sound instead.
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.AddFortrexShake(new CamShake(m_SonarData.m_FortrexShakeDuration, m_SonarData.m_FortrexShakeIntensity, m_SonarData.m_FortrexShakeDamping));
            MonoSingleton<GameAudioManager>.Instance.Play2DSound("NegationButtonClick", 1.0f, 0.0f);
        }
    }

    void ActivateCollectibleHolowgram(bool aActivate)
    {
        m_SonarCollectible.SetHolowgramVisible(aActivate);
        if (aActivate)
        {
            // Showing it again restarts the full duration.
            m_CompassTimer = m_SonarData.m_StudHolowgramDuration;
            if (MonoSingleton<WorldMapManager>.IsInstantiated)
            {
                MonoSingleton<WorldMapManager>.Instance.WorldMapHud.AddCompass(m_CollectibleLocation, Compass.EType.SONAR_STUD);
            }
        }
        else
        {
            if (MonoSingleton<WorldMapManager>.IsInstantiated)
            {
                MonoSingleton<WorldMapManager>.Instance.WorldMapHud.DestroyCompass(Compass.EType.SONAR_STUD);
            }
        }
    }

    public void RevealCollectible()
    {
        // Runs only after InitSonarManager has loaded sonar data and while today's quota is unmet.
        if (m_SonarData && !IsAllStudCollected())
        {
            m_SonarCollectible.RevealCollectible();
        }
    }

    public Color GetStudColor()
    {
        switch (m_CurrentStudType)
        {
            case EStudType.RED:
                return m_SonarData.m_RedColor;

            case EStudType.GREEN:
                return m_SonarData.m_GreenColor;

            case EStudType.BLUE:
                return m_SonarData.m_BlueColor;

            case EStudType.WHITE:
                return m_SonarData.m_WhiteColor;

            case EStudType.YELLOW:
                return m_SonarData.m_YellowColor;

            case EStudType.BRONZE:
                return m_SonarData.m_BronzeColor;

            case EStudType.SILVER:
                return m_SonarData.m_SilverColor;

            case EStudType.GOLD:
                return m_SonarData.m_GoldColor;

            default:
                return m_SonarData.m_RedColor;
        }
    }

    public void CollectStud()
    {
        // Reports how many pings it took, then restarts the count for the next stud.
        AnalyticsManager.ProgressionAnalytics.SonarFoundStud(m_PingCountBeforeFindStud);
        m_PingCountBeforeFindStud = 0;
        switch (m_CurrentStudType)
        {
            // The first five types add power-colour studs and the last three add challenge-rarity
            // studs, one each.
            case EStudType.RED:
                InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.RED, 1);
                break;

            case EStudType.GREEN:
                InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.GREEN, 1);
                break;

            case EStudType.BLUE:
                InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.BLUE, 1);
                break;

            case EStudType.WHITE:
                InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.WHITE, 1);
                break;

            case EStudType.YELLOW:
                InventoryManager.Challenge.AddStudsWithQuantity(EPowerColor.YELLOW, 1);
                break;

            case EStudType.BRONZE:
                InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.BRONZE, 1);
                break;

            case EStudType.SILVER:
                InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.SILVER, 1);
                break;

            case EStudType.GOLD:
                InventoryManager.Challenge.AddStudsWithQuantity(EChallengeRarity.GOLD, 1);
                break;

            default:
                break;
        }

        SaveCollectedStud();

        // The quota check runs after saving, so it includes the stud just collected.
        if (IsAllStudCollected())
        {
            MonoSingleton<ToastManager>.Instance.AddFindAllStudWithSonarToast();
        }
        else
        {
            MonoSingleton<ToastManager>.Instance.AddFindStudWithSonarToast();
        }

    }

    void OnDestroy()
    {
        HideTutorialSonarPopup();
    }

    #endregion

    /// <summary>
    /// Check if a new STUD should spawn.
    /// Also check if all STUDs of the day have been collected and return false in this case. 
    /// If so, display the corresponding Toast.
    /// </summary>
    bool IsSpawnReady()
    {
        bool lIsAllStudCollected = IsAllStudCollected();

        if (lIsAllStudCollected)
        {
            // The all-collected toast is queued on every ready pulse that finds the quota met.
            MonoSingleton<ToastManager>.Instance.AddFindAllStudWithSonarToast();
        }

        return m_CollectibleLocation == null && !lIsAllStudCollected; 
    }

    bool IsAllStudCollected()
    {
        // The daily quota starts at 1 and gains one per threshold passed: order 3 or below gives
        // 1, 4 to 14 gives 2, 15 to 28 gives 3, 29 to 45 gives 4, and above 45 gives 5. It is
        // compared with m_StudSpawned, which counts studs collected today.
        int lNumberOfStudToSpawn = 1;
        int lHighestCompletedMissionOrder = MonoSingleton<ProgressionManager>.Instance.HighestCompletedMissionOrder;

        if (lHighestCompletedMissionOrder > LAST_MISSION_INDEX_ONBOARDING_LAVALAND)
        {
            lNumberOfStudToSpawn += 1;
        }
        if (lHighestCompletedMissionOrder > LAST_MISSION_INDEX_KNIGHTONIA)
        {
            lNumberOfStudToSpawn += 1;
        }
        if(lHighestCompletedMissionOrder > LAST_MISSION_INDEX_AURUMVILLE)
        {
            lNumberOfStudToSpawn += 1;
        }
        if (lHighestCompletedMissionOrder > LAST_MISSION_INDEX_WASTELAND)
        {
            lNumberOfStudToSpawn += 1;
        }

        return lNumberOfStudToSpawn <= MonoSingleton<ProgressionManager>.Instance.m_StudSpawned;
    }

    void SaveCollectedStud()
    {
        // Stamping today's day keeps InitSonarManager from resetting the count later today. The -1
        // type lets the next spawn roll a new type, and the save persists both values.
        MonoSingleton<ProgressionManager>.Instance.m_StudSpawnDay = DateTime.Now.DayOfYear;
        MonoSingleton<ProgressionManager>.Instance.m_StudSpawned += 1;
        MonoSingleton<ProgressionManager>.Instance.m_StudType = -1;
        MonoSingleton<SaveManager>.Instance.SaveGameData(null, true);

        // Clearing the location lets IsSpawnReady allow the next spawn.
        m_CollectibleLocation = null;
    }

    EZone GetCurrentUncompletedZone()
    {
        Vector3 lFortrexPosition = MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position;
        // Compares squared distances from the Fortrex to every spawn point of zones not yet
        // completed and keeps the zone of the nearest one. When all zones are completed, the start
        // value Knightonia is used.
        float lClosestDistanceSqr = Mathf.Infinity;
        EZone lClosestTransformZone = EZone.Knightonia;

        for (int lZoneIndex = 0; lZoneIndex < m_CollectibleLocations.Length; lZoneIndex++)
        {
            if (!m_CollectibleLocations[lZoneIndex].IsCompleted())
            {
                for (int lZoneSpawnPoints = 0; lZoneSpawnPoints < m_CollectibleLocations[lZoneIndex].spawnpoint.Length; lZoneSpawnPoints++)
                {
                    float lDistanceSqr = (lFortrexPosition - m_CollectibleLocations[lZoneIndex].spawnpoint[lZoneSpawnPoints].position).sqrMagnitude;
                    if (lDistanceSqr < lClosestDistanceSqr)
                    {
                        lClosestDistanceSqr = lDistanceSqr;
                        lClosestTransformZone = m_CollectibleLocations[lZoneIndex].zone;
                    }
                }
            }
        }

        EZone lValidatedClosestZone = ValidateZoneUnlocked(lClosestTransformZone);

        // Every entry for the chosen zone is marked completed.
        for (int lZoneIndex = 0; lZoneIndex < m_CollectibleLocations.Length; lZoneIndex++)
        {
            if (m_CollectibleLocations[lZoneIndex].zone == lValidatedClosestZone)
            {
                m_CollectibleLocations[lZoneIndex].SetCompleted(true);
            }
        }

        return lValidatedClosestZone;
    }

    EZone ValidateZoneUnlocked(EZone aCurrentZone)
    {
        // A locked zone falls back along Lavaland, Rockland, Wasteland and Aurumville to
        // Knightonia, which is returned without an unlock check. Example: with Lavaland and
        // Rockland locked and Wasteland unlocked, the result is Wasteland.
        if(!MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(aCurrentZone))
        {
            switch (aCurrentZone)
            {
                case EZone.Lavaland:
                    return ValidateZoneUnlocked(EZone.Rockland);

                case EZone.Rockland:
                    return ValidateZoneUnlocked(EZone.Wasteland);

                case EZone.Wasteland:
                    return ValidateZoneUnlocked(EZone.Aurumville);

                case EZone.Aurumville:
                    return EZone.Knightonia;

                default:
                    return EZone.Knightonia;
            }
        }
        else
        {
            return aCurrentZone;
        }
    }

    Transform GetRandomSpawnPoint(EZone aZone)
    {
        for (int lZoneIndex = 0; lZoneIndex < m_CollectibleLocations.Length; lZoneIndex++)
        {
            if (m_CollectibleLocations[lZoneIndex].zone == aZone)
            {

                // The first entry for the zone is used; Random.Range's upper bound is exclusive,
                // so any of its spawn points can be chosen.
                int lRandomSpawnPoint = UnityEngine.Random.Range(0, m_CollectibleLocations[lZoneIndex].spawnpoint.Length);
                return m_CollectibleLocations[lZoneIndex].spawnpoint[lRandomSpawnPoint];
            }
        }
        return null;
    }

    [Serializable]
    public struct Zone
    {
        public EZone zone;
        public Transform[] spawnpoint;
        /// <summary>
        /// This field is private and has no SerializeField, so Unity does not serialize it and it
        /// starts false on each load.
        /// </summary>
        private bool completed;

        public bool IsCompleted()
        {
            return completed;
        }

        /// <summary>
        /// The change sticks because callers index the array directly; a copy taken from a List or
        /// a local variable would change only the copy.
        /// </summary>
        public void SetCompleted(bool aCompleted)
        {
            this.completed = aCompleted;
        }
    }
}
