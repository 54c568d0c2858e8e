using System;

namespace BelmeZa
{
    /// <summary>
    /// One quality level: the frame rate a device must reach in the quality test to get it.
    /// </summary>
    [Serializable]
    public class QualitySettings
    {
        public float m_MinimumFps;
    }
}
