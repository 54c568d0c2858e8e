/*
 * Tests a vertical virtual list that shows many entries with only a few pooled rows, all assembled
 * in code. BuildList wires every component on an inactive root and activates it last. AddEntries
 * adds a batch of entries and then steps the engine loop so layout and pooling run. The read-only
 * helpers report the shown indices, the pooled row count and the container's y. Input reaches the
 * list through ExecuteEvents with one pointer event, and Dispose resets the engine loop so no
 * object or frame state carries into the next test.
 */
using System;
using System.Linq;
using BelmeZa;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class Part001Tests : IDisposable
{
	private static readonly RData s_Row = new RData("VirtualScroll", "Row", typeof(GameObject));

	private VirtualScrollList m_List;
	private RectTransform m_Mask;
	private Transform m_Container;
	private Scrollbar m_Scrollbar;

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	/// A vertical list: mask 200x300 with the container at its top, rows 200x100, four rows kept,
	/// a scrollbar, 50 units a wheel step or a pointer unit of drag.
	private void BuildList()
	{
		var lRoot = new GameObject("List");
		// The root stays inactive while components and references are set, so their start-up code
		// first runs on a complete list when the root is activated at the end.
		lRoot.SetActive(false);
		m_List = lRoot.AddComponent<VirtualScrollList>();
		m_List.m_ScrollSpeed = 50f;
		lRoot.AddComponent<DefaultVirtualScrollListController>();
		lRoot.AddComponent<DefaultPositioningBehaviour>().m_MaxDisplayedItems = 4;
		lRoot.AddComponent<ElasticBoundsClampBehaviour>();
		lRoot.AddComponent<DefaultScrollBehaviour>();
		lRoot.AddComponent<MomentumDragBehaviour>();
		lRoot.AddComponent<VirtualScrollerControllerVertical>();
		m_List.m_Mask = m_Mask = Child(lRoot.transform, "Mask", new Vector2(200f, 300f));
		m_Mask.gameObject.AddComponent<VirtualScrollListViewport>();
		m_Mask.gameObject.AddComponent<MouseWheelController>();
		m_Mask.gameObject.AddComponent<VirtualScrollDragInput>();
		RectTransform lContainer = Child(m_Mask, "Container", Vector2.zero);
		// Anchored and pivoted at its top centre, the container rests with its local y at the
		// mask's top edge, which is the 150 the tests read for the top position.
		lContainer.anchorMin = lContainer.anchorMax = lContainer.pivot = new Vector2(0.5f, 1f);
		lContainer.gameObject.AddComponent<VirtualScrollListItemContainer>();
		m_Container = lContainer;
		m_Scrollbar = Child(lRoot.transform, "Scrollbar", new Vector2(20f, 300f)).gameObject.AddComponent<Scrollbar>();
		m_Scrollbar.direction = Scrollbar.Direction.TopToBottom;
		m_Scrollbar.gameObject.AddComponent<VirtualScrollbar>();
		lRoot.SetActive(true);
	}

	private void AddEntries(int aCount)
	{
		for (int i = 0; i < aCount; i++) m_List.AddItem(new VirtualScrollEntry(s_Row, i));
		EngineLoop.Step(3);
	}

	private static RectTransform Child(Transform aParent, string aName, Vector2 aSize)
	{
		var lRect = new GameObject(aName).AddComponent<RectTransform>();
		lRect.SetParent(aParent, false);
		lRect.sizeDelta = aSize;
		return lRect;
	}

	/// <summary>
	/// Only active rows are counted here, so hidden pooled rows drop out. RowCount passes true to
	/// include them, which is how the tests see the pool stay at four.
	/// </summary>
	private int[] ShownIndices => m_Container.GetComponentsInChildren<VirtualScrollItem>().Select(r => r.MetaData.Index).OrderBy(i => i).ToArray();

	private int RowCount => m_List.GetComponentsInChildren<VirtualScrollItem>(true).Length;

	private float ContainerY => m_Container.localPosition.y;

	private void Send<T>(GameObject aTarget, Vector2 aDelta, ExecuteEvents.EventFunction<T> aEvent) where T : IEventSystemHandler
	{
		// The same vector fills delta and scrollDelta, so one helper serves the drag handlers and
		// the wheel handler.
		ExecuteEvents.Execute(aTarget, new PointerEventData(null) { delta = aDelta, scrollDelta = aDelta }, aEvent);
	}

	[Fact]
	public void ListShowsRecyclesScrollsAndDrivesItsScrollbar()
	{
		BuildList();
		IVirtualScrollList lReady = null;
		// Subscribed before the first step, which is when the test expects Ready to be raised with
		// the list itself.
		m_List.Ready += l => lReady = l;
		EngineLoop.Step(1);
		Assert.Same(m_List, lReady);
		AddEntries(10);
		Assert.Equal(new[] { 0, 1, 2, 3 }, ShownIndices);
		// -150 is the centre of the second 100-high row below the top. Ten rows make 1000 of
		// content in a 300-high mask, hence a scrollbar size of 0.3 and a scroll range of 700.
		Assert.Equal(new Vector3(0f, -150f, 0f), m_List.GetItemAt(1).Target.transform.localPosition);
		Assert.Equal(150f, ContainerY);
		Assert.Equal(0.3f, m_Scrollbar.size, 3);

		// To the bottom: the first rows go back to the pool and show the last entries.
		m_List.GetComponent<VirtualScrollerControllerVertical>().ScrollTo(VirtualScrollListEnum.EScrollTo.Bottom);
		// Bottom is the top position plus the range: 150 + 700 = 850.
		Assert.Equal(850f, ContainerY);
		Assert.Equal(new[] { 6, 7, 8, 9 }, ShownIndices);
		Assert.Equal(4, RowCount);
		Assert.Equal(1f, m_Scrollbar.value, 3);

		// A drag up by 4 units moves 200; released, it glides back, slowing down, to the top bound.
		Send(m_Mask.gameObject, Vector2.zero, ExecuteEvents.beginDragHandler);
		Send(m_Mask.gameObject, new Vector2(0f, -4f), ExecuteEvents.dragHandler);
		Send(m_Mask.gameObject, Vector2.zero, ExecuteEvents.endDragHandler);
		// 4 pointer units times the 50 of m_ScrollSpeed is 200, so the container goes from 850 to
		// 650 before any frame runs.
		Assert.Equal(650f, ContainerY);
		EngineLoop.Step(1);
		float lFirstStep = 650f - ContainerY;
		EngineLoop.Step(1);
		// The second frame's move must be positive yet at least 0.01 smaller than the first, which
		// is what shows the glide is slowing.
		Assert.InRange(650f - lFirstStep - ContainerY, 0.01f, lFirstStep - 0.01f);
		EngineLoop.Step(10);
		Assert.Equal(150f, ContainerY);
		Assert.Equal(0f, m_Scrollbar.value, 3);

		// A wheel step down shows what lies below.
		Send(m_Mask.gameObject, new Vector2(0f, -1f), ExecuteEvents.scrollHandler);
		// One wheel unit times 50 gives 150 + 50 = 200, and 50 of the 700 range is the expected
		// scrollbar value.
		Assert.Equal(200f, ContainerY);
		Assert.Equal(50f / 700f, m_Scrollbar.value, 3);

		while (m_List.Count > 0) m_List.RemoveItemAt(0);
		Assert.Empty(ShownIndices);
		m_List.AddItem(new VirtualScrollEntry(s_Row, "again"));
		Assert.Equal(new[] { 0 }, ShownIndices);
		Assert.Equal(4, RowCount);
	}

	// Faults mended

	[Fact]
	public void ScrollbarDraggedAfterUnchangedHandleMovesTheList()
	{
		// The list sits at its top, so the handle was set to the 0 it already had.
		BuildList();
		EngineLoop.Step(1);
		AddEntries(10);
		// With a 0.3 handle on a 300-high bar the handle can travel 210, so dragging 105 is half
		// way: value 0.5 and container 150 + 0.5 × 700 = 500.
		Send(m_Scrollbar.gameObject, Vector2.zero, ExecuteEvents.beginDragHandler);
		Send(m_Scrollbar.gameObject, new Vector2(0f, -105f), ExecuteEvents.dragHandler);
		Send(m_Scrollbar.gameObject, Vector2.zero, ExecuteEvents.endDragHandler);
		Assert.Equal(0.5f, m_Scrollbar.value, 3);
		Assert.Equal(500f, ContainerY, 3);
	}

	[Fact]
	public void PreloadingARowAlreadyMeasuredEndsWithoutError()
	{
		BuildList();
		EngineLoop.Step(1);
		AddEntries(2);
		int lExceptions = 0;
		// Only exception logs are counted. The handler is removed in finally, so a failing step
		// cannot leave it attached for later tests.
		Application.LogCallback lLog = (m, s, t) => { if (t == LogType.Exception) lExceptions++; };
		Application.logMessageReceived += lLog;
		try
		{
			// Two entries already showed this template, so the preload meets a row that was
			// measured before.
			m_List.PreloadRData(new System.Collections.Generic.List<RData> { s_Row });
			EngineLoop.Step(3);
		}
		finally
		{
			Application.logMessageReceived -= lLog;
		}
		Assert.Equal(0, lExceptions);
	}

	[Fact]
	public void GlideKeepsTheEndOfTheAxisThatStoppedFirst()
	{
		// x must read 25 at time 1 and still 25 at time 2, so an axis that has come to rest must
		// not move again while the other axis goes on.
		DampVector2 lDamping = DampVector2.Start(new Vector2(100f, 100f), 0f, Vector2.zero, new Vector2(25f, 500f));
		Vector2 lValue;
		lDamping.Update(0.25f, out lValue);
		lDamping.Update(1f, out lValue);
		Assert.Equal(25f, lValue.x, 3);
		lDamping.Update(2f, out lValue);
		Assert.Equal(25f, lValue.x, 3);
	}
}
