/*
 * Lists challenge missions grouped by zone in a virtual scroll list, filling it in a coroutine
 * once the list reports ready and then ending the screen transition.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ChallengePopup : UIScreen
{
	private const string LOAD_SCROLL_LIST_COROUTINE = "LoadScrollList";

	public RData m_Zone;

	/// <summary>
	/// Its Ready event starts the fill; OnScrollReady unsubscribes it, so the fill starts only
	/// once.
	/// </summary>
	public VirtualScrollList m_ScrollList;

	public RectTransform m_MaskRectTransform;

	private Coroutine m_LoadScrollListCoroutine;

	private void Awake()
	{
		m_ScrollList.Ready += OnScrollReady;
		MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButtonPressed);
	}

	private void OnBackButtonPressed()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(false);
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
	}

	public override void InitInfos(object aInfos)
	{
		base.InitInfos(aInfos);
	}

	protected void OnDestroy()
	{
		if (m_LoadScrollListCoroutine != null)
		{
			StopCoroutine(m_LoadScrollListCoroutine);
		}
		ResetScrollList();
		MonoSingleton<InputManager>.Instance.UnregisterBackButton(OnBackButtonPressed);
		base.OnDestroy();
	}

	private void OnScrollReady(IVirtualScrollList aScroll)
	{
		// ResetScrollList both empties the list and detaches this handler from Ready.
		ResetScrollList();
		if (m_LoadScrollListCoroutine != null)
		{
			StopCoroutine(m_LoadScrollListCoroutine);
		}
		// Started by name through the constant, which must match the coroutine method's name.
		m_LoadScrollListCoroutine = StartCoroutine(LOAD_SCROLL_LIST_COROUTINE);
	}

	private void ResetScrollList()
	{
		m_ScrollList.Ready -= OnScrollReady;
		while (m_ScrollList.Count > 0)
		{
			m_ScrollList.RemoveItemAt(0);
		}
	}

	private IEnumerator LoadScrollList()
	{
		yield return new WaitForEndOfFrame();
		// The loop below includes this bound, so zone indices 0 through 7 are tried.
		int length = 7;
		List<RData> rDataList = new List<RData>();
		rDataList.Add(m_Zone);
		yield return m_ScrollList.PreloadRData(rDataList);
		Vector2 newSize = Vector2.zero;
		for (int i = 0; i <= length; i++)
		{
			EZoneIndex currentZoneIndex = (EZoneIndex)i;
			List<MissionData> missionDataList = MonoSingleton<ChallengeManager>.Instance.GetMissionDataListByZone(currentZoneIndex);
			// Zones with no missions add no entry.
			if (missionDataList.Count > 0)
			{
				VirtualScrollEntry entry = new VirtualScrollEntry(m_Zone, new ZoneScrollItem.Data(currentZoneIndex, missionDataList[0].m_MissionZone, missionDataList.ToArray(), m_MaskRectTransform.rect.width));
				m_ScrollList.AddItem(entry);
				IVirtualScrollItemMetaData currentItem = m_ScrollList.GetItemAt(m_ScrollList.Count - 1);
				newSize.x = m_MaskRectTransform.rect.width;
				// Each item shrinks by 280 units for every mission below 15; a zone with 12
				// missions loses 3 × 280 = 840 from its height.
				newSize.y = currentItem.Height - 280f * (15 - missionDataList.Count);
				currentItem.UpdateSize(newSize);
				yield return new WaitForEndOfFrame();
			}
		}
		// The screen transition ends only after every zone has been added.
		MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
	}

	public void OnCraftingButtonClicked()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.CraftGemScreen, true, new ScreenInfo(EScreen.CraftGemScreen, new object[1] { false }), true, false, true);
	}

	public void OnConfirmButtonClicked()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(false);
	}
}
