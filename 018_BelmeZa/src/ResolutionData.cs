/*
 * Serializable description of one resolution tier: its index, the inclusive screen-height range it
 * covers, its reference height, and a name string.
 */
using System;
using BelmeZa;
using UnityEngine;

namespace BelmeZa
{
    [Serializable]
    public class ResolutionData
    {
        /// <summary>
        /// -1 marks an entry with no assigned tier; lookups elsewhere match on this field, not on
        /// list position.
        /// </summary>
        public int m_ResolutionIndex = -1;
        public int m_MaxHeight;
        public int m_MinHeight;
        public int m_ReferenceHeight;
        public string m_ResolutionNameInEnum;

        public override string ToString()
        {
            return string.Format("ResolutionData(index={0}, MinHeight={1}, MaxHeight={2}, ReferenceHeight={3}, ResolutionNameInEnum={4})",
                m_ResolutionIndex, 
                m_MinHeight, 
                m_MaxHeight, 
                m_ReferenceHeight,
                m_ResolutionNameInEnum);
        }
    }
}
