/*
 * Plays one AnimInfo on a MultiSprite by keeping, for each curve, a cursor into the key frame list
 * and moving it as a time position advances. Play and Stop reset the position to the start or end
 * according to the sign of the time scale, and RecalcPositions places each cursor for that
 * position. Each Update walks the cursors toward the current position, shows the reached key's
 * frame, then advances the position by the frame time multiplied by the scale. When the position
 * passes an end, AnimEdge applies the play mode: stop, wrap around or reverse direction, firing
 * the first-frame or last-frame callback.
 */
using System;
using BelmeZa.Logging;
using UnityEngine;

namespace BelmeZa
{
public class AnimationController
{
    private static TaggedLogger m_Logger = TaggedLogger.Get(typeof(AnimationController).ToString());
    
    public enum PlayMode
    {
        PLAYMODE_ONCE = 0,
        PLAYMODE_LOOP = 1,
        PLAYMODE_PING_PONG = 2,
        PLAYMODE_PING_PONG_LOOP = 3
    }

    /// <summary>
    /// Per-curve cursor: m_CurrentFrame is a key index into the frame pool, and m_Trigger is set
    /// only for curves that have keys, which lets the trigger methods skip empty curves.
    /// </summary>
    private class AnimRuntime
    {
        public ushort m_CurrentFrame = AnimInfo.NULL_KEY;
        public bool m_Trigger;
    }
        
    public float AnimTimeScale { get { return m_AnimTimeScale;} set { m_AnimTimeScale = value; } }

    public Action OnFirstFrameTriggered;
    public Action OnLastFrameTriggered;

    private MultiSprite m_MultiSprite;
    private AnimInfo m_AnimInfo;
    private float m_AnimTimeScale = 1f;
    /// <summary>
    /// Starts as a loop, but nothing plays until Play is called, because m_IsStopped starts true.
    /// </summary>
    private PlayMode m_PlayMode = PlayMode.PLAYMODE_LOOP;
    /// <summary>
    /// Time position in seconds, ranging from 0 to the animation's length; the scale sign sets
    /// which way it moves.
    /// </summary>
    private float m_AnimPosition;

    private AnimRuntime[] m_AnimRun;

    private bool m_IsPaused;
    private bool m_IsStopped = true;

    private bool IsPlaying
    {
        get
        {
            return !m_IsPaused && !m_IsStopped;
        }
    }

    /// <summary>
    /// Places the cursors at position 0 right away, so SetAnimPosition and Update have cursors even
    /// before Play.
    /// </summary>
    public AnimationController( MultiSprite aMultiSprite, AnimInfo aAnimInfo, float aAnimTimeScale )
    {
        if(aAnimInfo==null) throw new ArgumentNullException("aAnimInfo");

        m_MultiSprite = aMultiSprite;
        m_AnimInfo = aAnimInfo;
        m_AnimTimeScale = aAnimTimeScale;

        RecalcPositions();
    }

    public void Destroy()
    {
        m_MultiSprite = null;
        m_AnimInfo = null;

        OnFirstFrameTriggered = null;
        OnLastFrameTriggered = null;
    }

    /// <summary>
    /// Restarts from the start, or from the end for a non-positive scale, and shows that frame
    /// without firing the callbacks.
    /// </summary>
    public void Play(PlayMode aPlayMode)
    {
        m_PlayMode = aPlayMode;
        m_IsPaused = false;
        m_IsStopped = false;
        Reset();        
    }

    /// <summary>
    /// Keeps the position and cursors, so Resume carries on from the same point.
    /// </summary>
    public void Pause()
    {
        m_IsPaused = true;
        m_IsStopped = false;
    }

    public void Resume()
    {
        m_IsPaused = false;
        m_IsStopped = false;
    }
    
    /// <summary>
    /// Rewinds like Play, showing the start or end frame, but leaves playback stopped.
    /// </summary>
    public void Stop()
    {
        m_IsPaused = false;
        m_IsStopped = true;
        Reset();
    }

    /// <summary>
    /// Finds the key whose frame index matches and moves every cursor and the position to it,
    /// showing that frame; if no key matches, nothing changes, and the play state is left as it is.
    /// </summary>
    public void SetAnimPosition(ushort aFrameIndex)
    {
        for (ushort _curveIdx = 0; _curveIdx < m_AnimRun.Length; ++_curveIdx)
        {
            var _animRun = m_AnimRun[_curveIdx];

            for (var _keyIdx = 0; _keyIdx < m_AnimInfo.m_FramePool.Count; ++_keyIdx)
            {
                var _keyFrame = m_AnimInfo.m_FramePool[_keyIdx];

                if (_keyFrame.m_Data.m_Index == aFrameIndex)
                {
                    _animRun.m_CurrentFrame = (ushort)_keyIdx;
                    m_AnimPosition = _keyFrame.m_Time;
                    m_MultiSprite.SetFrame((ushort)_keyFrame.m_Data.m_Index);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The position goes to 0 only for a positive scale; zero and negative scales start at the end.
    /// </summary>
    private void Reset()
    {
        m_AnimPosition = m_AnimTimeScale > 0 ? 0f : m_AnimInfo.m_AnimLen;
        RecalcPositions();

        if (m_AnimTimeScale > 0)
        {
            TriggerFirstFrame(false);
        }
        else
        {
            TriggerLastFrame(false);
        }
    }

    /// <summary>
    /// Rebuilds all cursors for the current m_AnimPosition by scanning each curve's key list from
    /// one end.
    /// </summary>
    private bool RecalcPositions()
    {
        m_AnimRun = new AnimRuntime[m_AnimInfo.m_AnimCurves.Count];

        int _currentCurve = 0;
        foreach (var _curve in m_AnimInfo.m_AnimCurves)
        {
            m_AnimRun[_currentCurve] = new AnimRuntime();

            var _prevKey = AnimInfo.NULL_KEY;
            var _currentKey = _curve.m_KeyFrameHorizontalHead;

            // A curve without keys keeps a null cursor and stays untriggered.
            if (_currentKey == AnimInfo.NULL_KEY)
            {
                if(_currentCurve < m_AnimRun.Length)
                    m_AnimRun[_currentCurve].m_CurrentFrame = AnimInfo.NULL_KEY;

                _currentCurve++;
                continue;
            }

            // Forward: the cursor settles on the last key whose time is below the position. With
            // keys at 0, 0.1 and 0.2 and a position of 0.15 it stops on the 0.1 key; at position 0
            // no key qualifies, so it stays on the head key.
            if (m_AnimTimeScale >= 0.0f)
            {
                for (; _currentKey != AnimInfo.NULL_KEY && m_AnimInfo.m_FramePool[_currentKey].m_Time < m_AnimPosition;
                    _currentKey = m_AnimInfo.m_FramePool[_currentKey].m_KeyRight)
                {
                    _prevKey = _currentKey;
                }

                if (_prevKey != AnimInfo.NULL_KEY)
                {
                    _currentKey = _prevKey;
                }

                if (_currentKey == AnimInfo.NULL_KEY)
                {
                    _currentKey = _prevKey;
                    if (_currentKey == AnimInfo.NULL_KEY)
                        throw new Exception("Internal error, seem a curve have no key frames");
                }
            }
            else
            {
                    
                // Backward: starts from the last key and stops on the earliest key whose time is
                // above the position. With keys at 0, 0.1 and 0.2 and a position of 0.15 it picks
                // the 0.2 key; a position at or past the last key's time keeps the last key.
                while (m_AnimInfo.m_FramePool[_currentKey].m_KeyRight != AnimInfo.NULL_KEY)
                    _currentKey = m_AnimInfo.m_FramePool[_currentKey].m_KeyRight;

                    
                for (; _currentKey != AnimInfo.NULL_KEY && m_AnimInfo.m_FramePool[_currentKey].m_Time > m_AnimPosition;
                    _currentKey = m_AnimInfo.m_FramePool[_currentKey].m_KeyLeft)
                {
                    _prevKey = _currentKey;
                }

                if (_prevKey != AnimInfo.NULL_KEY)
                {
                    _currentKey = _prevKey;
                }


                if (_currentKey == AnimInfo.NULL_KEY)
                {
                    _currentKey = _prevKey;

                    if (_currentKey == AnimInfo.NULL_KEY)
                        throw new Exception("Internal error, seem a curve have no key frames");
                }
            }

            if (_currentCurve < m_AnimRun.Length)
            {
                m_AnimRun[_currentCurve].m_CurrentFrame = _currentKey;
                m_AnimRun[_currentCurve].m_Trigger = true;
            }
            _currentCurve++;
        }
        return true;
    }

    /// <summary>
    /// Shows the frame for the current position first and only then advances the position, so a
    /// tick shows the state from before its own time step.
    /// </summary>
    public void Update()
    {
        if (!IsPlaying)
        {
            return;
        }

        bool changed = false;
        if (m_AnimTimeScale > 0)
        {
            // Reaching or passing the end hands over to AnimEdge, and on that tick no cursor is
            // moved.
            if (m_AnimPosition >= m_AnimInfo.m_AnimLen)
            {
                AnimEdge();
            }
            else
            {
                for (var _curveIdx = 0; _curveIdx < m_AnimRun.Length; ++_curveIdx)
                {
                    var _previousKey = m_AnimRun[_curveIdx].m_CurrentFrame;

                    // Moves right past every key whose time has been reached and leaves the cursor
                    // on the last key passed; if none was passed, the cursor stays where it was.
                    while (m_AnimRun[_curveIdx].m_CurrentFrame != AnimInfo.NULL_KEY &&
                           m_AnimPosition >= m_AnimInfo.m_FramePool[m_AnimRun[_curveIdx].m_CurrentFrame].m_Time)
                    {
                        _previousKey = m_AnimRun[_curveIdx].m_CurrentFrame;
                        m_AnimRun[_curveIdx].m_CurrentFrame = m_AnimInfo.m_FramePool[m_AnimRun[_curveIdx].m_CurrentFrame].m_KeyRight;
                        changed = true;
                    }
                    m_AnimRun[_curveIdx].m_CurrentFrame = _previousKey;
                }
            }
        }
        else
        {
            if (m_AnimPosition <= 0)
            {
                AnimEdge();
                // AnimEdge may have paused playback (once and ping-pong modes); if so, the update
                // returns before the position moves.
                if (!IsPlaying)
                    return;
            }
            else
            {
                for (var _curveIdx = 0; _curveIdx < m_AnimRun.Length; ++_curveIdx)
                {
                    var _previousKey = m_AnimRun[_curveIdx].m_CurrentFrame;

                    // Mirror of the forward walk: moves left past keys whose time is still ahead
                    // of the position.
                    while (m_AnimRun[_curveIdx].m_CurrentFrame != AnimInfo.NULL_KEY &&
                           m_AnimPosition < m_AnimInfo.m_FramePool[m_AnimRun[_curveIdx].m_CurrentFrame].m_Time)
                    {
                        _previousKey = m_AnimRun[_curveIdx].m_CurrentFrame;
                        m_AnimRun[_curveIdx].m_CurrentFrame = m_AnimInfo.m_FramePool[m_AnimRun[_curveIdx].m_CurrentFrame].m_KeyLeft;
                        changed = true;
                    }
                    m_AnimRun[_curveIdx].m_CurrentFrame = _previousKey;
                }
            }
        }

        // Only stepped curves are applied, and only when some cursor moved this tick; any other
        // interpolation logs a warning on every update.
        foreach (var _anim in m_AnimRun)
        {
            var _currentKey = _anim.m_CurrentFrame;
            if (_anim.m_CurrentFrame != AnimInfo.NULL_KEY)
            {
                var _frame = m_AnimInfo.m_FramePool[_currentKey];

                var _curve = m_AnimInfo.m_AnimCurves[_frame.m_CurveIndex];
                var _interpolationMode = _curve.m_Interpolation;

                switch (_interpolationMode)
                {
                    case AnimInfo.Interpolation.INTERPOLATION_NONE:
                        if (changed)
                            m_MultiSprite.SetFrame((ushort)_frame.m_Data.m_Index);
                        break;
                    default:
                        m_Logger.LogWarning("Interpolation not handled + " + _curve.m_Interpolation);
                        break;
                }
            }
        }
        // With a scale of -1 the position falls by one frame time per update, e.g. about 0.0167
        // seconds at 60 updates per second.
        m_AnimPosition += Time.deltaTime * m_AnimTimeScale;
    }

    /// <summary>
    /// Shows the head key's frame for each triggered curve and fires the callback only when asked:
    /// Reset passes false and AnimEdge passes true.
    /// </summary>
    private void TriggerFirstFrame(bool aDispatchEvent)
    {
        var _currentCurve = 0U;
        foreach (var _currentCurveInfo in m_AnimInfo.m_AnimCurves)
        {
            if (_currentCurve >= m_AnimRun.Length)
            {
                m_Logger.LogWarning("Missing trigger for curve " + _currentCurve +
                                  ", maybe you should call UpdateAnimTrigger?");
                break;
            }

            if (m_AnimRun[_currentCurve].m_Trigger)
            {
                m_MultiSprite.SetFrame((ushort)m_AnimInfo.m_FramePool[_currentCurveInfo.m_KeyFrameHorizontalHead].m_Data.m_Index);
            }
            _currentCurve++;
        }

        if (aDispatchEvent && OnFirstFrameTriggered != null)
            OnFirstFrameTriggered();
    }

    /// <summary>
    /// Walks each curve to its last key and shows that frame; the pool index check skips a curve
    /// whose walk found no key.
    /// </summary>
    private void TriggerLastFrame(bool aDispatchEvent)
    {
        var _currentCurve = 0U;

        foreach (var _currentCurveInfo in m_AnimInfo.m_AnimCurves)
        {
            var _key = _currentCurveInfo.m_KeyFrameHorizontalHead;
            var _lastKey = AnimInfo.NULL_KEY;

            while (_key != AnimInfo.NULL_KEY)
            {
                _lastKey = _key;
                _key = m_AnimInfo.m_FramePool[_key].m_KeyRight;
            }

            if (_currentCurve >= m_AnimRun.Length)
            {
                m_Logger.LogWarning("Missing trigger for curve " + _currentCurve +
                                  " , maybe you should call UpdateAnimTrigger?");
                break;
            }

            if (m_AnimRun[_currentCurve].m_Trigger && _lastKey < m_AnimInfo.m_FramePool.Count)
            {
                m_MultiSprite.SetFrame((ushort)m_AnimInfo.m_FramePool[_lastKey].m_Data.m_Index);
            }
            _currentCurve++;
        }

        if (aDispatchEvent && OnLastFrameTriggered != null)
            OnLastFrameTriggered();
    }

    /// <summary>
    /// Called when the position reaches an end; the ping-pong modes flip the sign of the scale, so
    /// the speed is kept, e.g. 1.5 becomes -1.5.
    /// </summary>
    private void AnimEdge()
    {
        switch (m_PlayMode)
        {
            // After the end callback the position is reset to the start of the travel direction
            // and playback is paused, without rebuilding the cursors.
            case PlayMode.PLAYMODE_ONCE:
                if (m_AnimTimeScale > 0)
                {
                    TriggerLastFrame(true);
                    m_AnimPosition = 0;
                }
                else
                {
                    TriggerFirstFrame(true);
                    m_AnimPosition = m_AnimInfo.m_AnimLen;
                }
                Pause();
                break;
            // Wraps the position to the opposite end and rebuilds the cursors so the next update
            // starts the walk over.
            case PlayMode.PLAYMODE_LOOP:
                if (m_AnimTimeScale > 0)
                {
                    TriggerLastFrame(true);
                    m_AnimPosition = 0f;
                }
                else
                {
                    TriggerFirstFrame(true);
                    m_AnimPosition = m_AnimInfo.m_AnimLen;
                }

                RecalcPositions();
                break;

            case PlayMode.PLAYMODE_PING_PONG:
            case PlayMode.PLAYMODE_PING_PONG_LOOP:
                if (m_AnimTimeScale > 0)
                {
                    TriggerLastFrame(true);
                    m_AnimTimeScale = -m_AnimTimeScale;
                    m_AnimPosition = m_AnimInfo.m_AnimLen;
                    RecalcPositions();
                }
                else
                {
                    TriggerFirstFrame(true);
                    m_AnimTimeScale = -m_AnimTimeScale;
                    m_AnimPosition = 0;

                    // Plain ping-pong pauses after the return leg reaches the start; the looping
                    // variant rebuilds the cursors and runs forward again.
                    if (m_PlayMode == PlayMode.PLAYMODE_PING_PONG)
                        Pause();
                    else
                        RecalcPositions();
                }

                break;

            default:
                throw new Exception("Invalid play mode");
        }
    }


}

}
