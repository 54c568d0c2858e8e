/*
 * Hides its game object at the Fastest quality level, checking the level once in Awake and again
 * on every quality change. It never reactivates the object when the level rises again.
 */
using UnityEngine;
using BelmeZa;

public class QualityObjectDisabler : MonoBehaviour 
{
    protected virtual void Awake()
    {
        if (MonoSingleton<QualityManager>.Instance != null)
        {
            QualityManager.OnQualityChange += OnQualityChanged;
        }

        // Applied at once, so an object created while the level is already Fastest is hidden
        // immediately.
        OnQualityChanged(MonoSingleton<QualityManager>.Instance.CurrentQuality, null);
    }

    protected virtual void OnDestroy()
    {
        if (MonoSingleton<QualityManager>.Instance != null)
        {
            QualityManager.OnQualityChange -= OnQualityChanged;
        }
    }

    protected virtual void OnQualityChanged(int aQuality, BelmeZa.QualitySettings aQualitySetting)
    {
        if (aQuality == (int)EQualitySettings.Fastest)
        {
            gameObject.SetActive(false);
        }
    }
}
