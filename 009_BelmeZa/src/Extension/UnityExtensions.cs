/*
 * Lets any engine object be destroyed by a method call on itself.
 */
namespace BelmeZa.Extension.Unity
{
   public static class UnityExtensions
   {
      public static void Destroy(this UnityEngine.Object aObject)
      {
         UnityEngine.Object.Destroy(aObject);
      }
   }
}
