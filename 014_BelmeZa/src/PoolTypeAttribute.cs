/*
 * Marker property attribute placed on the PoolType string of serialized pool entries.
 */
using UnityEngine;

namespace BelmeZa
{
    public class PoolTypeAttribute : PropertyAttribute
    {
    }
}
