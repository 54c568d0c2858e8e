/// <summary>
/// Adds no members to VirtualScrollList; it only gives the list its own type.
/// </summary>
public class PowerSelectorScroll : BelmeZa.VirtualScrollList
{

}
