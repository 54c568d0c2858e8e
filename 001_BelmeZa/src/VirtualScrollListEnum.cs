namespace BelmeZa
{
    /// <summary>
    /// The enums shared by the virtual scroll list parts.
    /// </summary>
    public static class VirtualScrollListEnum
    {
        /// <summary>
        /// Hidden comes first, so a new entry starts hidden.
        /// </summary>
        public enum EScrollItemInfoState { Hidden, Loading, Displayed }

        public enum EFillDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }

        public enum EScrollTo { Top, Bottom, Left, Right, Custom }

        public enum EScrollDirection { Vertical, Horizontal }

        public static bool IsVertical(EFillDirection aFillDirection)
        {
            return aFillDirection == EFillDirection.TopToBottom || aFillDirection == EFillDirection.BottomToTop;
        }
    }
}
