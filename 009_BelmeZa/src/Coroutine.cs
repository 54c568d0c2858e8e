/*
 * Runs a routine on a MonoBehaviour through a wrapper. The wrapper keeps every value of type T
 * that the routine yields and passes all other values to the engine. It is a
 * CustomYieldInstruction, so yielding it waits until the routine has run out. The engine Coroutine
 * handle is kept in coroutine.
 */
using System.Collections;
using UnityEngine;

namespace BelmeZa
{
   /// <summary>
   /// A coroutine that keeps the last value of type T its routine yielded; yielding it waits for the
   /// routine to end.
   /// </summary>
   public class Coroutine<T> : CustomYieldInstruction
   {
      public Coroutine coroutine;
      public T Value;
      private bool m_Done;

      public override bool keepWaiting
      {
         get { return !m_Done; }
      }

      internal IEnumerator Run(IEnumerator aRoutine)
      {
         while (aRoutine.MoveNext())
         {
            // Values of type T are consumed here and never reach the engine, and the last one
            // wins. A null Current never matches T, so it is yielded and waits one frame.
            if (aRoutine.Current is T)
            {
               Value = (T)aRoutine.Current;
            }
            else
            {
               yield return aRoutine.Current;
            }
         }
         // Set only when MoveNext returns false. Until then keepWaiting stays true.
         m_Done = true;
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
