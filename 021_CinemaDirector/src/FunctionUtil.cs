/*
 * Extension methods that add index-based loops, lookups and random picks to lists, read-only
 * collections and arrays, plus Vector3 component setters and small numeric helpers. Each loop
 * walks by index and calls the delegate directly. Vector3 is a struct, so the setters change and
 * return a copy and leave the caller's variable untouched unless it is reassigned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public static class FunctionUtil
{

    public static void uForEach<T>(this List<T> aList, Action<T> aAction)
    {
        for (int i = 0; i < aList.Count; i++)
            aAction(aList[i]);
    }

    public static void uForEach<T>(this ReadOnlyCollection<T> aCollection, Action<T> aAction)
    {
        for (int i = 0; i < aCollection.Count; i++)
            aAction(aCollection[i]);
    }

    public static void uForEach<T>(this T[] aCollection, Action<T> aAction)
    {
        for (int i = 0; i < aCollection.Length; i++)
            aAction(aCollection[i]);
    }

    public static T uFind<T>(this ReadOnlyCollection<T> aCollection, Func<T, bool> aAction)
        where T : class
    {
        for (int i = 0; i < aCollection.Count; i++)
            if (aAction(aCollection[i]))
                return aCollection[i];

        return null;
    }

    public static int uFindIndex<T>(this List<T> aCollection, T aItem)
        where T : class
    {
        int aIndex = -1;
        for (int i = 0; i < aCollection.Count; i++)
            if (aCollection[i] == aItem)
            {
                aIndex = i;
                break;
            }

        return aIndex;
    }

    public static void uRemovableForEach<T>(this List<T> aList, Func<T, bool> aAction)
    {
        // Iterates backwards so removing an item does not skip the one after it.
        for (int i = aList.Count - 1; i >= 0; i--)
            if (aAction(aList[i]))
                aList.RemoveAt(i);
    }

    public static T uGetOne<T>(this List<T> aList)
        where T : class
    {
        if (aList.Count != 0)
            return aList[UnityEngine.Random.Range(0, aList.Count)];
        else
            return null;
    }

    public static List<T> uGetRandom<T>(this List<T> aList, int aAmount)
        where T : class
    {
        if (aList.Count == 0)
        {
            return new List<T>();
        }

        if (aList.Count == aAmount)
        {
            return new List<T>(aList);
        }

        // When aAmount exceeds Count, every item is returned in random order; for example, Count 3
        // with aAmount 5 yields 3 items.
        int aNumber = Mathf.Min(aList.Count, aAmount);
        List<T> aReturnedList = new List<T>(aNumber);

        // Draws random indices until enough distinct items are collected; repeated draws are
        // skipped, so the number of iterations varies.
        while (aReturnedList.Count < aNumber)
        {
            int aNewNumber = UnityEngine.Random.Range(0, aList.Count);
            if (!aReturnedList.Contains(aList[aNewNumber]))
            {
                aReturnedList.Add(aList[aNewNumber]);
            }
        }

        return aReturnedList;
    }
    #region ------- VECTOR PATCH -------

    public static Vector3 uSetY(this Vector3 aVector, float aY)
    {
        aVector.y = aY;
        return aVector;
    }

    public static Vector3 uSetZ(this Vector3 aVector, float aZ)
    {
        aVector.z = aZ;
        return aVector;
    }

    public static Vector3 uSetX(this Vector3 aVector, float aX)
    {
        aVector.x = aX;
        return aVector;
    }

    public static Vector3 uAddRandomOffset(this Vector3 aVector, float aRadius)
    {
        // Each axis gets its own offset in [0, aRadius], so the shift is only positive and spans a
        // cube rather than a sphere.
        aVector.Set(aVector.x + UnityEngine.Random.value * aRadius,
                    aVector.y + UnityEngine.Random.value * aRadius,
                    aVector.z + UnityEngine.Random.value * aRadius);

        return aVector;
    }

    /// <summary>
    /// Whether the point lies inside the (convex) polygon on the ground plane (x, z).
    /// </summary>
    public static bool IsInsidePoly(this Vector3 aPoint, Vector3[] aPoly)
    {
        return MathUtil.IsInsidePoly(aPoint, aPoly);
    }
    #endregion


    public static float uGetRandom(this Range aRange)
    {
        // The float overload of Random.Range includes both Min and Max.
        return UnityEngine.Random.Range(aRange.Min, aRange.Max);
    }

    public static float uSquared(this float aFloat)
    {
        return aFloat * aFloat;
    }
}
