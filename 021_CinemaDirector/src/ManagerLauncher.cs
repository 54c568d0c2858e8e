using System;
using System.Linq;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Launches the managers: on its first frame it makes one live object for every class marked
/// [FrimaManager] or [AllalorManager] that the scene does not hold yet (main managers first),
/// then reports that the managers are launched.
/// </summary>
public class ManagerLauncher : MonoSingleton<ManagerLauncher>
{
    public static event Action OnManagersLaunched;

    private bool m_IsInit;

    public bool IsInit
    {
        get { return m_IsInit; }
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        Type[] vManagerTypes = typeof(ManagerLauncher).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t)
                && (t.IsDefined(typeof(FrimaManagerAttribute), false) || t.IsDefined(typeof(AllalorManager), false)))
            .OrderByDescending(t => t.IsDefined(typeof(AllalorManager), false) && ((AllalorManager)t.GetCustomAttributes(typeof(AllalorManager), false)[0]).m_IsMainManager)
            .ToArray();
        foreach (Type vType in vManagerTypes)
        {
            if (FindObjectOfType(vType) == null)
            {
                GameObject vManager = new GameObject(vType.Name);
                DontDestroyOnLoad(vManager);
                vManager.AddComponent(vType);
            }
        }
        m_IsInit = true;
        if (OnManagersLaunched != null)
        {
            OnManagersLaunched();
        }
    }
}
