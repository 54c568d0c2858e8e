/*
 * Slows a character, raises the damage it receives, shows an overhead slow FX and swaps all its
 * renderer materials for a rust FX material. EffectDone reverses speed and damage by passing the
 * negated values, fades the slow FX and restores the saved materials; OnDestroy restores materials
 * too if the object is destroyed before that.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class RustEffect : CrowdControlEffect
{
    RustEffectData          m_RustData;
    PlayingFX               m_FXRustMaterial;
    PlayingFX               m_SlowFX;
    List<Renderer>			m_MainRenderers;
    List<Material>			m_InitialMaterials;

    public RustEffect()
    { }

    public override void Init(StatusEffectData aStatusData)
    {
        base.Init(aStatusData);
        m_RustData = aStatusData as RustEffectData;
        // Materials are captured before the swap below replaces them.
        InitializeMaterial();
        // EffectDone passes the negated slow percentage and damage modifier, so both values must
        // stay the same between Init and EffectDone.
        m_Controller.ChangeGlobalSpeed(m_RustData.m_SlowPercentage);
        m_Controller.AddReceivedDamageMultiplier(m_RustData.m_DmgReceivedModifier);

        m_SlowFX = MonoSingleton<FXManager>.Instance.PlayFX(m_RustData.m_SlowFX, m_Controller.VisualReference.OverheadTransform.position,
            Vector3.zero, 0f, m_RustData.m_PoolName);
        m_SlowFX.SetParent(m_Controller.VisualReference.OverheadTransform);

        m_FXRustMaterial = MonoSingleton<FXManager>.Instance.PlayFX(m_RustData.m_StatusEffectFX, 0f, m_RustData.m_PoolName);

        Material fxMaterial = m_FXRustMaterial.GetComponent<Renderer>().material;

        for (int i = 0; i < m_MainRenderers.Count; i++)
        {
            Material[] materials = m_MainRenderers[i].materials;
            for (int j = 0; j < materials.Length; j++)
            {
                materials[j] = fxMaterial;

            }
            m_MainRenderers[i].materials = materials;
        }
    }

    /// <summary>
    /// Flattens every renderer's materials into one list in renderer order; renderers with 2 and 1
    /// materials give a list of three.
    /// </summary>
    private void InitializeMaterial()
    {
        m_MainRenderers = m_Controller.GetComponent<CharacterVisualReference>().RendererList;
        m_InitialMaterials = new List<Material>();
        for (int i = 0; i < m_MainRenderers.Count; i++)
        {
            for (int j = 0; j < m_MainRenderers[i].materials.Length; j++)
            {
                m_InitialMaterials.Add(m_MainRenderers[i].materials[j]);
            }
        }
    }

    protected override void EffectDone()
    {
        m_Controller.ChangeGlobalSpeed(-m_RustData.m_SlowPercentage);
        m_Controller.AddReceivedDamageMultiplier(-m_RustData.m_DmgReceivedModifier);

        if (m_SlowFX != null)
        {
            m_SlowFX.FadeAndAddToPool(m_RustData.m_FadeTime);
        }

        if (m_FXRustMaterial != null)
        {
            // One index runs across all renderers to match the flat list built in
            // InitializeMaterial, so renderer and material counts must not change in between.
            int problemIndexBecauseFuckYou = 0;
            for (int i = 0; i < m_MainRenderers.Count; i++)
            {
                Material[] materials = m_MainRenderers[i].materials;

                for (int j = 0; j < materials.Length; j++)
                {
                    materials[j] = m_InitialMaterials[problemIndexBecauseFuckYou];
                    problemIndexBecauseFuckYou++;
                }

                m_MainRenderers[i].materials = materials;
            }

            m_FXRustMaterial.AddToPool();
            m_FXRustMaterial = null;
        }

        base.EffectDone();
    }

    protected void OnDestroy()
    {
        // m_FXRustMaterial is null once EffectDone has restored materials, so this only acts when
        // the component is destroyed mid-effect.
        if (m_FXRustMaterial != null)
        {
            int problemIndexBecauseFuckYou = 0;
            for (int i = 0; i < m_MainRenderers.Count; i++)
            {
                Material[] materials = m_MainRenderers[i].materials;
                for (int j = 0; j < materials.Length; j++)
                {
                    materials[j] = m_InitialMaterials[problemIndexBecauseFuckYou];
                    problemIndexBecauseFuckYou++;
                }
                m_MainRenderers[i].materials = materials;
            }

            // FXManager may already be destroyed during teardown.
            if (MonoSingleton<FXManager>.IsInstantiated && m_FXRustMaterial != null)
            {
                m_FXRustMaterial.AddToPool();
            }
            m_FXRustMaterial = null;
        }
        base.OnDestroy();
    }
}
