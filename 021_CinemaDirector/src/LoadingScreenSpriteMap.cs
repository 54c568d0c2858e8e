/*
 * Maps each loading-screen sprite enum key to an atlas plus sprite name, fetching the mapping
 * object through a resource reference on first use and caching it in a static field.
 */
using UnityEngine;
using BelmeZa;

[System.Serializable]
public class LoadingScreenSpriteNameContainer
{
    public AtlasIgloo m_Atlas;
    public string m_SpriteName;
};

public class LoadingScreenSpriteMap : EnumMapper<ELoadingScreenSprite, LoadingScreenSpriteNameContainer>
{
    static private LoadingScreenSpriteMap m_Mapper = null;
    static public new LoadingScreenSpriteMap Value
    {
        get
        {
            // A null load result leaves the cache empty, so the next access tries again.
            if (m_Mapper == null)
            {
                m_Mapper = new RData("cf3d9646952759547a671ddda5837ee7").target as LoadingScreenSpriteMap;
            }
            return m_Mapper;
        }
    }

    static public new LoadingScreenSpriteNameContainer GetValue(ELoadingScreenSprite aKey)
    {
        return Value[aKey];
    }

}
