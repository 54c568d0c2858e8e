/*
 * Implements ICrittercism on iOS by passing each call, with its argument unchanged, to the
 * matching static CrittercismIOS method, keeping no state.
 */
using UnityEngine;

public class CrittercismIOSController : ICrittercism 
{
	public void Init(string aAppID){
		CrittercismIOS.Init(aAppID);
	}
	public void BeginTransaction(string aName){
		CrittercismIOS.BeginTransaction(aName);
	}
	public void EndTransaction(string aName){
		CrittercismIOS.EndTransaction(aName);
	}
	public void FailTransaction(string aName){
		CrittercismIOS.FailTransaction(aName);
	}
	/// <summary>
	/// The one call whose target name differs maps to LeaveBreadcrumb.
	/// </summary>
	public void LoggingBreadcrumbs(string aName){
		CrittercismIOS.LeaveBreadcrumb(aName);
	}
}
