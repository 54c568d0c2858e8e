/*
 * Popup describing what a world map zone needs before it can be unlocked: the first required
 * knight type picks the knight portrait, vehicle image and name, and zone art, and
 * ZoneRequirementData.AreRequirementsFulfilled switches between the locked and unlocked buttons
 * and the tip. InitInfos expects an object array with the ZoneRequirementData at index 0 and the
 * ZoneRequirementSpawn at index 1, and registers the back button that OnDestroy unregisters.
 * Unlocking hides the screen, activates the spawn and, when MissionManager exists, unlocks the
 * zone and refreshes vehicle nodes.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

public class ZoneRequirementVehicleScreen : UIScreen
{
    /// <summary>
    /// {0} is replaced by the knight type's enum name, e.g. Lance gives UiPictLance_Ui.
    /// </summary>
    private static string KNIGHT_PORTRAIT_NAME_FORMAT = "UiPict{0}_Ui";
    private static string VEHICLE_PORTRAIT_NAME_FORMAT = "UiVehicle{0}_Ui";
    private const string KNIGHT_PATH_PREFIX = "Combat/UI/Portraits/";
    /// <summary>
    /// {R} is replaced by the upper-cased retina value from AssetBundleManager.
    /// </summary>
    private const string VEHICLE_PATH_PREFIX = "UI_Textures/{R}/";

    public TMPro.TextMeshProUGUI ZoneNameText = null;
    public TMPro.TextMeshProUGUI VehicleName = null;
    public TMPro.TextMeshProUGUI m_TipLabel = null;
    public GameObject VehicleCheckbox = null;
    public RawImage KnightImage = null;
    public RawImage VehicleImage = null;
    public ImageIgloo m_ZoneImage = null;
	public ButtonIgloo UnlockButton = null;
    public GameObject m_OnZoneImageLockIcon = null;
    public GameObject m_UnlockedButton = null;
    public GameObject m_LockedButton = null;

    private ZoneRequirementData ZoneRequirement = null;
    private ZoneRequirementSpawn ZoneRequirementSpawn = null;

    private EKnightType m_KnightType;

    public ZoneRequirementVehicleScreen()
        : base()
    {

    }

	public override void InitInfos(object a_Infos)
    {
        object[] lObjectsArray = (object[])a_Infos;

        ZoneRequirement = lObjectsArray[0] as ZoneRequirementData;
        ZoneRequirementSpawn = lObjectsArray[1] as ZoneRequirementSpawn;

        // The locked state is set first, so when no vehicle is required and UpdateRequirementInfo
        // returns early, the screen stays locked.
        m_OnZoneImageLockIcon.SetActive(true);
        m_UnlockedButton.SetActive(false);
        m_LockedButton.SetActive(true);

        m_TipLabel.gameObject.SetActive(true);

        ZoneNameText.text = ZoneRequirement.m_NameLocID.Text;

        UpdateRequirementInfo();

		base.InitInfos(a_Infos);

        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnClickBack);
    }

    /// <summary>
    /// Closing also re-enables the controls of m_Fortrex on the world map.
    /// </summary>
    public void OnClickBack()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();        
    }

    protected new void OnDestroy()
    {
        // Skips unregistering when no InputManager instance exists.
        if (MonoSingleton<InputManager>.IsInstantiated)
        {
            MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnClickBack);
        }
        base.OnDestroy();
    }

    public void OnClickUnlock()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        ZoneRequirementSpawn.Activate();

        // Each MissionManager call is guarded separately, so either runs only when the manager is
        // instantiated.
        if (MonoSingleton<MissionManager>.IsInstantiated)
        {
            MonoSingleton<MissionManager>.Instance.UnlockVehicleZone();
        }

        if (MonoSingleton<MissionManager>.IsInstantiated)
        {
            MonoSingleton<MissionManager>.Instance.RefreshVehicleNodes();
        }
    }

    public void OnGoToGarage()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.Garage, true);
    }

    private void UpdateRequirementInfo()
    {
        // With no required vehicle, the images, names and buttons keep their earlier state.
        if (ZoneRequirement.VehicleRequired.Count == 0)
        {
            return;
        }

        // Only the first required knight type is shown, even when the list holds more.
        m_KnightType = ZoneRequirement.VehicleRequired[0];
        UpdateKnightRequirement();
        UpdateVehicleRequirement();
        UpdateZoneDisplay();
        bool lAreRequirementsFulfilled = ZoneRequirementData.AreRequirementsFulfilled(ZoneRequirement);
        m_OnZoneImageLockIcon.SetActive(!lAreRequirementsFulfilled);
        m_UnlockedButton.SetActive(lAreRequirementsFulfilled);
        m_LockedButton.SetActive(!lAreRequirementsFulfilled);
        m_TipLabel.gameObject.SetActive(!lAreRequirementsFulfilled);
    }

    private void UpdateKnightRequirement()
    {
        string lTexturePath = GetPortraitSpriteName(m_KnightType);

        // The previously shown texture is released before the new one is loaded from Resources.
        if (KnightImage.texture != null && KnightImage.texture.name != lTexturePath)
        {
            Resources.UnloadAsset(KnightImage.texture);
        }
        KnightImage.texture = Resources.Load<Texture>(lTexturePath);
    }

    private void UpdateVehicleRequirement()
    {
        string lTexturePath = GetVehicleSpriteName(m_KnightType);

        if (VehicleImage.texture != null && VehicleImage.texture.name != lTexturePath)
        {
            Resources.UnloadAsset(VehicleImage.texture);
        }
        VehicleImage.texture = Resources.Load<Texture>(lTexturePath);
        VehiculeData lVehiculeData = MonoSingleton<VehiculeManager>.Instance.GetVehiculeDataByKnightType(m_KnightType);
        if (lVehiculeData != null)
        {
            VehicleName.text = lVehiculeData.m_NameLocID.Text;
        }

        // The checkbox is only ever turned on here, once the vehicle is built.
        if (MonoSingleton<ProgressionManager>.Instance.IsVehicleBuilt(m_KnightType))
        {
            VehicleCheckbox.SetActive(true);
        }
    }

    private void UpdateZoneDisplay()
    {
        // Knightonia is the fallback for any knight type not listed below.
        string lZoneImageName = "Knightonia";
        switch (m_KnightType)
        {
            case EKnightType.Lance:
                lZoneImageName = "Aurumville";
                break;
            case EKnightType.Clay:
                lZoneImageName = "Knightonia";
                break;
            case EKnightType.Macy:
                lZoneImageName = "Wasteland";
                break;
            case EKnightType.Axl:
                lZoneImageName = "Rockland";
                break;
            case EKnightType.Aaron:
                lZoneImageName = "Lavaland";
                break;
        }
        m_ZoneImage.ChangeSprite("UiZone" + lZoneImageName + "_Ui");
    }

    /// <summary>
    /// Example: Lance gives Combat/UI/Portraits/, then the retina value as is, then
    /// /UiPictLance_Ui.
    /// </summary>
    private string GetPortraitSpriteName(EKnightType aSpeaker)
    {
        return KNIGHT_PATH_PREFIX + MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue + "/" + KNIGHT_PORTRAIT_NAME_FORMAT.Replace("{0}", aSpeaker.ToString());
    }

    /// <summary>
    /// Unlike the portrait path, the retina value is upper-cased here: Lance gives UI_Textures/,
    /// the upper-cased retina value, then /UiVehicleLance_Ui.
    /// </summary>
    private string GetVehicleSpriteName(EKnightType aSpeaker)
    {
        return VEHICLE_PATH_PREFIX.Replace("{R}", MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper()) + VEHICLE_PORTRAIT_NAME_FORMAT.Replace("{0}", aSpeaker.ToString());
    }
}
