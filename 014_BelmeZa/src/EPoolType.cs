using System.Collections.Generic;

namespace BelmeZa
{
    /// <summary>
    /// An open set of pool kinds, each registered by name with the option its pools are made with.
    /// </summary>
    public class EPoolType
    {
        public static readonly Dictionary<string, EPoolType> m_EPoolTypes = new Dictionary<string, EPoolType>();

        public static readonly EPoolType DefaultPool = new EPoolType("DefaultPool", new BasicPoolOption(typeof(BasicPool), true, int.MaxValue));

        public readonly IPoolOption PoolOption;

        public EPoolType(string aName, IPoolOption aPoolOption)
        {
            PoolOption = aPoolOption;
            m_EPoolTypes.Add(aName, this);
        }
    }
}
