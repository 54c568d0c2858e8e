/*
 * Sets GUI.color inside a using block and restores the color saved at construction on Dispose.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
   public class ColorSection : IDisposable
   {
      private Color mCurrentColor;

      public ColorSection(Color aColor)
      {
         mCurrentColor = GUI.color;
         GUI.color = aColor;
      }
      public void Dispose()
      {
         GUI.color = mCurrentColor;
      }
   }
}
