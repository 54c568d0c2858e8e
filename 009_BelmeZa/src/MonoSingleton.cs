using UnityEngine;

namespace BelmeZa
{
   /// <summary>
   /// One instance of T: Awake registers it (T may be abstract, so the concrete subclass registers
   /// itself) and runs Init once; Instance finds or creates it on first use. One made on first use
   /// belongs to no scene and is kept across level loads.
   /// </summary>
   public abstract class MonoSingleton<T> : UnityBehaviour where T : MonoBehaviour
   {
      private static T s_Instance;

      public static bool IsInstantiated
      {
         get { return s_Instance != null; }
      }

      public static T Instance
      {
         get
         {
            if (s_Instance == null)
            {
               s_Instance = FindObjectOfType<T>();
               if (s_Instance == null && !typeof(T).IsAbstract)
               {
                  GameObject vGameObject = new GameObject(typeof(T).Name);
                  DontDestroyOnLoad(vGameObject);
                  s_Instance = vGameObject.AddComponent<T>();
               }
            }
            return s_Instance;
         }
      }

      public static T InstanceOrCreate
      {
         get { return Instance; }
      }

      protected void Awake()
      {
         if (s_Instance == null)
         {
            s_Instance = this as T;
         }
         Init();
      }

      protected virtual void Init()
      {
      }

      protected override void OnDestroy()
      {
         if (s_Instance == this)
         {
            s_Instance = null;
         }
         base.OnDestroy();
      }
   }
}
