// Engine stand-in: AndroidJavaObject, a handle on a Java object of the device. There is no Java side: calls do
// nothing and return defaults (a fresh handle where a Java object is asked for), but for the device's API level
// (android.os.Build$VERSION.SDK_INT), which the setting UNITY_ANDROID_SDK_INT gives (0 when not set).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		const string BUILD_VERSION_CLASS = "android.os.Build$VERSION";
		const string SDK_INT_FIELD = "SDK_INT";

		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		public void Call(string methodName, params object[] args) { }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(methodName); }

		public T GetStatic<T>(string fieldName)
		{
			int lSdk;
			if (m_ClassName == BUILD_VERSION_CLASS && fieldName == SDK_INT_FIELD && typeof(T) == typeof(int)
				&& int.TryParse(Environment.GetEnvironmentVariable("UNITY_ANDROID_SDK_INT"), out lSdk))
				return (T)(object)lSdk;
			return Default<T>(fieldName);
		}

		public void Dispose() { }

		static T Default<T>(string name) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T); }
	}
}
