using System.Collections;
using UnityEngine;

namespace BelmeZa
{
   /// <summary>
   /// A coroutine that keeps the last value of type T its routine yielded.
   /// </summary>
   public class Coroutine<T>
   {
      public Coroutine coroutine;
      public T Value;

      internal IEnumerator Run(IEnumerator aRoutine)
      {
         while (aRoutine.MoveNext())
         {
            if (aRoutine.Current is T)
            {
               Value = (T)aRoutine.Current;
            }
            else
            {
               yield return aRoutine.Current;
            }
         }
      }
   }

   public static class CoroutineExtensions
   {
      public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour aBehaviour, IEnumerator aRoutine)
      {
         Coroutine<T> lCoroutine = new Coroutine<T>();
         lCoroutine.coroutine = aBehaviour.StartCoroutine(lCoroutine.Run(aRoutine));
         return lCoroutine;
      }

      public static Coroutine StartCoroutineAdvanced(this MonoBehaviour aBehaviour, IEnumerator aRoutine)
      {
         return aBehaviour.StartCoroutine(aRoutine);
      }
   }
}
