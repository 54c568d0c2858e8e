/*
 * Maps each knight type to its intro cutscene data through one mapper object. The mapper is
 * resolved from a fixed resource reference on first access and cached statically for later
 * lookups.
 */
using UnityEngine;
using BelmeZa;

public class IntroMapper : EnumMapper<EKnightType, CutsceneIntroData>
{
	private static IntroMapper m_Mapper = null;
	
	public static IntroMapper Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("84da79f0a5d9c274b947d3a3425ffc49").target as IntroMapper;
            }
            return m_Mapper;
        }
    }

    public static CutsceneIntroData GetValue(EKnightType aKey)
    {
        return Value[aKey];
    }
}
