/*
 * Loads an optional debug settings file from the app's persistent data folder and decides whether
 * debug mode is on. CreateInstance builds the single instance and immediately runs
 * ValidateAppDebugExist, which picks the first existing file, reads it and passes its key/value
 * pairs to the matching EDebugProperty entries. ValidatePassword then decrypts the PASSWORD entry
 * and enables debug only when it matches APP_DEBUG_PASSWORD. Until that flag is true, every typed
 * getter on EDebugProperty returns its fallback value.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AppDebugIniUtility
{
	public const string APP_DEBUG_PASSWORD = "<APP_DEBUG_PASSWORD>";
	
	private const string FILE_PATH_FORMAT = "{0}/Resources/{1}.ini";
	private const string FILE_NAME = "AppDebug";
    private const string FILE_NAME_WEBQA = "AppDebugWebqa";

    private static AppDebugIniUtility m_Instance;

    private AESCypherUtil m_CypherUtil;
    private bool m_WasValidationDone;
    private bool m_DoFileExist;
	private bool m_IsDebugEnabled;
	private string m_AppDebugFilePath;
	private string m_InitialFileContent;

	private Dictionary<string, string> m_DebugPropertyByName;

	private AppDebugIniUtility(AESCypherUtil aCypherUtil)
    {
        m_CypherUtil = aCypherUtil;
    }

    public static AppDebugIniUtility Instance
    {
        get
        {
            return m_Instance;
        }
    }

    public static bool IsInstanciated
    {
        get { return m_Instance != null; }
    }

    /// <summary>
    /// Only the first call creates and validates; later calls, even with a different cypher, are
    /// ignored.
    /// </summary>
    public static void CreateInstance(AESCypherUtil aCypherUtil)
    {
        if (m_Instance == null)
        {
            m_Instance = new AppDebugIniUtility(aCypherUtil);
            m_Instance.ValidateAppDebugExist();
        }
    }

    public bool ValidateAppDebugExist()
    {
        // The file lookup and parsing run once; later calls return the result cached by the first
        // check.
        if (!m_WasValidationDone)
        {
			string filePathCandidateWithoutLocale = string.Format(FILE_PATH_FORMAT, Application.persistentDataPath, FILE_NAME);
            string filePathCandidateWithLocale = string.Format(FILE_PATH_FORMAT, Application.persistentDataPath, FILE_NAME_WEBQA);

			// The || short-circuits, so if both files exist only AppDebug.ini is read.
			// ValidateAppDebugFileExist sets m_AppDebugFilePath, which the read below depends on.
			if(ValidateAppDebugFileExist(filePathCandidateWithoutLocale) || ValidateAppDebugFileExist(filePathCandidateWithLocale))
			{
				m_InitialFileContent = File.ReadAllText(m_AppDebugFilePath);
				ParseFileContent();
			}

			m_WasValidationDone = true;
        }
        
		return m_DoFileExist;
    }

	private bool ValidateAppDebugFileExist(string aFilePath)
	{
		bool doFileExist = false;

		if(File.Exists(aFilePath))
		{
			m_AppDebugFilePath = aFilePath;
			m_DoFileExist = true;

			doFileExist = true;
		}

		return doFileExist;
	}

	private void ParseFileContent()
	{
		// An empty file leaves every property at its default and debug disabled.
		if(!string.IsNullOrEmpty(m_InitialFileContent))
		{
			m_DebugPropertyByName = PropertyParser.Parse(m_InitialFileContent);
			ReadDefinedPropertiesValue();
			ValidatePassword();
		}
	}

	private void ReadDefinedPropertiesValue()
	{
        EDebugProperty debugProperty;

        Dictionary<string, EDebugProperty> propertyByName = EDebugProperty.m_PropertyByName;		
		// Keys with no registered property are skipped; a value that its property's parser rejects
		// throws out of CreateInstance before the password check runs.
		foreach (KeyValuePair<string, string> debugProperties in m_DebugPropertyByName)
		{
			if(propertyByName.TryGetValue(debugProperties.Key, out debugProperty))
			{
				debugProperty.UpdateValue(debugProperties.Value);
			}
		}
	}

	private bool ValidatePassword()
	{
        ERawDebugProperty passwordProperty = EDebugProperty.PASSWORD;

        // The stored value is Base64 cipher text; it is replaced by the decrypted text before
        // IsValidPassword compares it. Any decryption failure leaves debug disabled.
        if (passwordProperty.RawStringValue != string.Empty)
        {
            try
            {
                string decryptedPassword = m_CypherUtil.DecryptBase64String(passwordProperty.RawStringValue);

                EDebugProperty.PASSWORD.UpdateValue(decryptedPassword);				

				m_IsDebugEnabled = EDebugProperty.IsValidPassword;
            }
            catch
            {
                m_IsDebugEnabled = false;
            }
        }
        
		return m_IsDebugEnabled;
	}

    public void RemoveLegoIdWaitForFakeLoginDebugFlag()
    {
        EDebugProperty.LEGO_ID_WAIT_FOR_LOGIN.UpdateValue(false);
    }

    public bool IsDebugEnabled
	{
		get
		{
			return m_IsDebugEnabled;
		}
	}

    public bool HasLegoIdDebugUser
    {
        get 
        {
            // False whenever debug is disabled, because the typed getters then return empty
            // strings and false.
            return !string.IsNullOrEmpty(EDebugProperty.LEGO_ID_USER_ID.StringValue) && 
                   !string.IsNullOrEmpty(EDebugProperty.LEGO_ID_USER_NAME.StringValue) && 
                   !EDebugProperty.LEGO_ID_WAIT_FOR_LOGIN.BoolValue;
        }
    }
}
