using System;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// GUILayout groups as scopes: each call begins a group and Dispose ends it, so a using block
    /// keeps Begin and End balanced.
    /// </summary>
    public static class AllalorGUILayout
    {
        public static VerticalSection Vertical(params GUILayoutOption[] aOptions)
        {
            GUILayout.BeginVertical(aOptions);
            return new VerticalSection();
        }

        public static HorizontalSection Horizontal(params GUILayoutOption[] aOptions)
        {
            GUILayout.BeginHorizontal(aOptions);
            return new HorizontalSection();
        }

        /// <summary>
        /// aScrollPosition is updated at once with the position the scroll view returns.
        /// </summary>
        public static ScrollViewSection ScrollView(ref Vector2 aScrollPosition, params GUILayoutOption[] aOptions)
        {
            aScrollPosition = GUILayout.BeginScrollView(aScrollPosition, aOptions);
            return new ScrollViewSection();
        }

        public static ScrollViewSection ScrollView(ref Vector2 aScrollPosition, GUIStyle aStyle, params GUILayoutOption[] aOptions)
        {
            aScrollPosition = GUILayout.BeginScrollView(aScrollPosition, aStyle, aOptions);
            return new ScrollViewSection();
        }

        public static BackgroundColorSection BackgroundColor(Color aColor)
        {
            return new BackgroundColorSection(aColor);
        }
    }

    public struct VerticalSection : IDisposable
    {
        public void Dispose()
        {
            GUILayout.EndVertical();
        }
    }

    public struct HorizontalSection : IDisposable
    {
        public void Dispose()
        {
            GUILayout.EndHorizontal();
        }
    }

    public struct ScrollViewSection : IDisposable
    {
        public void Dispose()
        {
            GUILayout.EndScrollView();
        }
    }
}
