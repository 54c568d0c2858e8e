/*
 * Static helpers that query the knight list held by the CombatManager singleton and load knight
 * visuals asynchronously. Each query reads GetKnightList afresh, so results reflect the list at
 * call time. InstantiateKnightAsync hands InstantiateKnightCoroutine to the CoroutineManager
 * singleton. The coroutine loads the knight's visual reference, instantiates it facing world
 * forward, disposes the reference, then reports the knight type and new GameObject through the
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class CombatKnightUtil
{
    public static int GetAliveKnightCount ()
    {
        ReadOnlyCollection<KnightController> aKnights = BelmeZa.MonoSingleton<CombatManager>.Instance.GetKnightList();
        int aKnightCount = 0;
        // Counts knights whose IsDead is false; walking backwards does not change the count, and
        // an empty list returns 0.
        for (int i = aKnights.Count - 1; i >= 0; i--)
        {
            if (!aKnights[i].IsDead())
                aKnightCount++;
        }

        return aKnightCount;
    }

    public static KnightController GetKnightByType(EKnightType aKnightType)
    {
        ReadOnlyCollection<KnightController> aKnights = BelmeZa.MonoSingleton<CombatManager>.Instance.GetKnightList();
        KnightController aKnightFinded = null;
        // Scanning from the end means that when several knights share a type, the one with the
        // highest index is returned; null when none matches.
        for (int i = aKnights.Count - 1; i >= 0; i--)
        {
            if (aKnights[i].GetKnightType() == aKnightType)
            {
                aKnightFinded = aKnights[i];
                break;
            }
        }

        return aKnightFinded;
    }

    #region Asynchronus Knight Instantiation

    /// <summary>
    /// Returns the list with dead knights only
    /// </summary>
    /// <returns>The dead knight list.</returns>
    public static List<KnightController> GetDeadKnightList ()
    {
        ReadOnlyCollection<KnightController> aAllKnights = BelmeZa.MonoSingleton<CombatManager>.Instance.GetKnightList();
        List<KnightController> aReturnedKnightList = new List<KnightController>();
        aReturnedKnightList.AddRange(aAllKnights);

        // Walks backwards so RemoveAt does not shift entries not yet visited; working on the copy
        // above leaves the manager's list unchanged.
        for (int i = aReturnedKnightList.Count - 1; i >= 0; i--)
        {
            if (!aReturnedKnightList[i].IsDead())
                aReturnedKnightList.RemoveAt(i);
        }

        return aReturnedKnightList;
    }

    public static void InstantiateKnightAsync (EKnightType aKnightToInstantiate, Vector3 aPosition, System.Action<EKnightType, GameObject> aOnInstantiationCompleted)
    {
        BelmeZa.MonoSingleton<CoroutineManager>.Instance.StartCoroutine(InstantiateKnightCoroutine(aKnightToInstantiate, aPosition, aOnInstantiationCompleted));
    }


    public static IEnumerator InstantiateKnightCoroutine (EKnightType aKnightToInstantiate, Vector3 aPosition, System.Action<EKnightType, GameObject> aOnInstantiationCompleted)
    {
        BelmeZa.RData knightVisual = EKnightMap.GetKnightData(aKnightToInstantiate).m_VisualReference;
        Coroutine playerLoading = knightVisual.Load();
        // Waits for the load coroutine to finish so target is ready for Instantiate below.
        yield return playerLoading;

        GameObject aKnight = Object.Instantiate(knightVisual.target, aPosition, Quaternion.LookRotation(Vector3.forward)) as GameObject;
        // The reference is disposed right after the instance is made, so target is read only
        // before this call.
        knightVisual.Dispose();

        if (aOnInstantiationCompleted != null)
        {
            aOnInstantiationCompleted.Invoke(aKnightToInstantiate, aKnight);
        }
    }

    #endregion
}
