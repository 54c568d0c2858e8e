// Device plug-in stand-in: the Crittercism Android native bridge; keeps the values it is given.
using System.Collections.Generic;

public static class CrittercismAndroid
{
	public static string AppID;
	public static readonly List<string> Breadcrumbs = new List<string>();
	/// <summary>Transaction name to its last state: "begun", "ended" or "failed".</summary>
	public static readonly Dictionary<string, string> Transactions = new Dictionary<string, string>();

	public static void Init(string aAppID) { AppID = aAppID; }
	public static void BeginTransaction(string aName) { Transactions[aName] = "begun"; }
	public static void EndTransaction(string aName) { Transactions[aName] = "ended"; }
	public static void FailTransaction(string aName) { Transactions[aName] = "failed"; }
	public static void LeaveBreadcrumb(string aName) { Breadcrumbs.Add(aName); }
}
