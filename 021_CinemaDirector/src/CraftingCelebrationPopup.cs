/*
 * Shows the crafted-gem celebration and keeps its confirm button hidden for the first 5 seconds.
 * The gem comes from InitInfos and is passed to CraftingCelebration. Update counts the time once
 * and then reveals the button. The back button is registered in OnEnable and released in
 * OnDisable. Until the confirm button shows, back is refused, and after that back closes the
 * popup.
 */
using UnityEngine;
using BelmeZa;

public class CraftingCelebrationPopup : UIScreen
{
   // ===========================================
   // Inspector parameter (must remains public)
   // ===========================================

   public ButtonIgloo m_ConfirmButtonIgloo = null;
   public CraftingCelebration m_CraftingCelebration = null;



   // ============
   // xx Methods
   // ============

   
   public override void InitInfos(object aInfos)
   {
      // Expects an object array with the crafted Gem at index 0. A null or empty array leaves the
      // celebration uninitialised.
      object[] array = (object[]) aInfos;

      if(array != null
      && array.Length > 0)
      {
         m_CraftedGem = (Gem)array[0];

         m_CraftingCelebration.Init( m_CraftedGem );
      }
   }

   void OnEnable()
   {
      InputManager.Instance.RegisterBackButton(OnBackButtonPressed);
   }

   void OnDisable()
   {
      Destroy();
   }

   void Start()
   {
      // Start runs once per object, so a popup that is re-enabled keeps the button state and timer
      // it had before.
      ResetAnimationVariables();
   }

   #region
   //==================
   // ANIMATION / FX

   private Gem m_CraftedGem;
   private float m_AnimationTime = 0f;
   private bool m_AnimationEventDone = false;
   private const float ANIM_WAITING_TIME = 5f;

   private void ResetAnimationVariables()
   {
      m_AnimationTime = 0;
      SetButtonVisual(false);
      m_AnimationEventDone = false;
   }

   private void Update()
   {
      // Once the button has been shown, Update stops counting.
      if(m_AnimationEventDone) return;

      m_AnimationTime += Time.deltaTime;

      // For example, at about 60 frames per second the button appears on the first frame after 5
      // seconds.
      if(m_AnimationTime > ANIM_WAITING_TIME)
      {
         OnAnimationFinish();
         m_AnimationEventDone = true;
      }
   }

   //
   // change tools button visibility
   private void SetButtonVisual(bool aAnimFinish)
   {
      m_ConfirmButtonIgloo.interactable = aAnimFinish;
      m_ConfirmButtonIgloo.gameObject.SetActive(aAnimFinish);
   }

   //
   // Set tools when animation is over
   private void OnAnimationFinish()
   {
      SetButtonVisual(true);
   }

   #endregion

   public void OnBackButtonPressed()
   {
      // Back is refused until the confirm button is active.
      if(m_ConfirmButtonIgloo == null || !m_ConfirmButtonIgloo.IsActive())
      {
         PopupManagerGame.Instance.ShowForbiddenBackButton();

         return;
      }


      Hide();
   }

   public void Hide()
   {
      UnityScreenManagerGame.Instance.HideWidgetScreen(this);
   }

   /// <summary>
   /// Unity does not call a method named Destroy by itself; OnDisable calls it whenever the popup
   /// is hidden or destroyed.
   /// </summary>
   void Destroy()
   {
      InputManager.Instance.UnregisterBackButton(OnBackButtonPressed);
   }
}
