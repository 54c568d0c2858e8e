/*
 * Hides a canvas and the listed objects while the atlases of the listed images load for the
 * current resolution. Once every atlas reports loaded, it shows them one frame later and removes
 * itself. With no images, or with asset bundles inactive, it removes itself in Awake without
 * hiding anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using BelmeZa;

public class ScreenLoadingHandler : MonoBehaviour
{
    public Canvas m_Canvas;

    public List<ImageIgloo> m_ImageIgloo = new List<ImageIgloo>();
    public List<GameObject> m_GameObjectToDeactivate = new List<GameObject>();

    private bool m_Update = true;

    private void Awake()
    {
        if (m_ImageIgloo.Count > 0 && AssetBundleManager.IsInstantiated && AssetBundleManager.Instance.AssetBundleActive)
        {
            m_Update = true;
            ActivateScreen(false);
        }
        else
        {
            // Destroy(this) removes only this component, so the canvas keeps whatever state it
            // already had.
            Destroy(this);
        }
    }

    void Update()
    {
        if (!m_Update)
            return;

        bool aFinish = true;
        for (int i = 0; i < m_ImageIgloo.Count; i++)
        {
            // Null entries count as loaded, so a list of only nulls finishes on the first frame.
            if (m_ImageIgloo[i] == null)
                continue;

            RData resData = m_ImageIgloo[i].Atlas.GetEntry( ResolutionIglooConfig.Instance.m_CurrentResolution);
            if (resData.IsLoaded == false)
            {
                aFinish = false;
                break;
            }
        }

        if (aFinish)
        {
            // The flag is cleared before the coroutine starts, so later frames return early and
            // the coroutine starts only once.
            m_Update = false;
            StartCoroutine(ActivateScreenAfterOnFrame());
        }
    }

    IEnumerator ActivateScreenAfterOnFrame()
    {
        yield return null;
        ActivateScreen(true);
        Destroy(this);
    }

    void ActivateScreen(bool aActivate)
    {
        m_Canvas.enabled = aActivate;

        for (int i = 0; i < m_GameObjectToDeactivate.Count; i++)
        {
            m_GameObjectToDeactivate[i].SetActive(aActivate);
        }
    }
}
