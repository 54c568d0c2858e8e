using System;

namespace BelmeZa
{
    /// <summary>
    /// Options of a BasicPool: whether it creates instances when none is left, and how many it
    /// creates at most when it loads.
    /// </summary>
    public class BasicPoolOption : IPoolOption
    {
        private readonly Type m_ImplementationType;
        public readonly bool m_CanGrow;
        public readonly int m_MaxPreload;

        public BasicPoolOption(Type aImplementationType, bool aCanGrow, int aMaxPreload)
        {
            m_ImplementationType = aImplementationType;
            m_CanGrow = aCanGrow;
            m_MaxPreload = aMaxPreload;
        }

        public Type GetImplementationType()
        {
            return m_ImplementationType;
        }
    }
}
