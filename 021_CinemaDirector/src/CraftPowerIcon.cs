/*
 * Drives one power icon in the crafting and selector screens. It switches the frame sprite, alpha,
 * button state and pooled effects between the states listed in EPowerIconState. SetPower loads the
 * icon. Each SetIs... method then records a state and restyles the icon, and the inSelector flag
 * picks the selector look or the crafting look. The unlock and rescan coroutines play pooled
 * effects and schedule their return to the pool through PoolScanFX, which also raises
 * OnUnlockSequenceFinished. DisplayPowerLevel shows a coloured star with a count of mastered
 * powers of the same colour.
 */
using UnityEngine;
using System;
using System.Collections;
using I2.Loc;
using BelmeZa;
using TMPro;

public class CraftPowerIcon : GenericPowerIcon
{
   // -------------------------------
   // 
   // XXtatic 
   // Enum
   // 
   // -------------------------------

   public enum EPowerIconState
   {
      /// <summary>
      /// Each value is written by the SetIs... method of the same name.
      /// </summary>
      SELECTED = 0,
      CURRENTLY_SELECTED,
      AVAILABLE,
      LOCKED,
      EMPTY,
      UNLOCKED
   };



   // -------------------------------
   // 
   // XXPublic
   // Member
   // Variables
   // 
   // -------------------------------

   public bool inSelector = false;
   /// <summary>
   /// Effect root shown when the icon is equipped in the selector. Child index 3 is flashed on for
   /// half a second by SetEquipFX.
   /// </summary>
   public GameObject EquipFX;
   /// <summary>
   /// Frame effect shown outside the selector. Its child index 1 is hidden half a second after
   /// activation.
   /// </summary>
   public GameObject SelectedFrameFX;
   public ButtonIgloo PowerButton;
   public TextMeshProUGUI m_PowerLevelLabel;
   public ImageIgloo PowerLevelImage;
   /// <summary>
   /// Overwritten by SetSelectedFX with the pooled effect's original layer, so DisableSelectedFX
   /// can put the effect back on that layer.
   /// </summary>
   public int m_DefaultLayer;
   public GameObject m_Star;

   /// <summary>
   /// Last state applied by a SetIs... method. SetIsSelected and SetIsCurrentlySelected read it to
   /// skip repeated work.
   /// </summary>
   public EPowerIconState m_CurrentState;


   // Event
   public event System.Action<EPower> OnPowerSelected;

   /// <summary>
   /// Raised by PoolScanFX once a scan effect has been returned to the pool, after both the unlock
   /// and the rescan animation.
   /// </summary>
   public event System.Action<CraftPowerIcon> OnUnlockSequenceFinished;

   /// <summary>
   /// Raised by DisplayPowerLevelByAnim so a listener can decide when to show the power level.
   /// </summary>
   public event System.Action<CraftPowerIcon> OnDisplayTextByAnim;

   public GameObject m_OutlineShield;

   [SerializeField] private string m_FrameSelectedSprite = null;
   [SerializeField] private string m_FrameCurrentlySelectedSprite = null;
   [SerializeField] private string m_FrameAvailableSelectedSprite = null;
   [SerializeField] private string m_FrameLockedSelectedSprite = null;
   [SerializeField] private string m_FrameEmptySpriteName = null;



   // -------------------------------
   // 
   // XXPrivate
   // Member
   // Variables
   // 
   // -------------------------------
   private PlayingFX m_SelectedFX;

   // False until SetIsSelected has applied its look once, since the default state value is SELECTED
   private bool m_HasAppliedSelected = false;

   //
   // Delay for the 'Power_Scan_Celebration' FX
   //
   private float m_WaitingTimeScanCelebrationFX = 3.0f;
   /// <summary>
   /// Seconds before the rescan star effect is pooled and OnUnlockSequenceFinished fires.
   /// </summary>
   private float m_WaitingTimeRescanStarFX = 3.0f;


   // -------------------------------
   // 
   // Overriden
   // method
   // from
   // GenericPowerIcon
   // 
   // -------------------------------


   //
   // Function to load the Sprite into the CraftPowerIcon
   //
   // aPower: The Power that the CraftPowerIcon will be displaying
   public override void SetPower( EPower aPower, bool aIsComboPower = false, bool aComboUI = false )
   {
      // Always called SetPower from the parent class first
      base.SetPower( aPower );

      // Set Frame sprite to Default just in case
      SetFrameSprite( m_FrameAvailableSelectedSprite );

      // For NONE the frame is reset and the shield is left as it was.
      if (aPower != EPower.NONE)
      { 
         GenericPowerData powerdata = EPowerMap.GetPowerData ( aPower );

         // Forbidden powers get the shield at the same position but turned 180 degrees around Z,
         // so it points the other way.
         if(powerdata.m_IsForbiddenPower)
         {
            m_OutlineShield.transform.localPosition = new Vector3 (0, 125, 0);
            m_OutlineShield.transform.localRotation = Quaternion.Euler (0, 0, 180);
         }
         else
         {
            m_OutlineShield.transform.localPosition = new Vector3 (0, 125, 0);
            m_OutlineShield.transform.localRotation = Quaternion.Euler (0, 0, 0);
         }
      }
   }



   // -------------------------------
   // 
   // XXUnity
   // 
   // -------------------------------
   protected void OnDestroy( )
   {
      // Returns the pooled selected effect before this object goes away, so the effect is not
      // destroyed with its parent frame.
      DisableSelectedFX();

      // Only an icon that was given a sprite is cleared. SetPower(NONE) also resets the frame
      // sprite.
      if( m_Icon.sprite != null )
      {
         // Unload resources
         SetPower( EPower.NONE );
      }

      base.OnDestroy();
   }



   // -------------------------------
   // 
   // XXPublic
   // methods
   // 
   // -------------------------------
   public void OnPowerClick()
   {
      if(OnPowerSelected != null)
      {
         // Passes the power currently held by the icon, as set through SetPower.
         OnPowerSelected( Power );
      }
   }



   public void SetIsSelected()
   {
      if( m_HasAppliedSelected && m_CurrentState == EPowerIconState.SELECTED ) return;

      m_HasAppliedSelected = true;
      m_CurrentState = EPowerIconState.SELECTED;

      SetFrameSprite( m_FrameSelectedSprite );

      // Outside the selector the frame effect is used. Inside the selector the equip effect and
      // the dimmed locked alpha are used.
      if (!inSelector)
      {
         if(SelectedFrameFX != null)
         {
            // A coroutine cannot start on an inactive behaviour, so an inactive icon just turns
            // the frame effect on without the delayed child hide.
            if( isActiveAndEnabled )
            {
               StartCoroutine( ActivateSelectedFrameFX() );
            }
            else
            {
               SelectedFrameFX.SetActive(true);   
            }
         }         

      } else {

         SetEquipFX();
         SetImageAlpha(m_LockedAlpha);
      
      }
         
      // The button stays enabled for raycasts but cannot be clicked while the icon is selected.
      PowerButton.enabled = true;
      PowerButton.interactable = false;
   }

   private IEnumerator ActivateSelectedFrameFX()
   {
      SelectedFrameFX.SetActive(true);

      yield return new WaitForSeconds( 0.5f );
      // Expects at least two children. GetChild(1) throws otherwise.
      GameObject child = SelectedFrameFX.transform.GetChild(1).gameObject;
      child.SetActive( false );

      yield return null;
   }

   public void SetIsCurrentlySelected()
   {
      // Runs before the state check, so a lost effect is recreated even when the state is already
      // CURRENTLY_SELECTED. SetSelectedFX does nothing while an effect exists.
      SetSelectedFX();

      if( m_CurrentState == EPowerIconState.CURRENTLY_SELECTED) return;


      m_CurrentState = EPowerIconState.CURRENTLY_SELECTED;

      SetFrameSprite( m_FrameCurrentlySelectedSprite );

      if (!inSelector)
      {
         SetImageAlpha(m_UnlockedAlpha);
      } else {
         SetImageAlpha(m_LockedAlpha);
      }

      SetEquipFX();

   }

   private void SetSelectedFX()
   {
      // Creates at most one effect per icon. DisableSelectedFX clears the reference so a later
      // call creates a new one.
      if( m_SelectedFX == null )
      {
         // The effect's layer is saved before ChangeLayers moves it to DEFAULT.
         m_SelectedFX = FXManager.Instance.PlayFX( EFX.UI_POWER_ACTIVE, Vector3.zero, Vector3.zero, 0f, "UISpecific", -1f, false, false );
         m_DefaultLayer = m_SelectedFX.gameObject.layer;
         FXManager.Instance.ChangeLayers( m_SelectedFX.transform, LayerConstants.DEFAULT );

         m_SelectedFX.transform.SetParent( m_Frame.transform );
         m_SelectedFX.transform.localPosition = Vector3.zero;

         // Sits 100 units below the frame centre and is scaled 500 times to match the UI frame's
         // units.
         m_SelectedFX.transform.localPosition = new Vector3(0, -100, 0);
         m_SelectedFX.transform.localScale = new Vector3(500, 500, 500);
      }
   }

   private void SetEquipFX()
   {
      if( EquipFX != null )
      {
         // When this icon is inactive, EquipFX is activated here directly. The coroutine below
         // runs on CoroutineManager because this behaviour cannot host one while inactive.
         if (!isActiveAndEnabled)
         {
            EquipFX.SetActive(true);
         }

         EquipFX.transform.GetChild(3).gameObject.SetActive(true);

         CoroutineManager.Instance.StartCoroutine( ActivateEquipFX() );
      }
   }

   /// <summary>
   /// Shows the equip effect, then after 0.5 s hides child 3 again, leaving the rest of the effect
   /// on.
   /// </summary>
   private IEnumerator ActivateEquipFX()
   {
      EquipFX.SetActive(true);
      yield return new WaitForSeconds( 0.5f );
      GameObject child = EquipFX.transform.GetChild(3).gameObject;
      child.SetActive( false );
   }

   public void DisableSelectedFX()
   {
      // Undoes SetSelectedFX in reverse: it restores the layer, detaches the effect, pools it and
      // resets its scale. Repeat calls do nothing.
      if( m_SelectedFX != null )
      {
         FXManager.Instance.ChangeLayers( m_SelectedFX.transform, m_DefaultLayer );
         m_SelectedFX.transform.SetParent( null );
         m_SelectedFX.AddToPool();
         m_SelectedFX.transform.localScale = Vector3.one;
         m_SelectedFX = null;
      }
   }

   public void SetIsAvailable()
   {
      m_CurrentState = EPowerIconState.AVAILABLE;
      DisableSelectedFX();

      // Only this setter tolerates a missing button. The other setters use PowerButton without a
      // check.
      if( PowerButton != null )
      {
         PowerButton.enabled = true;
         PowerButton.interactable = true;
      }

      if (!inSelector)
      {
         if( SelectedFrameFX != null )
         {
            SelectedFrameFX.SetActive(false);
         }
      } else {

         // Inside the selector the equip effect is switched off, and outside it the frame effect
         // is, mirroring SetIsSelected.
         if (EquipFX != null)
         {
            EquipFX.SetActive(false);
         }

      }

      SetFrameSprite( m_FrameAvailableSelectedSprite );
      SetImageAlpha( m_UnlockedAlpha );
      SetAlphaForEverythingExceptImage( m_UnlockedAlpha );
   }

   public void SetIsLocked(bool aIsFromTutorialButtonDisabler = false )
   {
      m_CurrentState = EPowerIconState.LOCKED;
      DisableSelectedFX();

      SetFrameSprite( m_FrameLockedSelectedSprite );

      // Outside the selector a locked icon cannot be clicked. Inside the selector interactability
      // is left as it was.
      if (!inSelector)
      {
         PowerButton.interactable = false;
      }
      // A tutorial lock disables the button completely. A normal lock keeps it enabled.
      PowerButton.enabled      = !aIsFromTutorialButtonDisabler;

      SetImageAlpha( m_LockedAlpha );
      SetAlphaForEverythingExceptImage( m_LockedAlpha );
   }

   public void SetIsEmpty()
   {
      m_CurrentState = EPowerIconState.EMPTY;

      SetFrameSprite( m_FrameEmptySpriteName );

      PowerButton.interactable = false;

      // Only the image is hidden. Alpha and effects are left as the previous state set them.
      SetImageActive( false );
   }


   public void SetIsUnlocked()
   {
      m_CurrentState = EPowerIconState.UNLOCKED;

      // on craft we have a big icon so make frame invisible
      if (!inSelector)
      {
         SetFrameSprite(m_FrameAvailableSelectedSprite);
      } else {
         // The selector hides the frame object rather than swapping its sprite.
         m_Frame.gameObject.SetActive(false);
      }

      PowerButton.interactable = false;

      SetImageActive( true );
   }

   public void DisplayPowerLevel(bool aForceShowStartCount = false, int aAddStarCount = 0)
   {
      // First hide whatever is there
      HidePowerLevel();

      // A power with no progression record shows no level at all.
      PowerProgression progression = ProgressionManager.PowerProgressionManager.GetProgression(Power);

      if (progression == null)
      {
         return;
      }

      // The star appears for mastered powers, or when forced by the caller, for example during an
      // animation before mastery is saved.
      if (progression.IsPowerMastered || aForceShowStartCount)
      {
         SetVisiblePowerColorImage(PowerUtil.GetPowerData(Power).PowerColor, aAddStarCount);
      }
   }

   /// <summary>
   /// Does not display anything itself. The listener of OnDisplayTextByAnim chooses when to call
   /// DisplayPowerLevel.
   /// </summary>
   public void DisplayPowerLevelByAnim()
   {
      if (OnDisplayTextByAnim != null)
      {
         OnDisplayTextByAnim(this);
      }
   }

   private void SetVisiblePowerColorImage(EPowerColor aEPowerColor, int aAddStarCount)
   {
      var powerData = PowerUtil.GetPowerData(Power);
      // Turns on the whole icon as well as the star image, so a hidden icon becomes visible.
      gameObject.SetActive(true);
      PowerLevelImage.gameObject.SetActive(true);

      PowerLevelImage.ChangeSprite(PowerUtil.GetStarIconLinkageByColor(powerData));
      // The count covers mastered powers of this colour plus the caller's extra. For example, 3
      // mastered plus aAddStarCount 1 shows "4".
      int count = PowerUtil.GetMasteredPowerCountByColor(aEPowerColor, true) + aAddStarCount;

      m_PowerLevelLabel.text = count.ToString();
      ChangeLabelColorMaterial(powerData.PowerColor, m_PowerLevelLabel);
   }

   private void ChangeLabelColorMaterial(EPowerColor aEPowerColor, TextMeshProUGUI aStarLabel)
   {
      PowerColorData powerColorData = EPowerColorMap.GetPowerColorData(aEPowerColor);

      // With no colour data or no label, the label keeps its current font material.
      if (powerColorData != null && aStarLabel != null)
      {
         aStarLabel.fontMaterial = FontConfigManager.Instance.GetLocalizedMaterial(powerColorData.m_TextOutlineMaterial);
      }
   }

   public void HidePowerLevel()
   {
   }

   /// <summary>
   /// Timeline from start: the image is shown dimmed, at 0.5 s the effect and sound play, at 2.5 s
   /// the image reaches full alpha, and at 3.5 s the effect is pooled and OnUnlockSequenceFinished
   /// fires.
   /// </summary>
   public IEnumerator PlayUnlockAnimation()
   {
      // Activate Image first
      SetImageActive(true);

      SetImageAlpha(m_LockedAlpha);

      yield return new WaitForSeconds(0.5f);
      
      // Activate FX
      PlayingFX readyFX = FXManager.Instance.PlayFX( EFX.SCAN_CELEBRATION, Vector3.zero, Vector3.zero, 0f, "UISpecific", -1f, false, false );

      AudioManager.Instance.PlaySound("Scan_SFX");

      // Started before the effect is parented, so the pooling delay counts from when the effect
      // begins to play.
      StartCoroutine( PoolScanFX(m_WaitingTimeScanCelebrationFX, readyFX) );

      readyFX.transform.parent = m_Frame.transform;
      readyFX.transform.localPosition = Vector3.zero;
      readyFX.transform.localScale = Vector3.one;
      readyFX.gameObject.GetComponentInChildren<ScanCelebrationTextureParticleDisplay>()
         .Init(PowerUtil.GetPowerData(this.Power));

      
      yield return new WaitForSeconds(2.0f);

      SetImageAlpha(m_UnlockedAlpha);
   }

   /// <summary>
   /// Shared by the unlock and rescan animations. It pools the given effect after the delay and
   /// then raises OnUnlockSequenceFinished in both cases.
   /// </summary>
   private IEnumerator PoolScanFX(float aWaitingTime, PlayingFX aFX)
   {
      yield return new WaitForSeconds(aWaitingTime);

      if (aFX != null)
      {
         aFX.AddToPool();
         aFX = null;
      }

      // Event to indicate the unlocking sequence has finished
      if (OnUnlockSequenceFinished != null)
      {
         OnUnlockSequenceFinished(this);
      }
   }

   public IEnumerator PlayRescanAnimation()
   {
      // The rescan effect is attached to the star, not the frame, so it plays over the power level
      // display.
      PlayingFX readyFX = FXManager.Instance.PlayFX(EFX.RESCAN_STAR, Vector3.zero, Vector3.zero, 0f, "UISpecific", -1f, false, false);;

      readyFX.gameObject.GetComponentInChildren<RescanStarEffect>().Activate_OnIcon();

      AudioManager.Instance.PlaySound("Rescan_Star_SFX");

      StartCoroutine(PoolScanFX(m_WaitingTimeRescanStarFX, readyFX));

      readyFX.transform.parent = m_Star.transform;
      readyFX.transform.localPosition = Vector3.zero;
      readyFX.transform.localScale = Vector3.one;

      yield return new WaitForSeconds(0.6f);
      // Shows the star only if the power is now mastered, because nothing is forced and no extra
      // count is added.
      DisplayPowerLevel(false, 0);
      
      yield return null;
   }

   private void SetPowerLevelLabelAlpha( float aAlpha )
   {
      // The label's alpha changes only when the star image exists. Each colour's RGB is kept and
      // only alpha is replaced.
      if (PowerLevelImage != null)
      {
         PowerLevelImage.color = new Color(PowerLevelImage.color.r, PowerLevelImage.color.g, PowerLevelImage.color.b, aAlpha);
         if (m_PowerLevelLabel != null)
         {
            m_PowerLevelLabel.color = new Color(m_PowerLevelLabel.color.r, m_PowerLevelLabel.color.g, m_PowerLevelLabel.color.b, aAlpha);
         }
      }
   }

   public void SetAlphaForEverythingExceptImage( float aAlpha )
   {
      SetFrameAlpha( aAlpha );
      SetPowerLevelLabelAlpha( aAlpha );
   }
}
