using UnityEngine;

namespace BelmeZa
{
   /// <summary>
   /// Persistent behaviour that runs coroutines meant to outlive their declaring behaviour.
   /// </summary>
   public class CoroutineOwner : MonoBehaviour
   {
      public void RemoveCoroutine(MonoBehaviour aDeclaringBehaviour, CoroutineExBase aCoroutine)
      {
         if (aCoroutine.Coroutine != null)
         {
            StopCoroutine(aCoroutine.Coroutine);
         }
      }
   }
}
