/*
 * Holds process-wide service references as static properties that only these setters can assign,
 * so the rest of the program reads each service from one place. Each property is null until its
 * setter runs, so the setters must be called before the services are read. Each setter replaces
 * the previous reference with no check, and null is stored like any other value.
 */
using UnityEngine;

using BelmeZa.CommonInterface.AssetBundleService;
using BelmeZa.CommonInterface.GameAsset;
using BelmeZa.CommonInterface.ScreenService;

namespace BelmeZa
{
    public static class IglooCore
    {
        // Logger module
        public static ILogger Logger { get; private set; }
        public static IGameAssetManager GameAssetManager { get; private set; }
        public static IGameSceneManager GameSceneManager { get; private set; }
        public static IAssetBundleService AssetBundleService { get; private set; }
        /// <summary>
        /// Same interface as GameAssetManager but a separate slot, so the two can hold different
        /// implementations side by side.
        /// </summary>
        public static IGameAssetManager EditorGameAssetManager { get; private set; }
        public static IScreenService ScreenService { get; private set; }

        //Logger
        public static void SetLogger(ILogger aLogger)
        {
            Logger = aLogger;
        }
        public static void SetGameAssetManager(IGameAssetManager aGameAssetManager)
        {
            GameAssetManager = aGameAssetManager;
        }
        public static void SetGameSceneManager(IGameSceneManager aGameSceneManager)
        {
            GameSceneManager = aGameSceneManager;
        }
        public static void SetAssetBundleSystem(IAssetBundleService aAssetBundleService)
        {
            AssetBundleService = aAssetBundleService;
        }
        public static void SetEditorGameAssetManager(IGameAssetManager aGameAssetManager)
        {
            EditorGameAssetManager = aGameAssetManager;
        }
        public static void SetScreenService(IScreenService aScreenService)
        {
            ScreenService = aScreenService;
        }
    }
}
