using UnityEngine;
using BelmeZa;

/// <summary>
/// Wraps a Java plugin class; the GameObject name is forced so native code can send messages to it
/// by name.
/// </summary>
public class AndroidPermissionGranter : MonoSingleton<AndroidPermissionGranter> {

	public LocalizationID m_GenericPermExplicationTitle;
	public LocalizationID m_GenericPermExplicationDesc;
	public LocalizationID m_StoragePermExplicationTitle;
	public LocalizationID m_StoragePermExplicationDesc;
	public LocalizationID m_CameraPermExplicationTitle;
	public LocalizationID m_CameraPermExplicationDesc;

	private const string WRITE_EXTERNAL_STORAGE = "WRITE_EXTERNAL_STORAGE";
	private const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
	private const string PERMISSION_DENIED = "PERMISSION_DENIED";

	const string ANDROID_PERMISSION_GRANTER = "AndroidPermissionGranter";
	const string ANDROID_BUILD_VERSION_CLASS = "android.os.Build$VERSION";
	const string ANDROID_UNITY_PLAYER_CLASS = "com.unity3d.player.UnityPlayer";
	const string ANDROID_CURRENT_ACTIVITY = "currentActivity";
	const string ANDROID_CURRENT_SDK = "SDK_INT";

	
	const int ANDROID_VERSION_6_MIN_SDK = 23;
	AndroidJavaClass m_AndroidPermissionGranterClass;
	AndroidJavaClass m_AndroidBuildClass;
	AndroidJavaObject m_Activity;

	
	/// <summary>
	/// Stays -1 until Init reads the real level, so IsAndroidVersionAtLeast6 is false before then.
	/// </summary>
	int m_AndroidSDKVersion = -1;
	bool m_FirstRequestWasAnswered = false;
	EAndroidPermission m_LastRequestPermission;

	public int AndroidSDKVersion{
		get{ return m_AndroidSDKVersion;}
	}

	public bool IsAndroidVersionAtLeast6{
		get{ return m_AndroidSDKVersion >= ANDROID_VERSION_6_MIN_SDK;}
	}

	public bool FirstRequestWasAnswered{
		get{ return m_FirstRequestWasAnswered; }
	}

	public System.Action<bool> PermissionRequestCallback = null;

	/// <summary>
	/// Values are passed as ints to the Java side, so their numbers must stay in step with the
	/// plugin.
	/// </summary>
	public enum EAndroidPermission{
		WRITE_EXTERNAL_STORAGE = 0,
		CAMERA = 1,
	}

	/// <summary>
	/// Cast straight from the plugin's int result; reordering these values would misread every
	/// status.
	/// </summary>
	public enum EAndroidPermissionStatus{
		GRANTED = 0,
		DENIED = 1,
		BLOCKED_OR_FIRST = 2,
	}

	protected override void Init () {
		DontDestroyOnLoad(this.gameObject);
		// Native replies arrive via UnitySendMessage, which finds the receiver by GameObject name,
		// so the name must match this constant.
		if(this.name != ANDROID_PERMISSION_GRANTER){
			base.name = ANDROID_PERMISSION_GRANTER;
		}

		m_AndroidPermissionGranterClass = new AndroidJavaClass ("com.frima.androidstorage.AndroidPermissionGranter");
		//	In Unity 8, icall to Unity now specifically uses the library project's main activity (the one extending UnityPlayer.Activity (which Unity default sets as launchable)).
		//		Thus, we must now get the current activity directly and not by following our namespace - activity - current activity route.
		//		https://blogs.unity3d.com/2017/04/30/switching-android-activities-is-more-complicated-than-you-think/
		AndroidJavaClass jc = new AndroidJavaClass(ANDROID_UNITY_PLAYER_CLASS);
		// The current activity is read straight from UnityPlayer, since the library's main
		// activity is the one icalls now use.
		m_Activity = jc.GetStatic<AndroidJavaObject>(ANDROID_CURRENT_ACTIVITY);

		//	Got from: http://stackoverflow.com/questions/4575907/how-to-get-the-current-sdk-version-in-android/4578219#4578219
		AndroidJavaClass v = new AndroidJavaClass(ANDROID_BUILD_VERSION_CLASS);
		// SDK level 23 is where runtime permissions start; IsAndroidVersionAtLeast6 compares
		// against it.
		m_AndroidSDKVersion = v.GetStatic<int>(ANDROID_CURRENT_SDK);
	}

	public void RequestPermission(EAndroidPermission aPermission){
		// Stored so the popup callback, which takes no arguments, knows which permission to act
		// on.
		m_LastRequestPermission = aPermission;

		// If a popup is already showing, the request is dropped silently rather than queued.
		if(!MonoSingleton<PopupManagerGame>.Instance.IsPopupActive()){
			ShowPermissionReason(aPermission, GrantOrPromptPermissionIfStillDenied);
		}
	}

	void GrantOrPromptPermissionIfStillDenied(){
		// Checked only after the reason popup closes, so the status reflects the user's state at
		// that moment.
		EAndroidPermissionStatus status = GetSpecificPermissionStatus(m_LastRequestPermission);
		if(status == EAndroidPermissionStatus.DENIED){
			GrantPermission(m_LastRequestPermission);
		//	This button won't prompt the permission anymore if user selected 'don't ask again',
		//	 so we need it to provoke going to the app's details on config (so the user can manually do it).
		} else if(status == EAndroidPermissionStatus.BLOCKED_OR_FIRST){
			PromptAppsDetail();
		}
	}

	public void GrantPermission (EAndroidPermission aPermission) {
		m_AndroidPermissionGranterClass.CallStatic ("GrantPermission", m_Activity, (int)aPermission);
	}

	public void ShowPermissionReason (EAndroidPermission aPermission, System.Action aCallback = null) {
		string title, message;
		switch(aPermission){
			case EAndroidPermission.WRITE_EXTERNAL_STORAGE:
				title = m_StoragePermExplicationTitle.Text;
				message = m_StoragePermExplicationDesc.Text;
				break;
			case EAndroidPermission.CAMERA:
				title = m_CameraPermExplicationTitle.Text;
				message = m_CameraPermExplicationDesc.Text;
				break;
			default:
				title = m_GenericPermExplicationTitle.Text;
				message = m_GenericPermExplicationDesc.Text;
				break;
		}
		MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(title, message, aCallback);
	}

	public EAndroidPermissionStatus GetWriteExternalStoragePermissionStatus () {
		return this.GetSpecificPermissionStatus(EAndroidPermission.WRITE_EXTERNAL_STORAGE);
	}

	public EAndroidPermissionStatus GetCameraPermissionStatus () {
		return this.GetSpecificPermissionStatus(EAndroidPermission.CAMERA);
	}

	//	Fetches the Android permission status.
	//	Neve call this before 1st permission answer. If it was never granted, it will always say BLOCKED_OR_FIRST (don't allow to ask api).
	public EAndroidPermissionStatus GetSpecificPermissionStatus (EAndroidPermission aPermission) {
		// BLOCKED_OR_FIRST cannot tell "never asked" from "don't ask again", so callers should
		// wait for FirstRequestWasAnswered.
		return (EAndroidPermissionStatus)m_AndroidPermissionGranterClass.CallStatic<int> ("GetSpecificPermissionStatus", m_Activity, (int)aPermission);
	}

	public string GetInternalStoragePath () {
		return m_AndroidPermissionGranterClass.CallStatic<string> ("GetInternalStoragePath", m_Activity);
	}

	public string GetExternalStoragePath () {
		return m_AndroidPermissionGranterClass.CallStatic<string> ("GetExternalStoragePath", m_Activity);
	}

	/// <summary>
	/// Called from native code by message name, so the method name and string parameter must not
	/// change.
	/// </summary>
	public void PermissionRequestCallbackInternal (string aMessage) {
		m_FirstRequestWasAnswered = true;
		// Any message other than PERMISSION_GRANTED, including PERMISSION_DENIED, counts as not
		// granted.
		bool granted = aMessage == PERMISSION_GRANTED;
		if(PermissionRequestCallback != null){
			PermissionRequestCallback (granted);
		}
	}

	void PromptAppsDetail(){
		// Checks the status of the permission last requested.
		if (MonoSingleton<AndroidPermissionGranter>.Instance.GetSpecificPermissionStatus (m_LastRequestPermission) != EAndroidPermissionStatus.GRANTED) {
			m_AndroidPermissionGranterClass.CallStatic ("StartInstalledAppDetails", m_Activity);
		}
	}

	const string MODEL_KINDLE_FIRE_FULL = "Amazon Kindle Fire";
	const string MODEL_KINDLE_FIRE_PREFIX = "Amazon KF";

	/// <summary>
	/// Kindle models report either the full name or a name starting with "Amazon KF".
	/// </summary>
	public static bool IsKindle () {
		return SystemInfo.deviceModel == MODEL_KINDLE_FIRE_FULL
			|| SystemInfo.deviceModel.StartsWith(MODEL_KINDLE_FIRE_PREFIX);
	}
}
