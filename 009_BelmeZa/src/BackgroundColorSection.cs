/*
 * Sets GUI.backgroundColor for the span of a using block, saving the previous color first and
 * restoring it on Dispose.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
   public class BackgroundColorSection : IDisposable
   {
      private Color mCurrentColor;

      public BackgroundColorSection(Color aColor)
      {
         mCurrentColor = GUI.backgroundColor;
         GUI.backgroundColor = aColor;
      }
      public void Dispose()
      {
         GUI.backgroundColor = mCurrentColor;
      }
   }
}
