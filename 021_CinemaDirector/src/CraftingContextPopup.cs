/*
 * Modal popup that calls a closing callback given through InitInfos. The back button and Hide both
 * close it.
 */
using UnityEngine;
using BelmeZa;

public class CraftingContextPopup : UIScreen
{
   public event System.Action OnPopupClosed;

   public override void InitInfos( object aInfos )
   {
      base.InitInfos(aInfos);

      if( aInfos != null )
      {
         // Replaces any earlier subscribers with the given System.Action, and throws if aInfos is
         // another type.
         OnPopupClosed = (System.Action)aInfos;
      }

   }

   void Start()
   {
      InputManager.Instance.RegisterBackButton(OnBackButtonPressed);
   }

   
   private void OnBackButtonPressed()
   {
      InputManager.Instance.UnregisterBackButton(OnBackButtonPressed);
      Hide();
   }

   public void Hide()
   {
      InputManager.Instance.UnregisterBackButton(OnBackButtonPressed);

      // The callback runs before the screen manager hides the widget.
      if( OnPopupClosed != null )
      {
         OnPopupClosed.Invoke();
      }

      UnityScreenManagerGame.Instance.HideWidgetScreen( this );
   }

   void Destroy()
   {
      InputManager.Instance.UnregisterBackButton(OnBackButtonPressed);
   }
}
