/*
 * Tests atlases split by resolution tier, the shared texture cache behind them, and the image,
 * button and text components that take sprites and colours from them. The constructor resets the
 * engine loop, forces the HD tier and empties the cache, so every test starts with no texture
 * loaded. Texture loads finish over later frames, which is why StepUntil polls a condition frame
 * by frame instead of asserting at once.
 */
using System;
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Part003Tests : IDisposable
{
	public Part003Tests()
	{
		EngineLoop.Reset();
		ResolutionManager.OverrideResolutionIndex(ResolutionIglooConfig.Resolution.HD);
		AtlasMakerCacheManager.Instance.ClearCache();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		ResolutionManager.OverrideResolutionIndex(-1);
	}

	static AtlasIgloo Atlas => Resources.Load<AtlasIgloo>("Atlas/UiAtlas");

	static void StepUntil(Func<bool> aDone)
	{
		// Runs at most 20 frames and stops early once aDone holds. The final assert makes a load
		// that never finishes fail instead of hang.
		for (int i = 0; i < 20 && !aDone(); i++) EngineLoop.Step();
		Assert.True(aDone());
	}

	static AtlasDataController LoadTexture(RData aEntry)
	{
		// The callback is empty, so these tests read Texture directly instead of waiting to be
		// called.
		var lController = new AtlasDataController(() => { });
		lController.LoadTexture(aEntry);
		return lController;
	}

	[Fact]
	public void AtlasEntryPerTierAndSpriteByName()
	{
		AtlasData lSD = Atlas.GetEntry(ResolutionIglooConfig.Resolution.SD).target as AtlasData;
		Assert.Equal("UiAtlas_SD", lSD.name);
		Assert.Equal(16, lSD.FindSpriteData("Icon").m_UVWidth);
		Assert.Null(lSD.FindSpriteData("Missing"));
		// A tier with no entry gives null rather than throwing.
		Assert.Null(Atlas.GetEntry(7));
	}

	[Fact]
	public void CacheLoadsTextureOnceCountsAndUnloadsAtZeroUnlessPersistent()
	{
		RData lEntry = Atlas.GetEntry(ResolutionIglooConfig.Resolution.HD);
		AtlasDataController lFirst = LoadTexture(lEntry);
		// The first load completes asynchronously, so Texture is still null right after the call.
		Assert.Null(lFirst.Texture);
		StepUntil(() => lFirst.Texture != null);
		AtlasDataController lSecond = LoadTexture(lEntry);
		// A second controller on an entry that is already loaded reuses the cached texture.
		Assert.Same(lFirst.Texture, lSecond.Texture);

		lFirst.Release();
		// After one of the two holders releases, the texture stays cached, so a third load has it
		// at once.
		AtlasDataController lThird = LoadTexture(lEntry);
		Assert.NotNull(lThird.Texture);
		lSecond.Release();
		lThird.Release();

		// With all three released the count reached zero and the texture was dropped, so this load
		// starts again from null.
		AtlasDataController lReloaded = LoadTexture(lEntry);
		Assert.Null(lReloaded.Texture);
		StepUntil(() => lReloaded.Texture != null);
		// Once marked persistent, the atlas keeps its texture when its count falls back to zero.
		AtlasMakerCacheManager.CachePersistency.SetPersistent(Atlas);
		lReloaded.Release();
		Assert.NotNull(LoadTexture(lEntry).Texture);
	}

	[Fact]
	public void ImageAndButtonShowTheNamedSpriteAndStateSprites()
	{
		var lGo = new GameObject("Button");
		// Kept inactive until the atlas and sprite names are set, so the components first run with
		// their data in place.
		lGo.SetActive(false);
		var lImage = lGo.AddComponent<ImageIgloo>();
		lImage.m_Atlas = Atlas;
		lImage.m_SpriteName = "Btn";
		var lButton = lGo.AddComponent<ButtonIgloo>();
		lButton.m_Atlas = Atlas;
		lButton.m_HighlightSpriteName = "BtnHighlight";
		lButton.m_PressedSpriteName = "BtnPressed";
		lButton.m_DisabledSpriteName = "BtnDisabled";
		lButton.transition = UGUITransitionState.SpriteSwap;
		lGo.SetActive(true);

		StepUntil(() => lImage.sprite != null && lButton.spriteState.disabledSprite != null);
		Assert.Equal("Btn", lImage.sprite.name);
		Assert.Equal(new Vector4(8, 8, 8, 8), lImage.sprite.border);
		Assert.Equal("BtnPressed", lButton.spriteState.pressedSprite.name);
		lButton.interactable = false;
		Assert.Equal("BtnDisabled", lImage.overrideSprite.name);

		// A known name loads over later frames, while an unknown name clears the sprite at once.
		lImage.ChangeSprite("Icon");
		StepUntil(() => lImage.sprite.name == "Icon");
		lImage.ChangeSprite("Missing");
		Assert.Null(lImage.sprite);
	}

	[Fact]
	public void TextColorLinkFollowsItsSelectable()
	{
		var lButton = new GameObject("Button").AddComponent<ButtonIgloo>();
		var lLabel = new GameObject("Label");
		lLabel.SetActive(false);
		var lText = lLabel.AddComponent<Text>();
		var lLink = lLabel.AddComponent<TextColorLink>();
		lLink.m_Link = lButton.gameObject;
		lLink.m_UseLinkColors = true;
		lLabel.SetActive(true);

		// With m_UseLinkColors set, the label takes the button's colours: normal at first, then
		// disabled once the button is not interactable.
		Assert.Equal(lButton.colors.normalColor, lText.canvasRenderer.GetColor());
		lButton.interactable = false;
		Assert.Equal(lButton.colors.disabledColor, lText.canvasRenderer.GetColor());
	}

	// Faults mended

	[Fact]
	public void PersistencyMarksOfARecreatedCacheManagerAreHonoured()
	{
		RData lEntry = Atlas.GetEntry(ResolutionIglooConfig.Resolution.HD);
		AtlasDataController lController = LoadTexture(lEntry);
		StepUntil(() => lController.Texture != null);
		lController.Release();
		// Destroying the manager and stepping once lets the destroy finish. Instance then gives a
		// working manager, and a persistent mark set after that must still keep the texture past
		// its last release.
		UnityEngine.Object.Destroy(AtlasMakerCacheManager.Instance.gameObject);
		EngineLoop.Step();

		Assert.NotNull(AtlasMakerCacheManager.Instance);
		lController = LoadTexture(lEntry);
		StepUntil(() => lController.Texture != null);
		AtlasMakerCacheManager.CachePersistency.SetPersistent(Atlas);
		lController.Release();
		Assert.NotNull(LoadTexture(lEntry).Texture);
	}
}
