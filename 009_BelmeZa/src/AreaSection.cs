/*
 * Wraps GUILayout.BeginArea and EndArea in a disposable struct, so a using block opens a fixed
 * screen area for automatic layout and closes it when the block ends. Each constructor passes its
 * arguments to the matching BeginArea overload. Dispose ends the area, so the calls stay paired
 * even if the block exits early.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
   public struct AreaSection : IDisposable
   {
      /// <summary>
      /// Controls laid out before Dispose are positioned inside aScreenRect.
      /// </summary>
      public AreaSection(Rect aScreenRect)
      {
         GUILayout.BeginArea(aScreenRect);
      }

      public AreaSection(Rect screenRect, string text)
      {
         GUILayout.BeginArea(screenRect, text);
      }

      public AreaSection(Rect screenRect, Texture image)
      {
         GUILayout.BeginArea(screenRect, image);
      }

      public AreaSection(Rect screenRect, GUIContent content)
      {
         GUILayout.BeginArea(screenRect, content);
      }

      public AreaSection(Rect screenRect, GUIStyle style)
      {
         GUILayout.BeginArea(screenRect, style);
      }

      public AreaSection(Rect screenRect, string text, GUIStyle style)
      {
         GUILayout.BeginArea(screenRect, text, style);
      }

      public AreaSection(Rect screenRect, Texture image, GUIStyle style)
      {
         GUILayout.BeginArea(screenRect, image, style);
      }

      public AreaSection(Rect screenRect, GUIContent content, GUIStyle style)
      {
         GUILayout.BeginArea(screenRect, content, style);
      }

      /// <summary>
      /// Calls "Unity.GUILayout.EndArea".
      /// </summary>
      public void Dispose()
      {
         GUILayout.EndArea();
      }
   }
}
