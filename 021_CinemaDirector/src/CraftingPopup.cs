/*
 * Shows the player's stud counts per colour and per challenge rarity, capped to "99+". For a
 * non-common challenge rarity it prepares a completion moment. The label for that rarity shows one
 * fewer stud, a completion effect waits inactive on that rarity's object, and the back button is
 * locked. Other code then calls ShowChallengeFXCompletion to play the effect and refresh the true
 * counts, and calls UnlockBackButton. Hide closes the screen and then runs the callback from
 * InitInfos.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using I2.Loc;
using TMPro;

public class CraftingPopup : UIScreen
{
   // ===============
   //
   // Grand máximum de matériaux à afficher
   //
   // ===============
   private const int MAX_QUANTITY_SHOWN = 99;
   private const string EXCEEDING_STUDS_SYMBOL = "+";



   // ===========================================
   // Inspector parameter (must remains public)
   // ===========================================

   public TextMeshProUGUI m_TitleLabel;
   public TextMeshProUGUI m_DescriptionLabel;
   public TextMeshProUGUI m_ComingSoonLabel;

   public TextMeshProUGUI m_RedStudsLabel;
   public TextMeshProUGUI m_BlueStudsLabel;
   public TextMeshProUGUI m_GreenStudsLabel;
   public TextMeshProUGUI m_YellowStudsLabel;
   public TextMeshProUGUI m_WhiteStudsLabel;

   public TextMeshProUGUI[] m_RarityStudsLabel;
   public GameObject[] m_RarityGameobject;

   public ButtonIgloo m_BackButtonIgloo;

   /// <summary>
   /// Not read by the code in this class.
   /// </summary>
   public List<EScreen> m_AndroidBackButtonCanceler = new List<EScreen>() { EScreen.Loading };



   // ===========================================
   // Private Member Variables
   // ===========================================

   private EChallengeRarity m_ChallengeRarity = EChallengeRarity.COMMON;
   private GameObject m_FXChallengeCompletion;
   /// <summary>
   /// Called by Hide after the screen is hidden.
   /// </summary>
   private System.Action m_Callback;



   // ===============
   //
   // Textes de ce layout
   //
   // ===============
   private const string TITLE_ID           = "WorkshopPopup/Title";
   private const string DESCRIPTION_ID     = "Crafting/Popup/Desc";
   private const string COMING_SOON_ID     = "Generic/ComingSoon";
   private const string REPLAYMISSION_ID   = "Crafting/ReplayMissions";



   // =============
   //
   // X Methode
   //
   // =============
   public override void InitInfos( object aInfos )
   {
      // Expects an object array with an optional System.Action callback at index 0 and an optional
      // EChallengeRarity at index 1. Missing entries keep the defaults, no callback and COMMON.
      object[] array = (object[])aInfos;

      if( array != null )
      {
         if( array.Length > 0 )
         {
            m_Callback = (System.Action)array[0];
         }

         if( array.Length > 1 )
         {
            m_ChallengeRarity = (EChallengeRarity)array[1];
         }
      }
   }

   void Start()
   {
      LocalizeLabels();
      m_RedStudsLabel.text    = GetStudsText( InventoryManager.Challenge.GetStudsQuantity( EPowerColor.RED ) );
      m_BlueStudsLabel.text   = GetStudsText( InventoryManager.Challenge.GetStudsQuantity( EPowerColor.BLUE ) );
      m_GreenStudsLabel.text  = GetStudsText( InventoryManager.Challenge.GetStudsQuantity( EPowerColor.GREEN ) );
      m_YellowStudsLabel.text = GetStudsText( InventoryManager.Challenge.GetStudsQuantity( EPowerColor.YELLOW ) );
      m_WhiteStudsLabel.text  = GetStudsText( InventoryManager.Challenge.GetStudsQuantity( EPowerColor.WHITE ) );

      // Must run before SetCompletionStudQuantity, which reads the number this writes into the
      // label.
      ResetRarityStudsLabel();

      if( m_ChallengeRarity != EChallengeRarity.COMMON )
      {
         SetCompletionStudQuantity( m_ChallengeRarity );
         SetCompletionFX( m_ChallengeRarity );
         m_BackButtonIgloo.interactable = false;
      }

      InputManager.Instance.RegisterBackButton(OnBackButtonPressed);
   }


   private void ResetRarityStudsLabel()
   {
      // Walks rarity values 0 to 3 and fills the label at the same index, so m_RarityStudsLabel
      // needs at least 4 entries. The COMMON slot is never written.
      for(int i = 0, count = 4; i < count; i++)
      {
         EChallengeRarity rarity = (EChallengeRarity)i;

         if(rarity == EChallengeRarity.COMMON)
         {
            continue;
         }

         m_RarityStudsLabel[i].text = GetStudsText( InventoryManager.Challenge.GetStudsQuantity( rarity ) );
      }
   }




   // ========================
   //
   // Marse en place de FX
   //
   // ========================
   private void SetCompletionFX(EChallengeRarity aChallengeRarity)
   {
      // Indexed by the rarity's integer value, the same as m_RarityStudsLabel.
      var lRarity = m_RarityGameobject[(int)aChallengeRarity];
      Transform rarityTransform = lRarity.transform;
      
      //
      // VFX de complétion
      m_FXChallengeCompletion = FXManager.Instance.PlayFX(
         EFX.CHALLENGE_COMPLETION, Vector3.zero, rarityTransform.position, 0, "Map", -1, false, false
      ).gameObject;

      // 
      // VFX ne devrait pas commencer automatiquement
      m_FXChallengeCompletion.transform.SetParent(rarityTransform);
      // Kept inactive until ShowChallengeFXCompletion turns it on.
      m_FXChallengeCompletion.SetActive(false);

      // 
      // Reset coordinates
      Vector3    lLocalPosition = m_FXChallengeCompletion.transform.localPosition ;
      Vector3    lLocalScale    = m_FXChallengeCompletion.transform.localScale    ;
      Quaternion lLocalRotation = m_FXChallengeCompletion.transform.localRotation ;

      // Zeroes the local offset, rotation and scale so the effect sits exactly on the rarity
      // object after parenting.
      lLocalPosition = Vector3.zero;
      lLocalRotation = Quaternion.identity;
      lLocalScale = Vector3.one;

      m_FXChallengeCompletion.transform.localPosition = lLocalPosition;
      m_FXChallengeCompletion.transform.localRotation = lLocalRotation;
      m_FXChallengeCompletion.transform.localScale    = lLocalScale   ;
   }

   public void ShowChallengeFXCompletion()
   {
      if(m_FXChallengeCompletion == null) return;

      m_FXChallengeCompletion.SetActive(true);

      // Rewrites the labels from the inventory, which replaces the reduced count written in Start.
      ResetRarityStudsLabel();
   }

   public void UnlockBackButton()
   {
      m_BackButtonIgloo.interactable = true;
   }



   // ====================
   //
   // Fonction utilitaire
   //
   // ====================   
   private void SetCompletionStudQuantity( EChallengeRarity aChallengeRarity )
   {
      TextMeshProUGUI studLabel = m_RarityStudsLabel[ (int)aChallengeRarity ];

      string lCurrentText = studLabel.text;

      int lCurrentStudsQuantity;
      // A capped label such as "99+" does not parse, so it is left unchanged.
      if( !int.TryParse( lCurrentText, out lCurrentStudsQuantity ) ) return;

      // Shows one stud fewer than stored, for example "12" becomes "11", until
      // ShowChallengeFXCompletion restores it.
      lCurrentStudsQuantity--;

      studLabel.text = GetStudsText(lCurrentStudsQuantity);
   }

   private string GetStudsText( int a_StudsQuantity )
   {
      // Values up to 99 are shown as they are, and anything larger becomes "99+", for example 150
      // shows "99+". Negative values are not clamped.
      return a_StudsQuantity <= MAX_QUANTITY_SHOWN ? a_StudsQuantity.ToString() : MAX_QUANTITY_SHOWN + EXCEEDING_STUDS_SYMBOL;
   }



   // ============
   // xx Methods
   // ============
   private void OnBackButtonPressed()
   {
      // While the completion sequence holds the back button locked, the back key is refused as
      // well.
      if( !m_BackButtonIgloo.IsInteractable() )
      {
         PopupManagerGame.Instance.ShowForbiddenBackButton();

         return;
      }

      InputManager.Instance.UnregisterBackButton( OnBackButtonPressed );
      Hide();
   }



   private void LocalizeLabels()
   {
      m_TitleLabel.text       = LocalizationManager.GetTermTranslation( TITLE_ID );
      // The description shows the replay missions text.
      m_DescriptionLabel.text = LocalizationManager.GetTermTranslation(REPLAYMISSION_ID);
   }

   public void Hide()
   {
      UnityScreenManagerGame.Instance.HideWidgetScreen( this );

      if(m_Callback != null)
      {
         m_Callback();
      }
   }

   void Destroy()
   {
      InputManager.Instance.UnregisterBackButton(OnBackButtonPressed);
   }

   /// <summary>
   /// Releases the back button registration when the popup is destroyed.
   /// </summary>
   protected override void OnDestroy()
   {
      base.OnDestroy();
      Destroy();
   }
}
