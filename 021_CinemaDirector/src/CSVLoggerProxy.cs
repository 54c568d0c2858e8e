/*
 * Gives the program one static entry point for leveled log calls, backed by a LogWrapper held in a
 * single static field. Init stores the wrapper, and every later call at any level reads that same
 * field, so Init must run first and a second Init replaces the wrapper for all callers. Each of
 * the five levels offers the same nine overloads: four message forms (plain, with exception, with
 * Unity context, with both) and five format forms. Each overload's body tests the stored wrapper
 * against null, and the guarded block is empty.
 */
using System ;
using BelmeZa ;
using UnityEngine ;

public static class CSVLoggerProxy
{
    #region Variable
    /// <summary>
    /// Shared by every overload. It stays null until Init runs, so any call made before then sees
    /// null and skips its guarded block.
    /// </summary>
    private static LogWrapper mLog = null ;
    /// <summary>
    /// Stores the argument without checking it, so passing null returns the proxy to its
    /// uninitialised state. The most recent call wins.
    /// </summary>
    public static void Init(LogWrapper aLog)
    {
        mLog = aLog ;
    }

    #endregion

    #region Log

    /// <summary>
    /// Every overload below has this shape: read mLog once and compare it with null. No overload
    /// reads its message, exception or format arguments.
    /// </summary>
    public static void DebugNex(object aMessage)
    {
        if( mLog != null )
        {
        }
    }

    public static void DebugNex(object aMessage, Exception aException)
    {
        if( mLog != null )
        {
		}
    }

	/// <summary>
	/// The context is qualified as UnityEngine.Object because both System and UnityEngine are
	/// imported. With both imports, a bare Object would be ambiguous between the two types.
	/// </summary>
	public static void DebugNex (object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null) {
		}
	}


	public static void DebugNex (object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null) {
		}
	}

	/// <summary>
	/// With one to three format arguments, C# overload resolution prefers these fixed-arity forms
	/// over the params form. For example, DebugNexFormat("{0}{1}", a, b) binds to the two-argument
	/// overload, and no object[] is built.
	/// </summary>
	public static void DebugNexFormat (string aFormat, object aArg0)
	{
		if (mLog != null) {
		}
	}

	/// <summary>
	/// Calls with four or more arguments, or with an explicit array, land here. A single object[]
	/// argument binds as the array itself rather than being wrapped in a new one.
	/// </summary>
	public static void DebugNexFormat (string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	/// <summary>
	/// This is the only overload that takes an IFormatProvider. A call that starts with a string
	/// never binds here.
	/// </summary>
	public static void DebugNexFormat (IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void DebugNexFormat (string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null) {
		}
	}

	public static void DebugNexFormat (string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null) {
		}
	}

	/// <summary>
	/// Error, Fatal, Info and Warn below repeat the DebugNex set of nine overloads parameter for
	/// parameter. A call that compiles at one level therefore compiles unchanged at any other.
	/// </summary>
	public static void Error (object aMessage)
	{
		if (mLog != null) {
		}
	}

	public static void Error (object aMessage, Exception aException)
	{
		if (mLog != null) {
		}
	}

	public static void Error (object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null) {
		}
	}

	public static void Error (object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null) {
		}
	}

	public static void ErrorFormat (string aFormat, object aArg0)
	{
		if (mLog != null) {
		}
	}

	public static void ErrorFormat (string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void ErrorFormat (IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void ErrorFormat (string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null) {
		}
	}

	public static void ErrorFormat (string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null) {
		}
	}

	public static void Fatal (object aMessage)
	{
		if (mLog != null) {
		}
	}

	public static void Fatal (object aMessage, Exception aException)
	{
		if (mLog != null) {
		}
	}

	public static void Fatal (object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null) {
		}
	}

	public static void Fatal (object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null) {
		}
	}

	public static void FatalFormat (string aFormat, object aArg0)
	{
		if (mLog != null) {
		}
	}

	public static void FatalFormat (string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void FatalFormat (IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void FatalFormat (string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null) {
		}
	}

	public static void FatalFormat (string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null) {
		}
	}

	public static void Info (object aMessage)
	{
		if( mLog != null )
		{
		}
	}

	public static void Info(object aMessage, Exception aException)
    {
        if( mLog != null )
        {
		}
    }

	public static void Info (object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null) {
		}
	}

	public static void Info (object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null) {
		}
	}

	public static void InfoFormat (string aFormat, object aArg0)
	{
		if (mLog != null) {
		}
	}

	public static void InfoFormat (string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void InfoFormat (IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void InfoFormat (string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null) {
		}
	}

	public static void InfoFormat (string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null) {
		}
	}

	public static void Warn (object aMessage)
	{
		if (mLog != null) {
		}
	}

	public static void Warn (object aMessage, Exception aException)
	{
		if (mLog != null) {
		}
	}

	public static void Warn (object aMessage, UnityEngine.Object aContext)
	{
		if (mLog != null) {
		}
	}

	public static void Warn (object aMessage, UnityEngine.Object aContext, Exception aException)
	{
		if (mLog != null) {
		}
	}

	public static void WarnFormat (string aFormat, object aArg0)
	{
		if (mLog != null) {
		}
	}

	public static void WarnFormat (string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void WarnFormat (IFormatProvider aProvider, string aFormat, params object[] aArgs)
	{
		if (mLog != null) {
		}
	}

	public static void WarnFormat (string aFormat, object aArg0, object aArg1)
	{
		if (mLog != null) {
		}
	}

	public static void WarnFormat (string aFormat, object aArg0, object aArg1, object aArg2)
	{
		if (mLog != null) {
		}
	}

    #endregion
}
