/*
 * Prepares the scene used for the quality measurement and reports how long that took.
 * GenerateObjects waits one frame, turns off the iOS camera and leaves only the first knight,
 * enemy and effect object of each list active. It then waits another frame and passes the elapsed
 * real time to the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

public class QualityTesterNex : MonoBehaviour, IQualityTester
{
    public GameObject[] m_KnightInSceneList;
    public GameObject[] m_EnemyInSceneList;
    public GameObject[] m_FxInSceneList;
    public GameObject m_CameraIOS;
    public GameObject m_CameraAndroid;

    public IEnumerator GenerateObjects(System.Action<float> a_TimeToProcess)
    {
        float l_TimeToFindDevice = Time.realtimeSinceStartup;
        yield return null;

        m_CameraIOS.SetActive(false);

        for (int i = 0; i < m_KnightInSceneList.Length; ++i)
        {
            bool l_Value = (i == 0) ? true : false;
            m_KnightInSceneList[i].SetActive(l_Value);
        }
        for (int i = 0; i < m_EnemyInSceneList.Length; ++i)
        {
            bool l_Value = (i == 0) ? true : false;
            m_EnemyInSceneList[i].SetActive(l_Value);
        }
        for (int i = 0; i < m_FxInSceneList.Length; ++i)
        {
            bool l_Value = (i == 0) ? true : false;
            m_FxInSceneList[i].SetActive(l_Value);
        }

        yield return null;

        // The elapsed time spans both frame waits: a start at 10.00 s and an end at 10.05 s
        // reports 0.05.
        l_TimeToFindDevice = Time.realtimeSinceStartup - l_TimeToFindDevice;
        if (a_TimeToProcess != null)
        {
            a_TimeToProcess(l_TimeToFindDevice);
        }
    }

    public void StartTest()
    {

    }

    public void StopTest()
    {

    }
}
