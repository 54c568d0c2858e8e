/*
 * Implements ICrittercism on Android by passing each call, with its argument unchanged, to the
 * matching static CrittercismAndroid method, keeping no state.
 */
using UnityEngine;
public class CrittercismAndroidController : ICrittercism
{
	public void Init(string aAppID){
		CrittercismAndroid.Init(aAppID);
	}
	public void BeginTransaction(string aName){
		CrittercismAndroid.BeginTransaction(aName);
	}
	public void EndTransaction(string aName){
		CrittercismAndroid.EndTransaction(aName);
	}
	public void FailTransaction(string aName){
		CrittercismAndroid.FailTransaction(aName);
	}
	/// <summary>
	/// The one call whose target name differs maps to LeaveBreadcrumb.
	/// </summary>
	public void LoggingBreadcrumbs(string aName){
		CrittercismAndroid.LeaveBreadcrumb(aName);
	}
}
