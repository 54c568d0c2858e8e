// Engine stand-in: AndroidJavaObject, a handle on a Java object of the device. There is no Java side: calls do
// nothing and return defaults (a fresh handle where a Java object is asked for).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(methodName); }
		public T GetStatic<T>(string fieldName) { return Default<T>(fieldName); }
		public void Dispose() { }

		static T Default<T>(string name) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T); }
	}
}
