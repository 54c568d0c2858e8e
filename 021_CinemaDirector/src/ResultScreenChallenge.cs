/*
 * Shows whether the current challenge was won or lost after a mission and credits its stud reward.
 * Awake caches the challenge from ChallengeManager. Start picks the labels, loads the challenge
 * icon and reward textures, grants the stud if the challenge was done, logs analytics and starts
 * the intro coroutine. WaitAnimIn then hands off to a win or lose coroutine kept in m_Flow, which
 * a click can cut short. A later click runs the exit tracked by m_AnimOutCoroutine, which reports
 * the first result step done and hides the widget screen.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Class for Physical Blueprint.
/// </summary>
[Serializable]
public class PhysicalBlueprint
{
	public GameObject m_FXOpen;
	public GameObject m_BlueprintGO;
	public Animator m_Animator;

	public ParticleSystem m_BlueprintParticle;
	public ParticleSystem m_BigGlowParticle;
	public ParticleSystem m_PixelsParticle;
	public GameObject m_ExplosionParticle;

	public SkinnedMeshRenderer m_MeshRenderer;
}

/// <summary>
/// Screen showing if the challenge was a success or failed
/// </summary>
public class ResultScreenChallenge : UIScreen
{
	#region Public Members

	public Animator m_ChallengeAnimator;
	public RawImage m_ChallengeIcon;

	public TextMeshProUGUI m_ObjectiveLabel;

	public RawImage m_IconStudReward;
	public RawImage m_IconBlack;
	public GameObject m_IconStud;
	public GameObject m_LabelWin;
	public GameObject m_LabelLose;
	public RawImage m_FlashIconStudReward;
	public GameObject m_ChallengeLabel;
	public GameObject m_RandomMissionLabel;
	public GameObject m_PanelCompleted;
    public GameObject m_PanelAnimation;
	public ButtonIgloo m_SkipButton;
	public Image m_GlobalClickCatcher;
	#endregion

	#region Constant Members

	/// <summary>
	/// Seconds of intro before the win or lose clip. A win reveals the reward icon after 0.23 s and
	/// ends 0.77 s later, so the sequence lasts 2 + 0.23 + 0.77 = 3 s. A loss lasts 2 + 0.5 + 0.2 =
	/// 2.7 s.
	/// </summary>
	private const float ANIM_IN_TIME = 2f;
	private const float ANIM_FAIL_SOUND = 0.5f;
	private const float ANIM_LOSE_TIME = 0.2f;
	private const float ANIM_WIN_1_TIME = 0.23f;
	private const float ANIM_WIN_2_TIME = 0.77f;
	private const float ANIM_OUT_TIME = 1f;

	/// <summary>
	/// Slot {0} takes the upper-cased retina value and {1} takes the stud colour string from
	/// ChallengeManager.
	/// </summary>
	private const string BASE_REWARD_TEXTURE_LINKAGE = "Screens/ResultScreen/Images/{0}/UiIconChallenge{1}_Ui";
	/// <summary>
	/// For common challenges {1} is filled with an empty string, so no colour part appears in the
	/// path.
	/// </summary>
	private const string BASE_FLASH_REWARD_TEXTURE_LINKAGE = "Screens/ResultScreen/Images/{0}/UiIconChallenge{1}FlashFx_Ui";

	#endregion

	#region Private Members

	/// <summary>
	/// Cached in Awake. When it is null, Start skips all icon and label setup and OnDestroy
	/// releases nothing.
	/// </summary>
	private ChallengeData m_CurrentChallenge;

	/// <summary>
	/// Set in Start. It decides whether AddStudToInventory rewards by colour or by rarity, and
	/// whether the flash icon path gets a colour part.
	/// </summary>
	private EChallengeRarity m_ChallengeRarety;

	/// <summary>
	/// Holds the running win or lose coroutine. While it is non-null, a click cuts the reward
	/// animation short instead of leaving.
	/// </summary>
	private Coroutine m_Flow;

	/// <summary>
	/// Set when the exit starts. While it is set, OnClick ignores further clicks.
	/// </summary>
	private Coroutine m_AnimOutCoroutine;
	#endregion

	#region Unity Methods

	/// <summary>
	/// Initialize Screen Infos
	/// </summary>
	/// <param name="a_Infos">Object containing the parameters</param>
	public override void InitInfos( object a_Infos )
	{

	}

	private void Awake()
	{
		// Cached once so that Start and OnDestroy build the texture path from the same challenge
		// object.
		m_CurrentChallenge = MonoSingleton<ChallengeManager>.Instance.CurrentChallenge;
	}

	/// <summary>
	/// OnStart Callback
	/// </summary>
	private void Start()
	{
		//Challenge Object
		if ( m_CurrentChallenge != null )
		{
            // Random missions show their own label and hide both panels. Every other challenge
            // shows the challenge label and both panels.
            if( MonoSingleton<ChallengeManager>.Instance.CurrentChallenge.m_Id == EChallenge.RANDOM_MISSION )
            {
                m_ChallengeLabel.SetActive( false );
                m_RandomMissionLabel.SetActive( true );
				m_PanelCompleted.SetActive( false );
				m_PanelAnimation.SetActive( false );
			}
            else
            {
                m_ChallengeLabel.SetActive( true );
                m_RandomMissionLabel.SetActive( false );
				m_PanelCompleted.SetActive( true );
				m_PanelAnimation.SetActive( true );
			}

            m_ChallengeRarety = MonoSingleton<ChallengeManager>.Instance.GetCurrentChallengeRarity();

            // The stored path carries a {R} placeholder that is replaced by the upper-cased retina
            // value. OnDestroy rebuilds the same key to release the reference taken here.
            string a_TextureLinkage = m_CurrentChallenge.m_TextureLinkage.Replace( "{R}" , MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper() );
            //We unload the already load texture
            if( m_ChallengeIcon.texture != null )
            {
                // A texture already on the icon has its reference released first, so each screen
                // holds a single reference that OnDestroy removes.
                SpriteResourcesManager.InstanceOrCreate.DeleteReference( a_TextureLinkage );
                m_ChallengeIcon.texture = null;
            }
            //We load the texture we want
            m_ChallengeIcon.texture = SpriteResourcesManager.InstanceOrCreate.AddTextureReference( a_TextureLinkage );

            m_ObjectiveLabel.text = ChallengeManager.GetDescription( m_CurrentChallenge );

			// Exactly one of the win and lose labels ends up active.
			m_LabelWin.SetActive( MonoSingleton<ChallengeManager>.Instance.IsChallengeDoneInCurrentMission() );
			m_LabelLose.SetActive( !MonoSingleton<ChallengeManager>.Instance.IsChallengeDoneInCurrentMission() );
			a_TextureLinkage = string.Format( BASE_REWARD_TEXTURE_LINKAGE , MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper() , MonoSingleton<ChallengeManager>.Instance.GetLastStudColorToString() );
			// The previous reward texture is unloaded before the texture for the last stud colour
			// is loaded.
			Resources.UnloadAsset( m_IconStudReward.texture );
            m_IconStudReward.texture = Resources.Load<Texture>( a_TextureLinkage );

			// When IsLastChallengeDone holds for this challenge's unique id, the black icon also
			// shows the reward texture.
			if (MonoSingleton<ChallengeManager>.Instance.IsLastChallengeDone(MonoSingleton<ChallengeManager>.Instance.CurrentChallenge.m_UniqueId))
			{
				m_IconBlack.texture = m_IconStudReward.texture;
			}

			// Common rarity gives an empty colour part, so the flash path ends in
			// UiIconChallengeFlashFx_Ui. Other rarities insert the stud colour.
			string a_ChallengeLevelColorString = m_ChallengeRarety == EChallengeRarity.COMMON ? string.Empty : MonoSingleton<ChallengeManager>.Instance.GetLastStudColorToString();
			a_TextureLinkage = string.Format( BASE_FLASH_REWARD_TEXTURE_LINKAGE , MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper() , a_ChallengeLevelColorString );

            Resources.UnloadAsset( m_FlashIconStudReward.texture );
            m_FlashIconStudReward.texture = Resources.Load<Texture>( a_TextureLinkage );
        }

        //Add Stud to inventory -> execute only once
        if ( MonoSingleton<ChallengeManager>.Instance.IsChallengeDoneInCurrentMission() )
        {
            // This depends only on ChallengeManager reporting the challenge done, not on
            // m_CurrentChallenge being set. It runs once per screen instance, in Start.
            AddStudToInventory();
        }



        // Analytics are logged only for real challenges, never for NONE or random missions.
        if (MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.NONE && MonoSingleton<ChallengeManager>.Instance.CurrentChallengeId != EChallenge.RANDOM_MISSION)
        {
            AnalyticsManager.ProgressionAnalytics.MissionPlayed(MonoSingleton<ChallengeManager>.Instance.GetCurrentMission().name, MonoSingleton<ChallengeManager>.Instance.CurrentChallenge.m_Id, MonoSingleton<ChallengeManager>.Instance.IsChallengeDoneInCurrentMission(), false);
        }

        // The intro coroutine is not stored. During its 2 s wait m_Flow is still null, so a click
        // then goes straight to the exit branch of OnClick.
        StartCoroutine( WaitAnimIn() );

    }

	/// <summary>
	/// Click handler with two stages. While a win or lose coroutine runs, a click stops it and, on
	/// a win, jumps the icons to their final state. Once no flow runs, a click fires the exit
	/// trigger and turns off the click catcher so no further taps arrive.
	/// </summary>
	public void OnClick( BaseEventData aData )
	{
		if ( m_AnimOutCoroutine != null )
			return;

		if( m_Flow != null )
		{
			StopCoroutine( m_Flow );
			m_Flow = null;

			if ( MonoSingleton<ChallengeManager>.Instance.IsChallengeDoneInCurrentMission() )
			{
				m_IconStudReward.gameObject.SetActive( true );
				m_IconStud.gameObject.SetActive( false );
			}
		}
		else
		{
			m_ChallengeAnimator.SetTrigger( "StartAnimOut" );
			m_AnimOutCoroutine = StartCoroutine( WaitAnimOut() );
            m_GlobalClickCatcher.raycastTarget = false;
		}
	}

	/// <summary>
	/// Common challenges give one stud in the challenge's own reward colour. Any other rarity gives
	/// one stud keyed by the rarity itself.
	/// </summary>
	private void AddStudToInventory()
	{
		if ( m_ChallengeRarety == EChallengeRarity.COMMON )
		{
			InventoryManager.Challenge.AddStudsWithQuantity( MonoSingleton<ChallengeManager>.Instance.CurrentChallenge.m_RewardColor, 1, false );
		}
		else
		{
			InventoryManager.Challenge.AddStudsWithQuantity( m_ChallengeRarety , 1, false );
		}
	}

	/// <summary>
	/// OnDestroy CallBack
	/// </summary>
	protected void OnDestroy()
    {
        if ( m_CurrentChallenge == null )
        {
            return;
        }

        // This is the same key built in Start, so the reference added there is the one removed
        // here.
        string a_TextureLinkage = m_CurrentChallenge.m_TextureLinkage.Replace( "{R}" , MonoSingleton<AssetBundleManager>.Instance.CurrentRetinaValue.ToUpper() );
        //We unload the texture
        if( m_ChallengeIcon.texture != null )
        {
            SpriteResourcesManager.Instance.DeleteReference( a_TextureLinkage );
            m_ChallengeIcon.texture = null;
        }
        base.OnDestroy();
    }

	#endregion

	#region Private Methods

	private const string IN_SFX = "ResultScreen_In_SFX";

	/// <summary>
	/// Wait only on animation before showing the reward animation
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitAnimIn()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound( IN_SFX , 1f , 0f , 0f );

		YieldInstruction l_WaitInstruction = new WaitForSeconds( ANIM_IN_TIME );

		yield return l_WaitInstruction;

		if ( MonoSingleton<ChallengeManager>.Instance.IsChallengeDoneInCurrentMission() )
		{
			// The animator trigger and its timing coroutine start together. m_Flow keeps the
			// coroutine so that OnClick can stop it.
			m_ChallengeAnimator.SetTrigger( "StartAnimWin" );
			m_Flow = StartCoroutine( WaitAnimWin() );
		}
		else
		{
			m_ChallengeAnimator.SetTrigger( "StartAnimLose" );
			m_Flow = StartCoroutine( WaitAnimLose() );
		}
	}

	/// <summary>
	/// Wait for success animation before showing all buttons
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitAnimWin()
	{
		YieldInstruction l_WaitFirstDelay = new WaitForSeconds( ANIM_WIN_1_TIME );
		yield return l_WaitFirstDelay;

		// This is the same icon swap that OnClick performs when a win is skipped.
		m_IconStudReward.gameObject.SetActive( true );
		m_IconStud.gameObject.SetActive( false );

		YieldInstruction l_WaitSecondDelay = new WaitForSeconds( ANIM_WIN_2_TIME );
		MonoSingleton<GameAudioManager>.Instance.Play2DSound( ESFX.LootChallenge.ToString() , 1f , 0f );
		yield return l_WaitSecondDelay;

		// Clearing m_Flow lets the next click start the exit.
		m_Flow = null;
    }

	/// <summary>
	/// Wait for failure animation before showing all buttons
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitAnimLose()
	{

        YieldInstruction l_FailSoundDelay = new WaitForSeconds( ANIM_FAIL_SOUND );
		yield return l_FailSoundDelay;

		MonoSingleton<GameAudioManager>.Instance.Play2DSound( ESFX.ChallengeFailedCheck.ToString() , 1f , 0f );

		YieldInstruction l_Delay = new WaitForSeconds( ANIM_LOSE_TIME );
        yield return l_Delay;

        m_Flow = null;
    }

	/// <summary>
	/// Leaves at once without waiting for the exit clip. Any running exit coroutine is stopped so
	/// it does not also report the step. Input is then blocked and the screen is hidden through
	/// ScreenManager.
	/// </summary>
	public void NextButtonClicked()
	{
		if ( m_AnimOutCoroutine != null)
		{
			StopCoroutine( m_AnimOutCoroutine );
		}
        m_GlobalClickCatcher.raycastTarget = false;
        m_SkipButton.interactable = false;
        MonoSingleton<ResultScreenManager>.Instance.OnResultScreenFirstStepDone();
        BelmeZa.ScreenManager.Instance.HideScreen( this );
	}

	/// <summary>
	/// Waits ANIM_OUT_TIME (1 s) for the exit clip, then reports the first result step done and
	/// hides this widget screen.
	/// </summary>
	private IEnumerator WaitAnimOut()
	{
		YieldInstruction l_WaitFirstDelay = new WaitForSeconds( ANIM_OUT_TIME );
		yield return l_WaitFirstDelay;

		MonoSingleton<ResultScreenManager>.Instance.OnResultScreenFirstStepDone();
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen( this );
    }
		
	#endregion
}
