/*
 * Puts a power's shield texture on the particle material of this object. Init reads the texture
 * resource from the power data and applies it at once if it is loaded, or loads it in a coroutine
 * first. OnDestroy disposes the resource. The object needs a ParticleSystem with a Renderer.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class ScanCelebrationTextureParticleDisplay : MonoBehaviour
{
    private ParticleSystem mParticleSystem;
    private RData mShieldTextureResource;

    public void Init(GenericPowerData aPowerData)
    {
        mParticleSystem = gameObject.GetComponent<ParticleSystem>();
        mShieldTextureResource = aPowerData.PowerShieldTexture;

        if (!mShieldTextureResource.IsLoaded)
        {
            // The coroutine stops if this object is disabled or destroyed before loading ends, and
            // the material is then left unchanged.
            StartCoroutine(LoadAndWaitTextureLoading());
        }
        else
        {
            SetShieldTexture(mShieldTextureResource.target as Texture);
        }
    }

    void OnDestroy()
    {
        if (mShieldTextureResource != null)
        {
            mShieldTextureResource.Dispose();
        }
    }

    IEnumerator LoadAndWaitTextureLoading()
    {
        yield return mShieldTextureResource.Load();

        SetShieldTexture(mShieldTextureResource.target as Texture);
    }

    private void SetShieldTexture(Texture aTexture)
    {
        // Reading Renderer.material gives this renderer its own copy of the material, so other
        // particles sharing the original are not affected.
        mParticleSystem.GetComponent<Renderer>().material.mainTexture = aTexture;
    }
}
