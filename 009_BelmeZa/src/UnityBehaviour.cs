using UnityEngine;
using BelmeZa.CommonInterface.Unity;

namespace BelmeZa
{
   /// <summary>
   /// Base of the framework's and the game's behaviours; subclasses end their own OnDestroy with
   /// base.OnDestroy().
   /// </summary>
   public class UnityBehaviour : MonoBehaviour, IBaseUnityBehaviour
   {
      protected virtual void OnDestroy()
      {
      }
   }
}
