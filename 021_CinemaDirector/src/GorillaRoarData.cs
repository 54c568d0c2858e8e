using BelmeZa;
using System.Collections.Generic;

/// <summary>
/// Settings for a roar.
/// </summary>
public class GorillaRoarData : PowerData
{
       // Delay in seconds between power uses
        public float m_RoarCooldown = 4.0f;

        // Roar animation delay in seconds
        public float m_RoarDelay = 0.5f;

        // Duration of the fear effect, in seconds
        public float m_FearDuration = 3.0f;

        // Roar range
        public float m_RoarRange = 8.0f;

        /// <summary>
        /// Percent value with no unit given; the default is 1.0.
        /// </summary>
        public float m_WeaknessPercent = 1.0f;

        public float m_FearRange = 10.0f;

        // Fx for the roar
        public RData m_CastingFX;

        public RData m_GorillaHeadFX;

        public List <FXColor> m_CastColors		= new List<FXColor>();
}
