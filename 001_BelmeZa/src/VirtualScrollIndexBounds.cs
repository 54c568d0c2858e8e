/*
 * Tracks a window of list indices, from Begin inclusive to End exclusive, at most a fixed desired
 * count wide, centred on Mid and clamped to the list length set by SetMaxEnd. Each setter marks
 * NeedUpdate. The caller reads the new bounds, compares them with the Previous values, then calls
 * Updated to snapshot them and clear the flag.
 */
using UnityEngine;

namespace BelmeZa
{
    public class VirtualScrollIndexBounds
    {
        private readonly int m_MaxDesiredCount;
        private int m_MaxEnd;

        public VirtualScrollIndexBounds(int aMaxDesiredCount)
        {
            m_MaxDesiredCount = aMaxDesiredCount;
            // Both start at -1, so the first SetMaxEnd or SetMid with a real value is not skipped
            // as unchanged.
            m_MaxEnd = -1;
            Mid = -1;
        }

        public int PreviousBegin { get; private set; }
        public int PreviousEnd { get; private set; }
        public int PreviousMid { get; private set; }

        public int Begin { get; private set; }
        public int End { get; private set; }
        public int Mid { get; private set; }

        public int MaxCount { get; private set; }

        public bool NeedUpdate { get; private set; }
        public bool MidIndexChanged => Mid != PreviousMid;

        public void Updated()
        {
            PreviousBegin = Begin;
            PreviousEnd = End;
            PreviousMid = Mid;
            NeedUpdate = false;
        }

        public void SetMaxEnd(int aMaxEnd)
        {
            if (m_MaxEnd == aMaxEnd) return;

            m_MaxEnd = aMaxEnd;

            MaxCount = Mathf.Min(m_MaxEnd, m_MaxDesiredCount);
            // With fewer items than desired, the window covers the whole list; e.g. a desired
            // count of 10 and max end 6 give MaxCount 6 and End 6.
            End = MaxCount < m_MaxDesiredCount ? MaxCount : Begin + MaxCount;
            if (End >= m_MaxEnd)
            {
                End = m_MaxEnd;
                Begin = Mathf.Max(0, End - MaxCount);
            }

            NeedUpdate = true;
        }

        public void SetMid(int aValue)
        {
            var offset = aValue - Mid;
            if (offset == 0) return;

            Mid = aValue;

            // E.g. desired count 10 and max end 50: Mid 20 gives Begin 15, End 25; Mid 48 gives
            // End 53, which is clamped to 50 with Begin moved back to 40.
            Begin = MaxCount < m_MaxDesiredCount ? 0 : Mathf.Max(0, Mathf.FloorToInt(Mid - MaxCount * 0.5f));
            End = MaxCount < m_MaxDesiredCount ? MaxCount : Begin + MaxCount;
            if (End >= m_MaxEnd)
            {
                End = m_MaxEnd;
                Begin = Mathf.Max(0, End - MaxCount);
            }

            NeedUpdate = true;
        }

        public bool Contains(int aIndex)
        {
            return aIndex >= Begin && aIndex < Mathf.Max(End, m_MaxDesiredCount);
        }
    }
}
