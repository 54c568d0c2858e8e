/*
 * Runs two DampFloat curves, one per axis, as a single 2D damped move. Update advances each live
 * axis, drops any that finish, and returns true once both are done. An axis whose speed is below
 * the epsilon never gets a curve and stays at its start. The Start overload taking an end function
 * lets a caller move the predicted stop, for example to snap it to an item, and re-aims the speed
 * at the moved point.
 */
using BelmeZa;
using System;
using UnityEngine;

namespace BelmeZa
{
    public class DampVector2
    {
        public const float  VELOCITY_EPSILON        = 0.001f;

        protected DampFloat m_DampingX              = null;
        protected DampFloat m_DampingY              = null;
        private Vector2     m_LastValue;

        /// <summary>
        /// Each axis derives its own deceleration so that it stops exactly on that axis's end
        /// value.
        /// </summary>
        private DampVector2(Vector2 aSpeed, float aStartTime, Vector2 aStartPosition, Vector2 aEndPosition)
        {
            m_DampingX = DampFloat.StartWithEndPosition(aSpeed.x, aStartTime, aStartPosition.x, aEndPosition.x);
            m_DampingY = DampFloat.StartWithEndPosition(aSpeed.y, aStartTime, aStartPosition.y, aEndPosition.y);
            m_LastValue = aStartPosition;
        }

        public bool Update(float aCurrentTime, out Vector2 aValue)
        {
            // A finished or missing axis keeps reporting its last value (its end, or its start).
            float x = m_LastValue.x;
            float y = m_LastValue.y;
            bool finishedX = m_DampingX == null || m_DampingX.Update(aCurrentTime, out x);
            bool finishedY = m_DampingY == null || m_DampingY.Update(aCurrentTime, out y);

            // Finished axes are released, so later calls report the stored end value instead of
            // evaluating the curve again.
            if(m_DampingX != null)
            { 
                if(finishedX)
                {
                    m_DampingX = null;
                }
            }
            if(m_DampingY != null)
            { 
                if(finishedY)
                {
                    m_DampingY = null;
                }
            }

            bool finished = finishedX && finishedY;
            aValue = m_LastValue = new Vector2(x,y);
            return finished;
        }

        public static DampVector2 Start(Vector2 aSpeed, Vector2 aDeceleration, float aCurrentTime, Vector2 aCurrentPosition, Func<Vector2, Vector2> aEndPosition)
        {
            aDeceleration.x = aSpeed.x < 0 ? -Mathf.Abs(aDeceleration.x) : Mathf.Abs(aDeceleration.x);
            aDeceleration.y = aSpeed.y < 0 ? -Mathf.Abs(aDeceleration.y) : Mathf.Abs(aDeceleration.y);

             // The first prediction uses the original speed; the end function may move it
             // anywhere, even behind the start.
             var endPos = aEndPosition(EndPosition(aSpeed, aDeceleration, aCurrentPosition));

             // Each speed component is turned towards the moved end, its deceleration is
             // re-signed, and the prediction is run through the function again. For example, speed
             // x 10, deceleration 5 and start 0 predict 5; a moved end of -3 flips the speed to
             // -10, so the new prediction is -5.
             aSpeed.x = aCurrentPosition.x > endPos.x ? -Mathf.Abs(aSpeed.x) : Mathf.Abs(aSpeed.x);
             aSpeed.y = aCurrentPosition.y > endPos.y ? -Mathf.Abs(aSpeed.y) : Mathf.Abs(aSpeed.y);

             aDeceleration.x = aSpeed.x < 0 ? -Mathf.Abs(aDeceleration.x) : Mathf.Abs(aDeceleration.x);
             aDeceleration.y = aSpeed.y < 0 ? -Mathf.Abs(aDeceleration.y) : Mathf.Abs(aDeceleration.y);

             endPos = aEndPosition(EndPosition(aSpeed, aDeceleration, aCurrentPosition));
             // The final start derives fresh decelerations that stop exactly on endPos, so the
             // decelerations above only shape the prediction.
             return Start(aSpeed, aCurrentTime, aCurrentPosition, endPos);
        }

        public static DampVector2 Start(Vector2 aSpeed, Vector2 aDeceleration, float aCurrentTime, Vector2 aCurrentPosition)
        {
            // With the identity end function, the move stops where its speed and deceleration
            // naturally take it.
            return Start(aSpeed,aDeceleration,aCurrentTime,aCurrentPosition, a => a);
        }

        public static DampVector2 Start(Vector2 aSpeed, float aCurrentTime, Vector2 aCurrentPosition, Vector2 aEndPosition)
        {
            // Returns null when the overall speed is negligible; an axis can still be skipped
            // alone by its own epsilon check.
            if(aSpeed.magnitude < VELOCITY_EPSILON) return null;

            return new DampVector2(aSpeed, aCurrentTime, aCurrentPosition, aEndPosition);
        }

        public static Vector2 EndPosition(Vector2 aSpeed, Vector2 aDeceleration, Vector2 aCurrentPosition)
        {
            return new Vector2(DampFloat.EndPosition(aSpeed.x, aDeceleration.x, aCurrentPosition.x), DampFloat.EndPosition(aSpeed.y, aDeceleration.y, aCurrentPosition.y));
        }
    }
}
