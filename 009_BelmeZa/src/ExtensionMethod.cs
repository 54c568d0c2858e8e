/*
 * Adds helpers for GameObject and Transform hierarchies: component lookup, layer and action
 * propagation, reparenting, name search and destruction checks. GameObject overloads forward to
 * the Transform versions, which do the work. Recursive helpers walk children depth-first through
 * Transform enumeration.
 */
using System;
using UnityEngine;

namespace BelmeZa
{
   public static class ExtensionMethod
   {
      /// <summary>
      /// Adds a new T only when GetComponent finds none, so repeated calls reuse the existing
      /// component.
      /// </summary>
      public static T AddComponentIfMissing<T>(this GameObject aGo) where T : Component
      {
         var outComponet = aGo.GetComponent<T>();
         if (outComponet == null)
         {
            outComponet = aGo.AddComponent<T>();
         }
         return outComponet;
      }

      public static void SetLayerOnChildren(this GameObject aTarget, LayerMask aLayerMask, bool aSetOnSelfToo = true)
      {
         SetLayerOnChildren(aTarget.transform, aLayerMask, aSetOnSelfToo);
      }
      public static void SetLayerOnChildren(this GameObject aTarget, string aLayerName, bool aSetOnSelfToo = true)
      {
         SetLayerOnChildren(aTarget.transform, aLayerName, aSetOnSelfToo);
      }
      public static void SetLayerOnChildren(this GameObject aTarget, Int32 aLayerValue, bool aSetOnSelfToo = true)
      {
         SetLayerOnChildren(aTarget.transform, aLayerValue, aSetOnSelfToo);
      }

      /// <summary>
      /// For a mask with one bit set, value 256 (bit 8) gives Log2 of 8, which becomes the layer
      /// passed on.
      /// </summary>
      public static void SetLayerOnChildren(this Transform aTarget, LayerMask aLayerMask, bool aSetOnSelfToo = true)
      {
         // LayerMask.value is the bitmask; its bit index is the layer number.
         SetLayerOnChildren(aTarget, Mathf.RoundToInt(Mathf.Log(aLayerMask.value, 2)), aSetOnSelfToo);
      }
      public static void SetLayerOnChildren(this Transform aTarget, string aLayerName, bool aSetOnSelfToo = true)
      {
         SetLayerOnChildren(aTarget, LayerMask.NameToLayer(aLayerName), aSetOnSelfToo);
      }
      /// <summary>
      /// The recursive call uses the default true, so every descendant is set even when the root is
      /// skipped.
      /// </summary>
      public static void SetLayerOnChildren(this Transform aTarget, Int32 aLayerValue, bool aSetOnSelfToo = true)
      {
         if (aSetOnSelfToo)
         {
            aTarget.gameObject.layer = aLayerValue;
         }

         foreach (Transform child in aTarget)
         {
            SetLayerOnChildren(child, aLayerValue);
         }
      }

      /// <summary>
      /// Recursion uses the default true, so aAction runs on every descendant, each parent before
      /// its children.
      /// </summary>
      public static void DoActionOnChildren(this GameObject aTarget, Action<GameObject> aAction, bool aActionOnSelf = true)
      {
         if (aActionOnSelf)
         {
            aAction(aTarget);
         }
         foreach (Transform child in aTarget.transform)
         {
            DoActionOnChildren(child.gameObject, aAction);
         }
      }

      public static void ChangeParent(this GameObject aTarget, Transform aParent, bool aWorldPositionStays = true)
      {
         ChangeParent(aTarget.transform, aParent, aWorldPositionStays);
      }
      public static void ChangeParent(this Transform aTarget, GameObject aParent, bool aWorldPositionStays = true)
      {
         ChangeParent(aTarget, aParent.transform, aWorldPositionStays);
      }
      public static void ChangeParent(this GameObject aTarget, GameObject aParent, bool aWorldPositionStays = true)
      {
         ChangeParent(aTarget.transform, aParent.transform, aWorldPositionStays);
      }
      /// <summary>
      /// All ChangeParent overloads end here; with aWorldPositionStays true, the object keeps its
      /// world position, rotation and scale.
      /// </summary>
      public static void ChangeParent(this Transform aTarget, Transform aParent, bool aWorldPositionStays = true)
      {
         aTarget.SetParent(aParent, aWorldPositionStays);
      }

      /// <summary>
      /// Checks aTarget itself first, then each child subtree in order, and returns the first match
      /// or null.
      /// </summary>
      public static Transform FindChildByName(this Transform aTarget, string aName)
      {
         if (aTarget.name == aName)
         {
            return aTarget;
         }

         foreach (Transform child in aTarget)
         {
            var trans = FindChildByName(child, aName);
            if (trans != null)
            {
               return trans;
            }
         }

         return null;
      }

      /// <summary>
      /// Unity's overloaded == treats a destroyed object as null, so this is true for null
      /// references and for destroyed objects alike.
      /// </summary>
      public static bool IsDestroyed(this GameObject aTarget)
      {
         return aTarget == null || object.ReferenceEquals(aTarget, null);
      }

      public static bool IsDestroyed(this MonoBehaviour aTarget)
      {
         return aTarget == null || object.ReferenceEquals(aTarget, null);
      }
   }
}
