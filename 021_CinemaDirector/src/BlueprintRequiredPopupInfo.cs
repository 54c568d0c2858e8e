/*
 * Fills a popup that shows the blueprint images needed for either a knight or a vehicle. InitInfos
 * reads an object array holding a bool (knight or vehicle) and a sprite name, sets the localized
 * title and description, then calls both image updaters with opposite flags. One image set is
 * therefore loaded and shown while the other is unloaded and hidden. Each texture path is this
 * prefix with the upper-cased retina value, followed by a part prefix, the sprite name, a part
 * name and a suffix. The back button is set to close at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class BlueprintRequiredPopupInfo : GenericPopupInfo
{
    public const string KNIGHT_BLUEPRINT_TITLE = "Popup/Blueprint/Knight/Title";
    public const string VEHICLE_BLUEPRINT_TITLE = "Popup/Blueprint/Vehicle/Title";
    public const string BLUEPRINT_DESCRIPTION = "Popup/Blueprint/Desc";

    /// <summary>
    /// "{R}" is replaced by AssetBundleManager's CurrentRetinaValue in upper case, so a value of
    /// "hd" gives "Screens/Resultscreen/Images/HD/".
    /// </summary>
    private const string PATH_PREFIX = "Screens/Resultscreen/Images/{R}/";
    private const string BLUEPRINT_TEXTURENAME_KNIGHT_PREFIX = "UiIconBluePrint";
    private const string BLUEPRINT_TEXTURENAME_KNIGHT_SUFFIX = "_Ui";
    private const string BLUEPRINT_TEXTURENAME_VEHICLE_PREFIX = "UiVehicle";
    private const string BLUEPRINT_TEXTURENAME_VEHICLE_SUFFIX = "_Ui";

    /// <summary>
    /// Index i of this array names the texture for m_KnightBlueprints[i], so the order must match
    /// the inspector slots; the updater does nothing if the lengths differ.
    /// </summary>
    private readonly string[] BLUEPRINT_TEXTURENAME_KNIGHT_BODYPARTS = { "Helmet", "Shoulder", "Armor", "Weapon" };
    private readonly string[] BLUEPRINT_TEXTURENAME_VEHICLE_PARTS = { "BluePrint1", "BluePrint2", "BluePrint3" };

    /// <summary>
    /// Image slots assigned in the inspector, one per part name in the matching array.
    /// </summary>
    public RawImage[] m_KnightBlueprints;
    public RawImage[] m_VehicleBlueprints;

    public override void InitInfos(object aInfos)
    {
        object[] rInfos = aInfos as object[];
        if (rInfos == null || rInfos.Length == 0)
        {
            return;
        }
        // rInfos[0] must be a boxed bool and rInfos[1] a string, or these casts throw.
        bool rIsKnight = (bool)rInfos[0];
        Title.text = LocalizationManager.GetTermTranslation(rIsKnight ? KNIGHT_BLUEPRINT_TITLE : VEHICLE_BLUEPRINT_TITLE);
        Description.text = LocalizationManager.GetTermTranslation(BLUEPRINT_DESCRIPTION);
        string rKnightSpriteName = (string)rInfos[1];
        UpdateKnightBlueprints(rIsKnight, rKnightSpriteName);
        // The vehicle images are named from the same sprite name that the knight images use.
        UpdateVehicleBlueprints(!rIsKnight, rKnightSpriteName);

        InitBack(EButtonId.CLOSE);
    }

    private void UpdateKnightBlueprints(bool aIsKnight, string aKnightSpriteName)
    {
        // If the slot count differs from the part count, the images are neither shown nor hidden.
        if (m_KnightBlueprints == null || m_KnightBlueprints.Length != BLUEPRINT_TEXTURENAME_KNIGHT_BODYPARTS.Length)
        {
            return;
        }

        if (aIsKnight)
        {
            string rTextureName;
            string rPath = PATH_PREFIX.Replace("{R}", AssetBundleManager.Instance.CurrentRetinaValue.ToUpper());
            for (int i = m_KnightBlueprints.Length - 1; i >= 0; i--)
            {
                // Example: sprite name "Ab" at i = 0 gives "UiIconBluePrintAbHelmet_Ui".
                rTextureName = BLUEPRINT_TEXTURENAME_KNIGHT_PREFIX + aKnightSpriteName + BLUEPRINT_TEXTURENAME_KNIGHT_BODYPARTS[i] + BLUEPRINT_TEXTURENAME_KNIGHT_SUFFIX;
                // An old texture is unloaded only when it differs from the one about to be loaded,
                // so a matching texture is reused rather than reloaded.
                if (m_KnightBlueprints[i].texture != null && m_KnightBlueprints[i].texture.name != rTextureName)
                {
                    Resources.UnloadAsset(m_KnightBlueprints[i].texture);
                }
                // Resources.Load returns null when nothing exists at the path, which leaves the
                // image empty but still active.
                m_KnightBlueprints[i].texture = Resources.Load<Texture>(rPath + rTextureName);
                m_KnightBlueprints[i].gameObject.SetActive(true);
            }
        }
        else
        {
            // Hiding unloads each assigned texture and deactivates each non-null image, but it
            // leaves the texture reference on the RawImage.
            foreach (RawImage rRawImage in m_KnightBlueprints)
            {
                if (rRawImage != null)
                {
                    if (rRawImage.texture != null)
                    {
                        Resources.UnloadAsset(rRawImage.texture);
                    }
                    rRawImage.gameObject.SetActive(false);
                }
            }
        }
    }

    private void UpdateVehicleBlueprints(bool aIsVehicle, string aKnightSpriteName)
    {
        if (m_VehicleBlueprints == null || m_VehicleBlueprints.Length != BLUEPRINT_TEXTURENAME_VEHICLE_PARTS.Length)
        {
            return;
        }

        if (aIsVehicle)
        {
            string rTextureName;
            string rPath = PATH_PREFIX.Replace("{R}", AssetBundleManager.Instance.CurrentRetinaValue.ToUpper());
            for (int i = m_VehicleBlueprints.Length - 1; i >= 0; i--)
            {
                // Example: sprite name "Ab" at i = 1 gives "UiVehicleAbBluePrint2_Ui".
                rTextureName = BLUEPRINT_TEXTURENAME_VEHICLE_PREFIX + aKnightSpriteName + BLUEPRINT_TEXTURENAME_VEHICLE_PARTS[i] + BLUEPRINT_TEXTURENAME_VEHICLE_SUFFIX;
                if (m_VehicleBlueprints[i].texture != null && m_VehicleBlueprints[i].texture.name != rTextureName)
                {
                    Resources.UnloadAsset(m_VehicleBlueprints[i].texture);
                }
                m_VehicleBlueprints[i].texture = Resources.Load<Texture>(rPath + rTextureName);
                m_VehicleBlueprints[i].gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (RawImage rRawImage in m_VehicleBlueprints)
            {
                if (rRawImage != null)
                {
                    if (rRawImage.texture != null)
                    {
                        Resources.UnloadAsset(rRawImage.texture);
                    }
                    rRawImage.gameObject.SetActive(false);
                }
            }
        }
    }
}
