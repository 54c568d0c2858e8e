/*
 * Implements ICrittercism with empty methods, so every call is accepted and ignored, and nothing
 * is sent or recorded.
 */
using UnityEngine;

public class CrittercismEditorController : ICrittercism 
{

	public void Init(string aAppID){}
	
	public void BeginTransaction(string aName){}
	
	public void EndTransaction(string aName){}
	
	public void FailTransaction(string aName){}
	
	public void LoggingBreadcrumbs(string aName){}
}
