using System;
using System.Collections.Generic;
using System.Linq;
using BelmeZa;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class Part019Tests : IDisposable
{
	readonly int m_Width = Screen.width, m_Height = Screen.height;

	public void Dispose()
	{
		Screen.SetResolution(m_Width, m_Height, true);
		EngineLoop.Reset();
	}

	[Fact]
	public void FactoryBuildsCanvasWithWorkingWidgets()
	{
		Screen.SetResolution(800, 600, true);
		GameObject lRoot = UGuiFactory.CreateBaseCanvas("Cheats", 7);
		Canvas lCanvas = lRoot.GetComponentInChildren<Canvas>();
		Assert.Equal(7, lCanvas.sortingOrder);
		Assert.Equal(LayerMask.NameToLayer("UI"), lCanvas.gameObject.layer);
		Assert.Equal(new[] { lCanvas.GetComponent<GraphicRaycaster>() }, lRoot.AddComponent<UnityBehaviour>().GetBaseRaycasters());

		RectTransform lGuide = UGuiFactory.CreateGuide("Guide", lCanvas.transform);
		UGuiFactory.SnapToAnchorBounds(lGuide, new Vector2(0.5f, 0f), new Vector2(1f, 1f));
		Assert.Equal(new Vector2(400f, 600f), lGuide.rect.size);

		int lClicks = 0;
		Button lButton = UGuiFactory.CreateButtonWithLabel("Ok", "OK", 20, lGuide, null, null);
		UGuiFactory.SnapToAnchorBounds((RectTransform)lButton.transform, Vector2.zero, new Vector2(1f, 0.5f));
		lButton.onClick.AddListener(() => lClicks++);
		Text lLabel = lButton.GetComponentInChildren<Text>();
		Assert.Equal("OK", lLabel.text);
		Assert.Equal(new Vector2(400f, 300f), lLabel.rectTransform.rect.size);

		// The canvas raycaster finds the label on top of the button at their place on screen.
		var lHits = new List<RaycastResult>();
		lRoot.AddComponent<EventSystem>().RaycastAll(new PointerEventData(EventSystem.current) { position = new Vector2(600f, 100f) }, lHits);
		Assert.Equal(new[] { lLabel.gameObject, lButton.gameObject }, lHits.Select(h => h.gameObject));
		ExecuteEvents.Execute(lButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Assert.Equal(1, lClicks);

		ScrollRect lScroll = UGuiFactory.CreateScrollView("View", null, null, lGuide, false, true);
		Assert.Null(lScroll.horizontalScrollbar);
		Assert.Same(lScroll.viewport.GetChild(0), lScroll.content);
		lScroll.content.sizeDelta = new Vector2(0f, 300f);
		lScroll.verticalScrollbar.value = 0.25f;
		Assert.Equal(150f, lScroll.content.anchoredPosition.y, 3);

		Toggle lToggle = UGuiFactory.CreateToggle("Toggle", null, null, lGuide);
		ExecuteEvents.Execute(lToggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Assert.True(lToggle.isOn);
		ExecuteEvents.Execute(lToggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		Assert.False(lToggle.isOn);
		Assert.Equal(0f, lToggle.graphic.canvasRenderer.GetAlpha());

		InputField lInput = UGuiFactory.CreateInputField("Input", 12, null, null, lGuide);
		lInput.text = "abc";
		Assert.Equal("abc", lInput.textComponent.text);
	}

	[Fact]
	public void RenderTextureAndItsImageFollowTheScreenSize()
	{
		Screen.SetResolution(1280, 720, true);
		// The UI camera sees one world unit a pixel; the canvas is drawn by it, 10 units ahead.
		var lUiCamera = new GameObject("UiCamera").AddComponent<Camera>();
		lUiCamera.orthographic = true;
		lUiCamera.orthographicSize = 360f;
		lUiCamera.transform.position = new Vector3(0f, 0f, -10f);
		var lCanvas = new GameObject("Canvas").AddComponent<Canvas>();
		lCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		lCanvas.worldCamera = lUiCamera;
		lCanvas.planeDistance = 10f;

		var lCameraObject = new GameObject("RenderCamera");
		lCameraObject.SetActive(false);
		Camera lRenderCamera = lCameraObject.AddComponent<Camera>();
		RenderTextureFitScreen lFit = lCameraObject.AddComponent<RenderTextureFitScreen>();
		lFit.m_CamRenderTexture = new RenderTexture(256, 256, 16) { format = RenderTextureFormat.ARGBHalf, antiAliasing = 2 };
		lCameraObject.SetActive(true);

		var lImageObject = new GameObject("Image");
		lImageObject.SetActive(false);
		lImageObject.transform.SetParent(lCanvas.transform, false);
		RawImage lImage = lImageObject.AddComponent<RawImage>();
		UGuiFactory.SnapToAnchorBounds(lImage.rectTransform, Vector2.zero, Vector2.one);
		DisplayRenderTexture lDisplay = lImageObject.AddComponent<DisplayRenderTexture>();
		lDisplay.m_CameraTexture = lRenderCamera;
		lDisplay.m_RenderCamera = lUiCamera;
		lImageObject.SetActive(true);

		EngineLoop.Step(1);
		Assert.Equal(2048, lRenderCamera.targetTexture.width);
		Assert.Equal(1024, lRenderCamera.targetTexture.height);
		Assert.Equal(RenderTextureFormat.ARGBHalf, lRenderCamera.targetTexture.format);
		Assert.Equal(2, lRenderCamera.targetTexture.antiAliasing);
		Assert.Same(lRenderCamera.targetTexture, lImage.texture);
		AssertRect(new Rect(0f, 0f, 0.625f, 0.703125f), lRenderCamera.rect);
		AssertRect(new Rect(0f, 0f, 0.625f, 0.703125f), lImage.uvRect);

		Screen.SetResolution(800, 600, true);
		EngineLoop.Step(1);
		Assert.Equal(1024, lRenderCamera.targetTexture.width);
		Assert.Equal(1024, lRenderCamera.targetTexture.height);
		Assert.Same(lRenderCamera.targetTexture, lImage.texture);
		AssertRect(new Rect(0f, 0f, 0.78125f, 0.5859375f), lImage.uvRect);
	}

	private static void AssertRect(Rect aExpected, Rect aActual)
	{
		Assert.Equal(aExpected.x, aActual.x, 3);
		Assert.Equal(aExpected.y, aActual.y, 3);
		Assert.Equal(aExpected.width, aActual.width, 3);
		Assert.Equal(aExpected.height, aActual.height, 3);
	}
}
