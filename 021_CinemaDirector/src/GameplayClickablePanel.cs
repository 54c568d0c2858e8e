/*
 * Relays pointer down and up from the UI event system as screen positions to subscribers; with
 * none, the event is dropped.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using BelmeZa;

[AddComponentMenu(nameof(EScreen.GameplayClickablePanel) + " Screen", 80)]
public class GameplayClickablePanel : UIScreen
{
    public event Action<Vector2> OnMouseDown;
    public event Action<Vector2> OnMouseUp;

    public void OnClick(BaseEventData aData)
    {
        if (OnMouseDown != null)
        {
            // The data must be PointerEventData or the cast throws.
            OnMouseDown(((PointerEventData)aData).position);
        }
    }

    public void OnClickUp(BaseEventData aData)
    {
        if (OnMouseUp != null)
        {
            OnMouseUp(((PointerEventData)aData).position);
        }
    }
}
