/*
 * Sets GUI.contentColor, which tints text and icons, until Dispose restores the color saved at
 * construction.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
   public class ContentColorSection : IDisposable
   {
      private Color mCurrentColor;

      public ContentColorSection(Color aColor)
      {
         mCurrentColor = GUI.contentColor;
         GUI.contentColor = aColor;
      }
      public void Dispose()
      {
         GUI.contentColor = mCurrentColor;
      }
   }
}
