/*
 * Defines the named debug settings as static instances that register themselves by name in a
 * shared lookup, which the ini loader uses to apply file values. Each property keeps a declared
 * type and an untyped value. UpdateValue parses strings into that type. The typed getters hand the
 * value out only when the type matches and the loaded debug utility reports debug enabled, and
 * otherwise return a fixed fallback. The password entry uses the raw subclass so its text can be
 * read and compared before debug is turned on.
 */
using System;
using System.Collections.Generic;

public class EDebugProperty
{	
	/// <summary>
	/// Has no initializer; the first constructor call creates it, and each static property below
	/// adds itself as it is initialised in declaration order.
	/// </summary>
	public static Dictionary<string, EDebugProperty> m_PropertyByName;

    /// <summary>
    /// Key "InitData" in the file; stored encrypted until AppDebugIniUtility replaces it with the
    /// decrypted text.
    /// </summary>
    public static ERawDebugProperty PASSWORD = new ERawDebugProperty("InitData", EDebugPropertyType.STRING, string.Empty);
    public static EDebugProperty DISPLAY_FPS = new EDebugProperty("DisplayFps", EDebugPropertyType.BOOL, false);
    public static EDebugProperty ENABLE_FPS_SAMPLING = new EDebugProperty("EnableFpsSampling", EDebugPropertyType.BOOL, false);
    public static EDebugProperty FORCE_CHINA_CONFIGURATION = new EDebugProperty("ForceChinaConfiguration", EDebugPropertyType.BOOL, false);
    public static EDebugProperty SHOW_LEGO_ID_CONFIGURATION_AT_BOOT = new EDebugProperty("ShowLegoIdConfigurationAtBoot", EDebugPropertyType.BOOL, false);

    public static EDebugProperty LEGO_ID_USER_ID = new EDebugProperty("DebugLegoIdUserId", EDebugPropertyType.STRING, string.Empty);
    public static EDebugProperty LEGO_ID_USER_NAME = new EDebugProperty("DebugLegoIdUserName", EDebugPropertyType.STRING, string.Empty);
    public static EDebugProperty LEGO_ID_WAIT_FOR_LOGIN = new EDebugProperty("DebugLegoIdWaitFakeLogin", EDebugPropertyType.BOOL, false);
    public static EDebugProperty ONBOARDING_LOG_ACTIVE = new EDebugProperty("OnboardingLogActive", EDebugPropertyType.BOOL, false);
    public static EDebugProperty TIMESTAMP_ON_LOGS_ACTIVE = new EDebugProperty("TimestampsOnLogActive", EDebugPropertyType.BOOL, false);
    public static EDebugProperty FORCE_DOWNLOAD_ENGAME_VIDEO = new EDebugProperty("EndGameVideoActive", EDebugPropertyType.BOOL, false);
    public static EDebugProperty MINIMUM_ONBOARDING_STEP = new EDebugProperty("MinimumOnboardingStep", EDebugPropertyType.STRING, string.Empty);
    public static EDebugProperty ENABLE_LOG_FILE = new EDebugProperty("EnableLogFile", EDebugPropertyType.BOOL, false);
    /// <summary>
    /// The only property whose default is true, though BoolValue still reports false while debug is
    /// disabled.
    /// </summary>
    public static EDebugProperty ENABLE_STACK_TRACE = new EDebugProperty("EnableStackTrace", EDebugPropertyType.BOOL, true);


    public static EDebugProperty FORCED_LEGOID_APP_MIN_VERSION = new EDebugProperty("ForcedLegoIdAppMinVersion", EDebugPropertyType.STRING, string.Empty);

    public static EDebugProperty FORCED_WEBQA_LEGOID_SERVER_URL_FORMAT = new EDebugProperty("ForcedWebqaLegoIdServerUrlFormat", EDebugPropertyType.STRING, string.Empty);

	protected EDebugPropertyType m_Type;

	public enum EDebugPropertyType
	{
		BOOL,
		INT,
		FLOAT,
		STRING,
	}

    protected EDebugProperty(string aName, EDebugPropertyType aType, object aValue)
    {
		m_Name = aName;
		m_Type = aType;
        m_Value = aValue;

		if(m_PropertyByName == null)
		{
			m_PropertyByName = new Dictionary<string, EDebugProperty>();
		}

		// With a repeated name the first registered property stays in the lookup, so the file only
		// updates that one.
		if(!m_PropertyByName.ContainsKey(aName))
		{
			m_PropertyByName.Add(aName, this);
		}
    }

	public EDebugPropertyType Type
	{
		get
		{
			return m_Type;
		}
	}


	protected string m_Name;
	public string Name
	{
		get
		{
			return m_Name;
		}
	}

	protected object m_Value;	
	public object Value
	{
		get
		{
			return m_Value;
		}
	}	

	public bool BoolValue
	{
		get
		{
			// Returns false for non-bool properties, before the utility exists, or while debug is
			// disabled, whatever value is stored.
			if(m_Type == EDebugPropertyType.BOOL && AppDebugIniUtility.IsInstanciated && AppDebugIniUtility.Instance.IsDebugEnabled)
			{
				return (bool) m_Value;	
			}

			return false;
		}
	}

	public int IntValue
	{
		get
		{
			if(m_Type == EDebugPropertyType.INT && AppDebugIniUtility.IsInstanciated && AppDebugIniUtility.Instance.IsDebugEnabled)
			{
				return (int) m_Value;	
			}

			// -1 is the fallback when the type or debug gate fails.
			return -1;
		}
	}

	public float FloatValue
	{
		get
		{
			if(m_Type == EDebugPropertyType.FLOAT && AppDebugIniUtility.IsInstanciated && AppDebugIniUtility.Instance.IsDebugEnabled)
			{
                // Unboxing needs a stored float, which float.Parse and the float overload both
                // provide.
                return (float)m_Value;
			}

			return 0;
		}
	}

	public string StringValue
	{
		get
		{
			if(m_Type == EDebugPropertyType.STRING && AppDebugIniUtility.IsInstanciated && AppDebugIniUtility.Instance.IsDebugEnabled)
			{
				return m_Value as string;	
			}

			return string.Empty;
		}
	}

	public static bool IsValidPassword
	{
		get
		{
			// Compares the raw stored text, so it only matches after ValidatePassword has swapped
			// in the decrypted value.
			bool isValidPassword = PASSWORD.RawStringValue == AppDebugIniUtility.APP_DEBUG_PASSWORD;
			return isValidPassword;
		}
    }

    public void UpdateValue(string aValue)
    {
        // Null or empty input resets string properties to empty and leaves other types unchanged.
        if(string.IsNullOrEmpty(aValue)) 
        {
            
            if(m_Type == EDebugPropertyType.STRING)
            {
                m_Value = string.Empty;
            }
            return;
        }

        // bool.Parse accepts "true" or "false" in any letter case, so "DisplayFps=TRUE" stores
        // true, and other text throws FormatException. float.Parse follows the current culture's
        // decimal separator.
        switch(m_Type)
        {
            case EDebugPropertyType.BOOL:
                m_Value = bool.Parse(aValue);
            break;
            case EDebugPropertyType.INT:
                m_Value = int.Parse(aValue);
            break;
            case EDebugPropertyType.FLOAT:
                m_Value = float.Parse(aValue);
            break;                                                
            default:
                m_Value = aValue;
            break;
        }
    }

    /// <summary>
    /// The typed overloads store the value without checking m_Type.
    /// </summary>
    public void UpdateValue(bool aValue)
    {
        m_Value = aValue;
    }

    public void UpdateValue(int aValue)
    {
        m_Value = aValue;
    }

    public void UpdateValue(float aValue)
    {
        m_Value = aValue;
    }
}
