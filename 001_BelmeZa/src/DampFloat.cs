/*
 * Moves one value along the curve dist = speed·t − deceleration·t², tuned so that its peak lands
 * exactly on a chosen end position. The static helpers either predict where a speed and
 * deceleration would stop, or derive the deceleration needed to stop at a given point. Update is
 * then polled with the current time until it reports the end.
 */
using UnityEngine;

namespace BelmeZa
{
    public class DampFloat
    {
        public const float                      VELOCITY_EPSILON = 0.001f;

        private readonly float                  m_StartSpeed = 0;
		private readonly float                  m_Deceleration = 0;
        private readonly float                  m_StartPosition = 0;
        private readonly float                  m_StartTime = 0;
        private readonly float                  m_EndPosition;
        private float                           m_LastDelta;

        public DampFloat(float aStartSpeed, float aDeceleration, float aStartTime, float aStartPosition, float aEndPosition)
        {
            m_StartSpeed = aStartSpeed;
            m_Deceleration = aDeceleration;
            m_StartTime = aStartTime;
            m_StartPosition = aStartPosition;
            m_EndPosition = aEndPosition;
            // Seeded beyond any real distance on the side opposite the speed, so the first Update
            // always counts as progress.
            m_LastDelta = aStartSpeed < 0 ? float.MaxValue : float.MinValue;
        }

        public bool Update(float aCurrentTime, out float aValue)
        {
            var time = aCurrentTime - m_StartTime;
            var dist = (m_StartSpeed * time) - (m_Deceleration * (time * time));
            aValue = m_StartPosition + dist;

            // The value is still moving while the distance keeps growing in the speed's direction;
            // once it turns back, the peak has passed and the value snaps to the end. With speed
            // 10 and the end 5 away, the deceleration is 5; t=1 gives 5 and t=1.2 gives 4.8, so
            // Update finishes on 5.
            if((m_StartSpeed < 0 && m_LastDelta > dist)
                || (m_StartSpeed > 0 && m_LastDelta < dist))
            {
                m_LastDelta = dist;
                return false;
            }

            aValue = m_EndPosition;
            return true;
        }

        public static DampFloat Start(float aSpeed, float aDeceleration, float aCurrentTime, float aCurrentPosition)
        {
            aDeceleration = aSpeed < 0 ? -Mathf.Abs(aDeceleration) : Mathf.Abs(aDeceleration);
            var endPosition = EndPosition(aSpeed, aDeceleration, aCurrentPosition);
            return StartWithEndPosition(aSpeed, aCurrentTime, aCurrentPosition, endPosition);
        }

        public static DampFloat StartWithEndPosition(float aSpeed, float aCurrentTime, float aCurrentPosition, float aEndPosition)
        {
            // Below VELOCITY_EPSILON there is no motion and null is returned, which callers must
            // handle.
            if(Mathf.Abs(aSpeed) < VELOCITY_EPSILON) return null;

            var deceleration = DecelerationToReachTarget(aSpeed, aCurrentPosition, aEndPosition);
            return new DampFloat(aSpeed, deceleration, aCurrentTime, aCurrentPosition, aEndPosition);
        }

        public static float EndPosition(float aSpeed, float aDeceleration, float aCurrentPosition)
        {
            // The peak of speed·t − d·t² is reached at t = speed/(2d) and equals speed²/(4d);
            // speed 10 with deceleration 5 stops 5 units on.
            return ((aSpeed * aSpeed) / (4f * aDeceleration)) + aCurrentPosition;
        }

        public static float DecelerationToReachTarget(float aSpeed, float aCurrentPosition, float aEndPosition)
        {
            return DecelerationToReachTarget(aSpeed, aEndPosition - aCurrentPosition);
        }

        public static float DecelerationToReachTarget(float aSpeed, float aDistance)
        {
            var deceleration = ((aSpeed * aSpeed) / (4f * aDistance));
            // The sign is forced to match the speed so the curve always bends back against the
            // motion.
            return aSpeed < 0 ? -Mathf.Abs(deceleration) : Mathf.Abs(deceleration);
        }
    }
}
