using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The settings of a list and the lookup of its parts by role.
    /// </summary>
    public interface IVirtualScrollListConfig
    {
        T GetBehaviour<T>();
        T ItemContainer<T>();
        T ViewPort<T>();
        T ScrollList<T>();
        T Scroller<T>();
        T Scrollbar<T>();
        T MouseWheelController<T>();

        RectTransform MaskTransform { get; }
        GameObject Mask { get; }
        VirtualScrollListEnum.EFillDirection FillDirection { get; }
        float PaddingBetweenItems { get; }
        float ScrollSpeed { get; }
        bool UseMouseWheel { get; }
        bool UseScrollbar { get; }
        bool AutoHideScrollbar { get; }
        bool AutoScaleHandle { get; }
    }
}
