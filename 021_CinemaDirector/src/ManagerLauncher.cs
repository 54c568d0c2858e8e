using System;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Launches the managers: on its first frame it makes one live object for every class marked
/// with a manager attribute that the scene does not hold yet.
/// </summary>
public class ManagerLauncher : MonoSingleton<ManagerLauncher>
{
    private bool m_IsInit;

    public bool IsInit
    {
        get { return m_IsInit; }
    }

    /// <summary>
    /// ApplicationManager makes the launcher and keeps it across scenes.
    /// </summary>
    private void Start()
    {
        foreach (Type vType in typeof(ManagerLauncher).Assembly.GetTypes())
        {
            if ((vType.IsDefined(typeof(FrimaManagerAttribute), false) || vType.IsDefined(typeof(AllalorManager), false)) && FindObjectOfType(vType) == null)
            {
                GameObject vManager = new GameObject(vType.Name);
                DontDestroyOnLoad(vManager);
                vManager.AddComponent(vType);
            }
        }
        m_IsInit = true;
    }
}
