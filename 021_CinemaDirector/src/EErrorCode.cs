/*
 * Lists error conditions for asset bundles, video, connectivity, camera access and app
 * configuration, numbered 0 through 18.
 */
using System;

[Serializable()]
public enum EErrorCode
{
    ASSET_BUNDLE_NEEDED_AND_OFFLINE = 0,
    ASSET_BUNDLE_DOWNLOADING_ERROR,
    ASSET_BUNDLE_RESOURCE_LOADER_ERROR,
    WHERE_TO_GO_UNABLE_TO_REACH,
    VIDEO_PLAYBACK_ERROR,
    ASSET_BUNDLE_CHANGE_LANGUAGE,
    VIDEO_DOWNLOAD_ERROR,
    ASSET_BUNDLE_NOT_ENOUGH_DISK_SPACE,
    VIDEO_NOT_ENOUGH_DISK_SPACE,
    CAMERA_NOT_AUTHORIZED,
    OFFLINE_FOR_LEGO_ID_LOGIN,
    VIDEO_PLAY_BUT_OFFLINE,
    APPCONFIG_ERROR,
    MAINMENU_TRYCONNECT,
    IPHUB_NEWS_CONNECT,
    IPHUB_VIDEO_CONNECT,
    LEADERBOARD_CONNECT,
    SPLASHSCREEN_TRYCONNECT,
    UNABLE_TO_VALIDATE_APP_CONFIG,
    /// <summary>
    /// NONE sits at Int32.MaxValue, far above the real codes, so codes appended after 18 do not
    /// collide with it.
    /// </summary>
    NONE = Int32.MaxValue
}
