/// <summary>
/// A blueprint item: a plan for one equipment slot or vehicle part of a knight. It stacks in the
/// inventory up to a cap that each kind of blueprint computes.
/// </summary>
public abstract class Blueprint : Item
{
    private const string UI_TEXTURE_FOLDER = "UI/Blueprints/";

    public EBlueprintType m_BlueprintType;
    public ERarity m_Rarity;
    public string m_FlashSpriteName;

    public Blueprint()
    {
        m_ItemType = EItemType.Blueprint;
    }

    public abstract void UpdateMaxStackSize();

    public abstract string GetUITextureName();

    /// <summary>
    /// Resources path of the blueprint icon texture.
    /// </summary>
    public string UITexturePath
    {
        get { return UI_TEXTURE_FOLDER + GetUITextureName(); }
    }
}
