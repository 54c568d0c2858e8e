/*
 * Extension methods that turn Unity's RuntimePlatform into an AssetBundlePlatform through a fixed
 * lookup table, and turn an AssetBundlePlatform into a lowercase name. The table is a private
 * static readonly dictionary that is built once and only read afterwards, so conversions keep no
 * other state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace BelmeZa.CommonInterface.AssetBundleService
{
    public static class AssetBundlePlatformConverter
    {
        /// <summary>
        /// Editor and player runtimes of the same OS share one target, and both web player runtimes
        /// map to WebPlayer, so eleven entries yield eight targets.
        /// </summary>
        private static readonly Dictionary<RuntimePlatform, AssetBundlePlatform> MAP = new Dictionary<RuntimePlatform, AssetBundlePlatform>
            {
                { RuntimePlatform.WindowsEditor, AssetBundlePlatform.StandaloneWindows },
                { RuntimePlatform.WindowsPlayer, AssetBundlePlatform.StandaloneWindows },
                { RuntimePlatform.OSXEditor, AssetBundlePlatform.StandaloneOSXUniversal },
                { RuntimePlatform.OSXPlayer, AssetBundlePlatform.StandaloneOSXUniversal },
                { RuntimePlatform.OSXWebPlayer, AssetBundlePlatform.WebPlayer },
                { RuntimePlatform.WindowsWebPlayer, AssetBundlePlatform.WebPlayer },
                { RuntimePlatform.IPhonePlayer, AssetBundlePlatform.iOS },
                { RuntimePlatform.Android, AssetBundlePlatform.Android },
                { RuntimePlatform.WebGLPlayer, AssetBundlePlatform.WebGL },
                { RuntimePlatform.PS4, AssetBundlePlatform.PS4 },
                { RuntimePlatform.XboxOne, AssetBundlePlatform.XboxOne }
            };

        public static AssetBundlePlatform ToAssetBundlePlatform(this RuntimePlatform aPlatform)
        {
            AssetBundlePlatform lPlatform;
            if (MAP.TryGetValue(aPlatform, out lPlatform))
            {
                return lPlatform;
            }

            // Any RuntimePlatform missing from the table throws here instead of falling back to a
            // default, and the message names the converter type and the platform.
            throw new PlatformNotSupportedException(typeof(AssetBundlePlatformConverter) + " -- Unsupported platform: " +
                                                    aPlatform);
        }

        public static string ToLower(this AssetBundlePlatform aPlatform)
        {
            // Uses the enum member name, so StandaloneOSXUniversal gives "standaloneosxuniversal"
            // and iOS gives "ios".
            return aPlatform.ToString().ToLower();
        }
    }
}
