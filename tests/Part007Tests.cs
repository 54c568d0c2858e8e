/*
 * Checks how `ToAssetBundlePlatform` maps Unity runtime platforms, and that an unmapped one
 * throws.
 */
using System;
using BelmeZa.CommonInterface.AssetBundleService;
using UnityEngine;
using Xunit;

public class Part007Tests
{
    [Fact]
    public void RuntimePlatformMapsToAssetBundlePlatform()
    {
        Assert.Equal(AssetBundlePlatform.StandaloneWindows, RuntimePlatform.WindowsEditor.ToAssetBundlePlatform());
        Assert.Equal(AssetBundlePlatform.StandaloneWindows, RuntimePlatform.WindowsPlayer.ToAssetBundlePlatform());
        Assert.Equal(AssetBundlePlatform.iOS, RuntimePlatform.IPhonePlayer.ToAssetBundlePlatform());
        // The result supports `ToLower`, so the Android case is compared without regard to case.
        Assert.Equal("android", RuntimePlatform.Android.ToAssetBundlePlatform().ToLower());
        // `LinuxPlayer` has no mapping and raises `PlatformNotSupportedException`.
        Assert.Throws<PlatformNotSupportedException>(() => RuntimePlatform.LinuxPlayer.ToAssetBundlePlatform());
    }
}
