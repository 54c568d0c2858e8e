using System.Collections;
using UnityEngine;

namespace BelmeZa
{
   /// <summary>
   /// Runs several coroutines side by side; the returned coroutine ends when all of them have ended.
   /// Null entries are skipped.
   /// </summary>
   public static class MultiRoutine
   {
      public static Coroutine StartCoroutines(MonoBehaviour aBehaviour, params Coroutine[] aCoroutines)
      {
         return aBehaviour.StartCoroutine(WaitAll(aCoroutines));
      }

      public static Coroutine StartCoroutines(MonoBehaviour aBehaviour, params IEnumerator[] aRoutines)
      {
         Coroutine[] lCoroutines = new Coroutine[aRoutines.Length];
         for (int i = 0; i < aRoutines.Length; ++i)
         {
            if (aRoutines[i] != null)
            {
               lCoroutines[i] = aBehaviour.StartCoroutine(aRoutines[i]);
            }
         }
         return StartCoroutines(aBehaviour, lCoroutines);
      }

      private static IEnumerator WaitAll(Coroutine[] aCoroutines)
      {
         foreach (Coroutine lCoroutine in aCoroutines)
         {
            if (lCoroutine != null)
            {
               yield return lCoroutine;
            }
         }
      }
   }
}
