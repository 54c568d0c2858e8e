/*
 * Plays an Animator-driven cutscene. Awake freezes every child Animator and loads the voice-over
 * sound bank. Only when loading finishes, or is skipped, are the animators resumed, the power HUD
 * hidden and the transition removed. Animation events call PlayEvent, PlayAnim and SetTrigger to
 * drive actors and open dialog. EndCutscene tears down once, then either invokes m_OnCutsceneEnd
 * or returns to the world map. Context-menu helpers rewrite the first event's dialog list.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewCutsceneController : MonoBehaviour
{
	private const string BASE_PATH = "Audio/SoundBanks/VO/CutScene/";

	public Action m_OnCutsceneEnd;

	public bool m_IsCutsceneScene;

	[Header("Cutscene Events")]
	public List<GameObject> m_Actors;

	public List<CutsceneEventYo> m_Events;

	[Header("Audio")]
	public SoundBankVO m_SoundBankVO;

	[Header("Editor Tool")]
	public string m_ChapterNumber = string.Empty;

	public EMusic m_MusicToPlay = EMusic.NONE;

	[Header("For Boss Battles")]
	public bool IsHidingCharacters;

	public bool IsHidingKnightMarker = true;

	public bool IsReapearingBoss = true;

	public bool IsReapearingKnight = true;

	public bool IsUniqueDialog = true;

	[ReadOnly]
	public SoundBankVO m_SoundBankVOToUnload;

	protected Animator mAnimator;

	private Animator[] m_CutsceneAnimators;

	private RData m_AudioBank;

	private string m_CutSceneName;

	/// <summary>
	/// Set once by EndCutscene; after that PlayEvent does nothing, and later EndCutscene calls only
	/// re-enable the power HUD.
	/// </summary>
	private bool m_EndCutsceneCalled;

	private List<DialogTextData> mCurrentDialog;

	/// <summary>
	/// Called by index from animation events, and indices at or past the event count are ignored.
	/// One event may both play a named state on its object and open its dialog.
	/// </summary>
	public void PlayEvent(int aId)
	{
		if (m_Events.Count <= aId)
		{
			return;
		}
		if (!m_EndCutsceneCalled)
		{
			GameObject eventObject = m_Events[aId].m_Object;
			if (m_Events[aId].m_AnimName != string.Empty)
			{
				eventObject.GetComponent<Animator>().Play(m_Events[aId].m_AnimName);
			}
			if (m_Events[aId].m_Dialog.Count > 0)
			{
				mCurrentDialog = m_Events[aId].m_Dialog;
				ShowDialog();
			}
		}
	}

	/// <summary>
	/// The event's int parameter indexes m_Actors and its string parameter names the state to play;
	/// an out-of-range index does nothing.
	/// </summary>
	public void PlayAnim(AnimationEvent aEvent)
	{
		int intParameter = aEvent.intParameter;
		if (m_Actors.Count > intParameter)
		{
			m_Actors[intParameter].GetComponent<Animator>().Play(aEvent.stringParameter);
		}
	}

	/// <summary>
	/// Freezes only this object's own Animator while the dialog popup is visible; OnDialogCompleted
	/// sets its speed back to 1.
	/// </summary>
	public void WaitForDialogEnd()
	{
		DialogPopup dialogPopup = MonoSingleton<DialogManager>.Instance.GetDialogPopup();
		if (dialogPopup != null && dialogPopup.gameObject.activeSelf)
		{
			mAnimator.speed = 0f;
		}
	}

	public void SetTrigger(AnimationEvent aEvent)
	{
		int intParameter = aEvent.intParameter;
		if (m_Actors.Count > intParameter)
		{
			m_Actors[intParameter].GetComponent<Animator>().SetTrigger(aEvent.stringParameter);
		}
	}

	private void Awake()
	{
		mAnimator = GetComponent<Animator>();
		m_CutsceneAnimators = GetComponentsInChildren<Animator>();
		// The animators stay frozen until OnSoundBankLoaded, so no frame plays before the
		// voice-over is available.
		PauseCutscene();
		if (MonoSingleton<InputManager>.IsInstantiated)
		{
			MonoSingleton<InputManager>.Instance.OnBackButtonPressed += BackButtonCallback;
		}
		m_CutSceneName = gameObject.name;
		StartCoroutine(LoadSoundBank());
		ShowCutsceneSkipButton();
		MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_CutSceneBC + m_CutSceneName);
	}

	private void ShowCutsceneSkipButton()
	{
		bool cheatAllowsSkip = ((!MonoSingleton<CheatManagerNex>.IsInstantiated) ? false : MonoSingleton<CheatManagerNex>.Instance.m_CanSkipCustscene);
		// Dedicated cutscene scenes show the skip button only once the mission has been completed
		// more than once; other cutscenes need it completed once. Either way the cheat flag also
		// allows it, and the button calls EndCutscene.
		if (m_IsCutsceneScene)
		{
			if (MonoSingleton<ProgressionManager>.Instance.IsMissionCompletedMoreThanOnce(MonoSingleton<CombatManager>.Instance.MissionData.Id) || cheatAllowsSkip)
			{
				Action skipAction = EndCutscene;
				MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CutsceneSkipButton, skipAction);
			}
		}
		else if (MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(MonoSingleton<CombatManager>.Instance.MissionData.Id) || cheatAllowsSkip)
		{
			Action skipAction = EndCutscene;
			MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CutsceneSkipButton, skipAction);
		}
	}

	private IEnumerator LoadSoundBank()
	{
		m_AudioBank = GetCutSceneVOSoundBank();
		// Without a bank, or without an AudioManager, the loaded callback runs at once, so the
		// cutscene still starts.
		if (!RData.IsNullOrEmpty(m_AudioBank) && MonoSingleton<AudioManager>.IsInstantiated)
		{
			yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(m_AudioBank, SoundCategory.VO.ToString()), OnSoundBankLoaded);
		}
		else
		{
			OnSoundBankLoaded(null);
		}
		if (MonoSingleton<GameAudioManager>.IsInstantiated)
		{
			MonoSingleton<GameAudioManager>.Instance.PlayMusic(m_MusicToPlay, 1f);
		}
	}

	private void HideHud()
	{
		if (MonoSingleton<CombatManager>.Instance != null && MonoSingleton<CombatManager>.Instance.CombatHUD != null)
		{
			MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.gameObject.SetActive(false);
		}
	}

	private void HideTransition()
	{
		if (MonoSingleton<UnityScreenManagerGame>.IsInstantiated)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		}
	}

	protected virtual void ShowDialog()
	{
		MonoSingleton<DialogManager>.Instance.ShowDialog(mCurrentDialog, OnDialogCompleted, null, true, EDialogDirection.Left);
		// Only a lone dialog outside a cutscene scene pauses the animation; in cutscene scenes the
		// timeline keeps running under the dialog.
		if (!m_IsCutsceneScene && IsUniqueDialog)
		{
			WaitForDialogEnd();
		}
	}

	/// <summary>
	/// Resumes the root animator paused by WaitForDialogEnd; for a lone dialog, closing it ends the
	/// whole cutscene.
	/// </summary>
	protected virtual void OnDialogCompleted()
	{
		mAnimator.speed = 1f;
		if (!m_IsCutsceneScene && IsUniqueDialog)
		{
			EndCutscene();
		}
	}

	protected void EndCutscene()
	{
		if (MonoSingleton<CombatManager>.Instance != null && MonoSingleton<CombatManager>.Instance.CombatHUD != null)
		{
			MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.gameObject.SetActive(true);
		}
		if (!m_EndCutsceneCalled)
		{
			mAnimator.Stop();
			MonoSingleton<DialogManager>.Instance.HideDialog();
			m_EndCutsceneCalled = true;
			MonoSingleton<AudioManager>.Instance.StopCategory(SoundCategory.VO.ToString());
			CutsceneSkipButtonScreen cutsceneSkipButtonScreen = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.CutsceneSkipButton).m_Screen) as CutsceneSkipButtonScreen;
			if (cutsceneSkipButtonScreen != null)
			{
				cutsceneSkipButtonScreen.HideCutsceneSkipButton();
			}
			// Unloads both the extra bank and this cutscene's own localized VO bank; OnDestroy
			// separately unloads m_AudioBank.
			if (m_SoundBankVOToUnload.LocalizedSoundBank != null)
			{
				MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBankVOToUnload.LocalizedSoundBank);
			}
			if (m_SoundBankVO.LocalizedSoundBank != null)
			{
				MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_SoundBankVO.LocalizedSoundBank);
			}
			// A caller-supplied end callback replaces the default return to the world map and its
			// music.
			if (m_OnCutsceneEnd != null)
			{
				m_OnCutsceneEnd();
				return;
			}
			MonoSingleton<GameAudioManager>.Instance.PlayMusic(EMusic.InWorldMap, 1f);
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap, true, null, false, false, true);
		}
	}

	/// <summary>
	/// Subclasses can pick a different VO bank; the result is stored in m_AudioBank and is unloaded
	/// later by UnloadSoundBank.
	/// </summary>
	protected virtual RData GetCutSceneVOSoundBank()
	{
		return m_SoundBankVO.LocalizedSoundBank;
	}

	private void OnSoundBankLoaded(SoundBankInfo aLoadedSoundBank)
	{
		PlayCutscene();
		HideHud();
		HideTransition();
	}

	public void UnloadSoundBank()
	{
		if (!RData.IsNullOrEmpty(m_AudioBank))
		{
			MonoSingleton<AudioManager>.Instance.UnloadSoundBank(m_AudioBank);
		}
	}

	private void OnDestroy()
	{
		if (MonoSingleton<InputManager>.IsInstantiated)
		{
			MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= BackButtonCallback;
		}
		UnloadSoundBank();
	}

	private void BackButtonCallback()
	{
		MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
	}

	/// <summary>
	/// GetComponentsInChildren includes this object's own Animator, so the root is paused and
	/// resumed along with the actors.
	/// </summary>
	private void PauseCutscene()
	{
		if (m_CutsceneAnimators != null)
		{
			for (int i = 0; i < m_CutsceneAnimators.Length; i++)
			{
				m_CutsceneAnimators[i].speed = 0f;
			}
		}
	}

	private void PlayCutscene()
	{
		if (m_CutsceneAnimators != null)
		{
			for (int i = 0; i < m_CutsceneAnimators.Length; i++)
			{
				m_CutsceneAnimators[i].speed = 1f;
			}
		}
	}

	[ContextMenu("SetupDialogsFromEvents")]
	public void SetupDialogsFromEvents()
	{
		for (int i = 0; i < m_Events.Count; i++)
		{
			if (m_Events[0].m_Dialog.Count <= i)
			{
				DialogTextData dialogTextData = new DialogTextData();
				dialogTextData.m_LocID = new LocalizationID();
				m_Events[0].m_Dialog.Add(dialogTextData);
			}
			m_Events[0].m_Dialog[i].DialogDirection = m_Events[i].m_Dialog[0].DialogDirection;
			m_Events[0].m_Dialog[i].Speaker = m_Events[i].m_Dialog[0].Speaker;
			m_Events[0].m_Dialog[i].m_LocID.m_TextID = m_Events[i].m_Dialog[0].m_LocID.m_TextID;
			m_Events[0].m_Dialog[i].AudioToPlay = m_Events[i].m_Dialog[0].AudioToPlay;
		}
	}

	[ContextMenu("ApplyEventsNameV2")]
	public void ApplyEventsNameV2()
	{
		for (int i = 0; i < m_Events[0].m_Dialog.Count; i++)
		{
			string textId = m_Events[0].m_Dialog[i].m_LocID.m_TextID;
			textId = textId.Replace("SimpleDialogue/Chapter", string.Empty);
			textId = textId.Substring(3);
			m_Events[0].m_Dialog[i].AudioToPlay = "Chapter_" + m_ChapterNumber + "_" + textId;
		}
	}

	[ContextMenu("ApplyChapters")]
	public void ApplyChapters()
	{
		for (int i = 0; i < m_Events[0].m_Dialog.Count; i++)
		{
			m_Events[0].m_Dialog[i].m_LocID.m_TextID = "SimpleDialogue/Chapter" + m_ChapterNumber + "/";
		}
	}
}
