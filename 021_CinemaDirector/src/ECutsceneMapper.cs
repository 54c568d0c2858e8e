/*
 * Maps each cutscene enum value to its container through one mapper object. The mapper is loaded
 * lazily from a fixed resource reference on first access and cached in a static field.
 */
using UnityEngine;
using BelmeZa;

public class ECutsceneMapper : EnumMapper<ECutscene, CutsceneContainer>
{
	private static ECutsceneMapper m_Mapper = null;
	
	public static ECutsceneMapper Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("bc8321bb98474b84f8fad19991841fb5").target as ECutsceneMapper;
            }
            return m_Mapper;
        }
    }

    public static CutsceneContainer GetValue(ECutscene aKey)
    {
        return Value[aKey];
    }
}
