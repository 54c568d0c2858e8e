/// <summary>
/// States reported by a garage part button's StateUpdated event, in the order of the selectable
/// states.
/// </summary>
public static class GarageScreenPartInteractableButton
{
    public enum ActionState
    {
        NORMAL,
        HIGHLIGHTED,
        PRESS
    }
}
