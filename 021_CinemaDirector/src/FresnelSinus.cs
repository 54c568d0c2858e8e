/*
 * Drives _FresnelColor and _FresnelStrength on a list of renderers, giving a looping pulse while
 * selected and a short flash when hurt. mIsSinusActive remembers the selection, so a hurt flash
 * can return to the pulse or to zero strength afterwards. Each of the public methods stops the
 * running coroutines first or restarts them, so the pulse and the flash never both write strength
 * in the same frame.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FresnelSinus : MonoBehaviour
{

    public Color mSelectedColor;
    public Color mHurtColor;
    public List<Renderer> mRendererList;

    private bool mIsSinusActive;

    void Start()
    {

    }

    IEnumerator DoTheSinus()
    {
        SetColor(mSelectedColor);

        float lSinus = 0.0f;
        while (mRendererList.Count > 0)
        {
            // (sin + 1) / 2 maps -1..1 onto 0..1. The phase advances 5 radians per second, so one
            // full pulse takes about 1.26 seconds (2π / 5).
            float lRatio = (Mathf.Sin(lSinus) + 1) * 0.5f;
            SetStrength(lRatio);
            lSinus += Time.deltaTime * 5.0f;
            yield return null;
        }
    }


    public void ActivateSelectedEffect()
    {
        mIsSinusActive = true;

        StartCoroutine("DoTheSinus");
    }

    public void DeactivateSelectedEffect()
    {
        mIsSinusActive = false;
        // Also stops a pending Hurt, so it cannot restart the pulse after deselection.
        StopAllCoroutines();

        foreach (var lRenderer in mRendererList)
        {
            lRenderer.material.SetFloat("_FresnelStrength", 0.0f);
        }
    }

    public void PlayHurt()
    {
        // Stopping the pulse first keeps it from overwriting the flash strength during the
        // 0.1-second hold.
        StopAllCoroutines();
        StartCoroutine("Hurt");
    }

    IEnumerator Hurt()
    {
        SetColor(mHurtColor);
        SetStrength(10.0f);

        yield return new WaitForSeconds(0.1f);

        if (mIsSinusActive) StartCoroutine("DoTheSinus");
        else SetStrength(0.0f);
    }

    void SetColor(Color aWantedColor)
    {
        foreach (var lRenderer in mRendererList)
        {
            lRenderer.material.SetColor("_FresnelColor", aWantedColor);
        }
    }

    void SetStrength(float aStrength)
    {
        foreach (var lRenderer in mRendererList)
        {
            lRenderer.material.SetFloat("_FresnelStrength", aStrength);
        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();

        mRendererList.Clear();
        mRendererList = null;
    }
}
