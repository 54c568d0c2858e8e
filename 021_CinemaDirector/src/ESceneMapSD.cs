/*
 * Resolves an RData reference to the shared ESceneMapSD once, caches it statically, and returns
 * the RData mapped to an EScene key.
 */
using BelmeZa;

public class ESceneMapSD : EnumMapper<EScene, RData>
{
    private static ESceneMapSD m_Mapper = null;

    public static ESceneMapSD Value
    {
        get
        {
            if (m_Mapper == null)
            {
                m_Mapper = new RData("f2bfa1209f2fc6244bd3e66d8699f6c9").target as ESceneMapSD;
            }
            return m_Mapper;
        }
    }

    public static RData GetValue(EScene aKey)
    {
        return Value[aKey];
    }
}
