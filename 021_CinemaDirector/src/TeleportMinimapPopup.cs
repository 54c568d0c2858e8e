/*
 * Fast-travel map popup: it marks the fortrex on the map and, when a waypoint is picked, closes
 * itself and runs a teleport sequence on the CoroutineManager. The sequence fades the fortrex out,
 * plays departure FX, loads the destination zone and waits for it, moves and resets the fortrex,
 * then dissolves it back in. It holds WorldMapManager.IsFastTravelling and the HUD buttons locked
 * until the fortrex is controllable again. The back button is tied to OnClickClose from Start
 * until close or destroy.
 */
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TeleportMinimapPopup : BelmeZa.UIScreen
{
    public event Action OnClickCloseEvent;

    public RectTransform m_MapFrame;
    public WayPointMiniMap[] m_WayPoints;
    public RectTransform m_PlayerIcon;

    private const string TITLE_FAST_TRAVEL = "FastTravel/Title";
    private const string TITLE_KNIGHTONIA_MAP = "WorldMinimap/Title";

    /// <summary>
    /// Pause after the fade-out and again after the departure FX, so a teleport waits at least 2
    /// seconds plus the zone loading time.
    /// </summary>
    private float WAITING_TIME_STEP = 1.0f;
    private string m_SoundAppear = "FastTravel_Fortrex_Appear";
    private string m_SoundDisappear = "FastTravel_Fortrex_Disappear";

    private void Start()
    {
        // Lets the device back button close the popup; it is unregistered in both OnClickClose and
        // OnDestroy.
        BelmeZa.MonoSingleton<InputManager>.Instance.RegisterBackButton(OnClickClose);

        Vector2 playerPos = BelmeZa.MonoSingleton<WorldMapManager>.Instance.Get2DRelativePosBetweenBoundaries(BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.gameObject, EZone.Count);
        // The relative position is scaled as a fraction of the frame: (0.25, 0.5) on an 800 × 600
        // frame gives an anchored position of (200, 300).
        m_PlayerIcon.anchoredPosition = new Vector2(playerPos.x * m_MapFrame.rect.width, playerPos.y * m_MapFrame.rect.height);

        AnalyticsManager.ScreenAnalytics.WorldMinimapEvent("Fast travel node");
    }

    protected void OnDestroy()
    {
        BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnClickClose);
        base.OnDestroy();
    }

    public void OnClickClose()
    {
        // Unregistered here as well, so a close that comes before destruction leaves no stale
        // back-button handler.
        BelmeZa.MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnClickClose);
        if (OnClickCloseEvent != null)
        {
            OnClickCloseEvent();
        }
        BelmeZa.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }

    /// <summary>
    /// Asks each waypoint to set its own interactability; the caller must invoke this after the
    /// popup is shown.
    /// </summary>
    public void InitializedWayPoints()
    {
        for (int i = 0; i < m_WayPoints.Length; i++)
        {
            m_WayPoints[i].SetInteractability();
        }
    }

    public void OnWayPointClick(int aIndex)
    {
        // The popup is closed first and the confirm prompt hidden before the teleport starts, so
        // the map is clear for the sequence.
        OnClickClose();
        BelmeZa.MonoSingleton<WorldMapManager>.Instance.ShowConfirm(false, null);
        TeleportFortrex(m_WayPoints[aIndex].m_RealPositionInWorldMap, m_WayPoints[aIndex].m_Zone);
        AnalyticsManager.ScreenAnalytics.TeleportEvent(m_WayPoints[aIndex].m_Zone);
    }

    private void TeleportFortrex(Vector3 aPos, EZone aZone)
    {
        // The start position is captured now, because the departure FX are played there after the
        // fortrex begins fading.
        Vector3 oldPosition = BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position;
        // The coroutine runs on the CoroutineManager rather than on this popup, which
        // OnWayPointClick has just hidden.
        BelmeZa.MonoSingleton<CoroutineManager>.Instance.StartCoroutine(TeleportationToDestinationFlow(aPos, oldPosition, aZone));
    }

    IEnumerator TeleportationToDestinationFlow(Vector3 aNewPosition, Vector3 aOldPosition, EZone aNewZone)
    {
        // Both flags are cleared only at the very end of the sequence, after the fortrex has
        // finished its dissolve-in.
        BelmeZa.MonoSingleton<WorldMapManager>.Instance.IsFastTravelling = true;
        BelmeZa.MonoSingleton<WorldMapManager>.Instance.WorldMapHud.SetButtonsInteractability(false);
        FortrexController fortrexController = BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex;

        // The zone map manager is told of the new position only if one exists in the scene.
        if (BelmeZa.MonoSingleton<ZoneMapManager>.IsInstantiated)
        {
            BelmeZa.MonoSingleton<ZoneMapManager>.Instance.FortrexTeleport(aNewPosition);
        }

        // launch fort rex
        fortrexController.DisableControls();
        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_SoundAppear);
        fortrexController.FadeVehicule(fortrexController.gameObject, false);
        yield return new WaitForSeconds(WAITING_TIME_STEP);

        // teleportation start
        BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.TELEPORTATION_ACTIVE, aOldPosition, aPoolGroupName: FXManager.MAP_POOL_GROUP_NAME);
        BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.TELEPORTATION_UP, aOldPosition, aPoolGroupName: FXManager.MAP_POOL_GROUP_NAME);
        yield return new WaitForSeconds(WAITING_TIME_STEP);

        // Waits frame by frame until WorldMapManager reports that the zone load has finished.
        BelmeZa.MonoSingleton<WorldMapManager>.Instance.LoadZone(aNewZone);
        while (BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_IsLoadingZone)
        {
            yield return null;
        }

        // teleportation end
        if (BelmeZa.MonoSingleton<WorldMapManager>.IsInstantiated && BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            // Position, waypoint and both rotations are reset so the fortrex arrives upright with
            // no leftover travel target.
            fortrexController.transform.position = aNewPosition;
            fortrexController.ClearWaypoint();
            fortrexController.gameObject.transform.rotation = Quaternion.identity;
            fortrexController.m_VisualParent.rotation = Quaternion.identity;

            // Every node listed for time updates recomputes its distance data from the fortrex's
            // new position.
            for (int i = 0; i < BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_NodeTimeToUpdate.Count; i++)
            {
                BelmeZa.MonoSingleton<WorldMapManager>.Instance.m_NodeTimeToUpdate[i].UpdateDistanceVariables();
            }
        }

        BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.TELEPORTATION_DOWN, aNewPosition, aPoolGroupName: FXManager.MAP_POOL_GROUP_NAME);
        BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(EFX.TELEPORTATION_ACTIVE, aNewPosition, aPoolGroupName: FXManager.MAP_POOL_GROUP_NAME);

        // fort rex close again
        fortrexController.SpawnVehiculeWithDissolve(fortrexController.gameObject);
        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_SoundDisappear);
        // Waits until the fortrex clears m_InTeleportationSequence, so controls return only after
        // the dissolve-in.
        while (fortrexController.m_InTeleportationSequence)
        {
            yield return null;
        }

        fortrexController.EnableControls();
        BelmeZa.MonoSingleton<FXManager>.Instance.PlayParticleEmitters(fortrexController.gameObject);

        BelmeZa.MonoSingleton<WorldMapManager>.Instance.IsFastTravelling = false;
        BelmeZa.MonoSingleton<WorldMapManager>.Instance.WorldMapHud.SetButtonsInteractability(true);
    }
}
