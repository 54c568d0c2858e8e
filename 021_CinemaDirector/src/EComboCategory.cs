/// <summary>
/// Combo category of a power; the categories themselves come from the EComboCategoryMap asset.
/// </summary>
public enum EComboCategory
{
    None
}
