using System;

namespace BelmeZa
{
   /// <summary>
   /// Null tests that also see destroyed engine objects as null, and delegate calls that do nothing
   /// when no one listens.
   /// </summary>
   public static class CSharpExtention
   {
      public static bool IsNull(this object aObject)
      {
         UnityEngine.Object lUnityObject = aObject as UnityEngine.Object;
         return ReferenceEquals(lUnityObject, null) ? aObject == null : lUnityObject == null;
      }

      public static bool IsNotNull(this object aObject)
      {
         return !IsNull(aObject);
      }

      public static void SafeInvoke(this Action aAction)
      {
         if (aAction != null) aAction();
      }

      public static void SafeInvoke<T>(this Action<T> aAction, T aArg)
      {
         if (aAction != null) aAction(aArg);
      }
   }
}
