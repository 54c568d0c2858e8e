/*
 * Tests check that the resolution manager chooses a tier and a reference ratio from the screen
 * height, and that an override picks a tier by its enum value. Dispose restores the starting
 * resolution and clears the override with -1.
 */
using System;
using BelmeZa;
using UnityEngine;
using Xunit;

public class Part018Tests : IDisposable
{
	readonly int m_Width = Screen.width, m_Height = Screen.height;

	public void Dispose()
	{
		Screen.SetResolution(m_Width, m_Height, true);
		ResolutionManager.OverrideResolutionIndex(-1);
		EngineLoop.Reset();
	}

	[Fact]
	public void BestTierAndRatioFollowScreenHeight()
	{
		Screen.SetResolution(1280, 720, true);
		ResolutionManager.OverrideResolutionIndex(-1);
		// A height of 720 gives SD at ratio 0.5; a height of 1536 gives HD at ratio 1.
		Assert.Equal(ResolutionIglooConfig.Resolution.SD, ResolutionManager.BestResolutionIndex);
		Assert.Equal(0.5f, ResolutionManager.CurrentResolutionRefRatio);

		Screen.SetResolution(2048, 1536, true);
		ResolutionManager.OverrideResolutionIndex(-1);
		Assert.Equal(ResolutionIglooConfig.Resolution.HD, ResolutionManager.BestResolutionIndex);
		Assert.Equal(1f, ResolutionManager.CurrentResolutionRefRatio);
	}

	// Faults mended

	[Fact]
	public void OverrideIndexNamesATierNotAListPosition()
	{
		// The config lists SD before HD.
		ResolutionManager.OverrideResolutionIndex(ResolutionIglooConfig.Resolution.HD);
		// HD is returned even though it is not the first entry in the list.
		Assert.Equal("HD", ResolutionManager.BestResolution.m_ResolutionNameInEnum);
		Assert.Equal(1f, ResolutionManager.CurrentResolutionRefRatio);
	}
}
