/*
 * Drives a Java bridge object in an Android plugin through JNI calls. iPerceptionInit gets Unity's
 * current activity, fetches the bridge singleton, gives it the activity and API token, then
 * initialises triggers and URL variables. Triggers and URL variables are staged in two C#
 * dictionaries via SetTrigger and SetUrlVariables, and reach Java only when the parameterless
 * AddTriggers or AddUrlVariables runs. Most methods call straight into the Java object, so they
 * need a successful iPerceptionInit first; triggering events and toast messages are posted to the
 * Android UI thread.
 */
using UnityEngine;
using System.Collections.Generic;

using iPerceptionsSDK;

public class iPerceptionsAndroid : iPerceptionsAbstract
{

    /// <summary>
    /// Both dictionaries are created in iPerceptionInit, so before it they are null and
    /// SetDictionaryValue ignores writes.
    /// </summary>
    private Dictionary<string, string> m_TriggerDictionary;
    private Dictionary<string, string> m_UrlVariablesDictionary;
    private string m_APIToken = string.Empty;
    
    private AndroidJavaObject m_iPerceptions;
    private AndroidJavaObject m_ActivityContext;

    /// <summary>
    /// Only stores the token; nothing touches Java until iPerceptionInit.
    /// </summary>
    public iPerceptionsAndroid(string aAPIToken)
    {
        m_APIToken = aAPIToken;
    }

    public override void iPerceptionInit()
    {
        // Recreated on every call, which discards staged values even when the Java object already
        // exists and the rest is skipped.
        m_TriggerDictionary = new Dictionary<string, string>();
        m_UrlVariablesDictionary = new Dictionary<string, string>();

        // The guard keeps the bridge from being fetched and initialised more than once per
        // instance.
        if (m_iPerceptions == null)
        {

            // Set ActivityContext
            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // The activity outlives the using block; it is later passed to setContext,
                // runOnUiThread and clearing the cache.
                m_ActivityContext = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            }

            // Setup the Java object iPerceptions
            using (AndroidJavaClass jc = new AndroidJavaClass("com.iperceptions.iperceptionssdk.UnityBridge"))
            {

                if (jc != null)
                {

                    // Order matters here: the context is set before init with the token, and
                    // triggers and URL variables are initialised only after that.
                    m_iPerceptions = jc.CallStatic<AndroidJavaObject>("instance");
                    m_iPerceptions.Call("setContext", m_ActivityContext);
                    m_iPerceptions.Call("iPerceptionsInit", m_APIToken);

                    // Setup triggers and url variables
                    InitTriggers();
                    InitUrlVariables();
                }

            }
        }
    }

    public override void iPerceptionTriggerEvents()
    {
        // The runnable runs later on the Android UI thread, not on Unity's thread, so this call
        // returns before the event fires.
        m_ActivityContext.Call("runOnUiThread", new AndroidJavaRunnable(() => {
			m_iPerceptions.Call("iPerceptionTriggerEvent", m_ActivityContext);         
        }));
    }

    public override void iPerceptionSetUrlVariables()
    {
        m_iPerceptions.Call("iPerceptionsSetUrlVariables");
    }

    public override void iPerceptionSetIconPosition(ProjectType aProjectType, IconPosition aIconPosition)
    {
        // Both enums cross JNI as their underlying int values, so the Java side sees only the
        // numbers.
        m_iPerceptions.Call("iPerceptionsSetIconPosition", (int)aProjectType, (int)aIconPosition);
    }

    public override void iPerceptionsSetShowNotification(bool aShowNotification)
    {
        m_iPerceptions.Call("iPerceptionsSetShowNotification", aShowNotification);
    }

    public override void iPerceptionSetInvitationPopUp(string aTitle, string aMessage, string aYesText, string aNoText)
    {
        m_iPerceptions.Call("iPerceptionsSetInvitationPopUp", aTitle, aMessage, aYesText, aNoText);
    }

    public override void iPerceptionsClearCache()
    {
        m_iPerceptions.Call("iPerceptionsClearCache", m_ActivityContext);
    }

    public void InitTriggers()
    {
        m_iPerceptions.Call("InitTriggers");
    }

    private void AddTriggers(string aKey, string aValue)
    {
        m_iPerceptions.Call("AddTriggers", aKey, aValue);
    }

    /// <summary>
    /// With aClear true (the default) the Java-side set is replaced; with false the pairs are added
    /// to what is already there.
    /// </summary>
    public void AddTriggers(Dictionary<string, string> aDictionary, bool aClear = true)
    {
        if (aClear)
        {
            ClearTriggers();
        }

        // Each pair is one JNI call, so a large dictionary means as many bridge calls.
        foreach (KeyValuePair<string, string> keyValuePair in aDictionary)
        {
            AddTriggers(keyValuePair.Key, keyValuePair.Value);
        }
    }

    /// <summary>
    /// E.g. SetTrigger("a","1") then SetTrigger("a","2") and AddTriggers() clears Java's triggers
    /// and sends only ("a","2").
    /// </summary>
    public void AddTriggers()
    {
        AddTriggers(m_TriggerDictionary, true);
    }

    public void ClearTriggers()
    {
        m_iPerceptions.Call("ClearTriggers");
    }

    public void InitUrlVariables()
    {
        m_iPerceptions.Call("InitUrlVariables");
    }

    private void AddUrlVariables(string aKey, string aValue)
    {
        m_iPerceptions.Call("AddUrlVariables", aKey, aValue); 
    }

    public void AddUrlVariables(Dictionary<string, string> aDictionary, bool aClear = true)
    {
        if (aClear)
        {
            ClearUrlVariables();
        }

        foreach (KeyValuePair<string, string> keyValuePair in aDictionary)
        {
            AddUrlVariables(keyValuePair.Key, keyValuePair.Value);
        }
    }

    public void AddUrlVariables()
    {
        AddUrlVariables(m_UrlVariablesDictionary, true);
    }

    public void ClearUrlVariables()
    {
        m_iPerceptions.Call("ClearUrlVariables");
    }

	public void SetTrigger(string aKey, string aValue) 
	{
		SetDictionaryValue(m_TriggerDictionary, aKey, aValue); 
	}

	public void SetUrlVariables(string aKey, string aValue) 
	{
		SetDictionaryValue(m_UrlVariablesDictionary, aKey, aValue);
	}

	/// <summary>
	/// Works as an upsert, so a repeated key overwrites instead of throwing; a null key still
	/// throws from Dictionary.
	/// </summary>
	public void SetDictionaryValue(Dictionary<string, string> aDictionary, string aKey, string aValue) {
        if (aDictionary == null)
        {
            return;
        }

		if (aDictionary.ContainsKey(aKey) == true) 
		{
			aDictionary[aKey] = aValue;
		}
		else 
		{
			aDictionary.Add(aKey, aValue);
		}
	}

    public void DisplayToastMessage(string aMessage)
    {
		// Like event triggering, the message is shown from the UI thread and the call returns
		// immediately.
		m_ActivityContext.Call("runOnUiThread", new AndroidJavaRunnable(() => { 
        	m_iPerceptions.Call("showMessage", aMessage);
		}));
    }

    public void DebugPrintTriggers()
    {
        m_iPerceptions.Call("DebugPrintTriggers");
    }

    public void DebugPrintUrlVariables()
    {
        m_iPerceptions.Call("DebugPrintUrlVariables");
    }

    /// <summary>
    /// Only the Java-side sets are cleared; the staged C# dictionaries keep their values.
    /// </summary>
    public override void OnDestroy()
    {
        // Set the variables to 0 values again
        ClearTriggers();
        ClearUrlVariables();
    }

}
