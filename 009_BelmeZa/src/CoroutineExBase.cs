using System;
using UnityEngine;

namespace BelmeZa
{
   public abstract class CoroutineExBase
   {
      private static CoroutineOwner m_PersistentCoroutineOwner;
      internal Coroutine m_Coroutine;
      internal MonoBehaviour m_DeclaringMonoBehaviour;
      internal Exception m_Exception;
      private CoroutineExState m_State;

      /// <summary>
      /// Returns the state of this coroutine.
      /// </summary>
      public CoroutineExState State
      {
         // An inactive hierarchy halts Unity coroutines, so Running is reported as Paused; a
         // missing or destroyed owner always reads as Finished.
         get
         {
            if (m_DeclaringMonoBehaviour != null)
            {
               if (!m_DeclaringMonoBehaviour.gameObject.activeInHierarchy && m_State == CoroutineExState.Running)
               {
                  return CoroutineExState.Paused;
               }
               return m_State;
            }
            return CoroutineExState.Finished;
         }
         // Only records the state; the Unity coroutine itself is not started or stopped here.
         protected set
         {
            m_State = value;
         }
      }

      /// <summary>
      /// Returns the reference to the Unity coroutine that is managed by this coroutine.
      /// </summary>
      public Coroutine Coroutine
      {
         get
         {
            return m_Coroutine;
         }
      }

      /// <summary>
      /// Returns the stored exception if the coroutine encountered an error while being executed.
      /// </summary>
      public Exception Exception
      {
         get
         {
            return m_Exception;
         }
      }

      /// <summary>
      /// A persistent object that we use to keep track of actions that are intended to be as persistent as possible.
      /// </summary>
      protected static CoroutineOwner PersistentCoroutineOwner
      {
         get
         {
            // Unity's null check also catches a destroyed owner, so a new one is created after it
            // is destroyed.
            if (m_PersistentCoroutineOwner == null)
            {
               var go = new GameObject("PersistentCoroutineOwner");
               m_PersistentCoroutineOwner = go.AddComponent<CoroutineOwner>();
               // Keeps the owner across scene loads so coroutines registered on it survive.
               UnityEngine.Object.DontDestroyOnLoad(go);
            }
            return m_PersistentCoroutineOwner;
         }
      }

      /// <summary>
      /// Call this method to clean up this coroutine so that the garbage collector could collect it.
      /// </summary>
      protected virtual void CleanUp()
      {
         // Uses the field, not the property, so cleanup never creates an owner just to remove from
         // it.
         var owner = m_PersistentCoroutineOwner;
         if (owner != null)
         {
            owner.RemoveCoroutine(m_DeclaringMonoBehaviour, this);
         }
         m_Coroutine = null;
         m_DeclaringMonoBehaviour = null;
      }

      /// <summary>
      /// Interrupts the execution of this coroutine.
      /// </summary>
      public void Stop()
      {
         State = CoroutineExState.Finished;
      }

      /// <summary>
      /// Pause execution of this coroutine.
      /// </summary>
      public void Pause()
      {
         // Checks the raw field, so a coroutine reported Paused only because its object is
         // inactive is still paused here.
         if (m_State == CoroutineExState.Running)
         {
            State = CoroutineExState.Paused;
         }
      }

      /// <summary>
      /// Resume execution of this coroutine.
      /// </summary>
      public void Resume()
      {
         // Only an explicit Pause is undone; Finished is never revived.
         if (m_State == CoroutineExState.Paused)
         {
            State = CoroutineExState.Running;
         }
      }
   }
}
