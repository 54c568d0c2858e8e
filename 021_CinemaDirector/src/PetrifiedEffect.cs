/*
 * Turns a character to stone: stops its animation through the AnimationStopped crowd control and
 * swaps every material on its renderers for a stone FX material. Only the first PetrifiedEffect on
 * an object applies these; later ones just capture materials. When any instance finishes,
 * ReleaseControl plays the exit sound, releases control, restores the saved materials and destroys
 * every PetrifiedEffect on the object. OnDestroy restores materials as well if the object goes
 * away while still stone.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class PetrifiedEffect : CrowdControlEffect
{
    const string            STONESTUN_HIT_SFX = "StoneStun_Hit_SFX";

	PlayingFX				m_FXStoneMaterial;
	List<Renderer>			m_MainRenderers;
	List<Material>			m_InitialMaterials;
	private string m_OutSfxLinkage;
    private RData m_PowerMaterial;

    public PetrifiedEffect()
    { }

    protected void OnDestroy()
    {
        if (m_FXStoneMaterial != null)
        {
            // Materials were saved as one flat list, renderer by renderer, so a single running
            // index walks them back in that order; renderers with 2 and 3 materials use indices
            // 0-1 and 2-4.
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

            // FXManager may already be gone during teardown, so pooling is skipped then.
            if (MonoSingleton<FXManager>.IsInstantiated && m_FXStoneMaterial != null)
            {
                m_FXStoneMaterial.AddToPool();
            }
            m_FXStoneMaterial = null;
        }
        base.OnDestroy();
    }

    private void InitializeMaterial()
    {
        m_MainRenderers = m_Controller.GetComponent<CharacterVisualReference>().RendererList;
        m_InitialMaterials = new List<Material>();
        // Captures the current materials of every renderer in order; the restore loops depend on
        // the renderer list and its material counts being unchanged since.
        for(int i = 0; i < m_MainRenderers.Count; i++)
        {
            for (int j = 0; j < m_MainRenderers[i].materials.Length; j++)
            {
                m_InitialMaterials.Add(m_MainRenderers[i].materials[j]);
            }
        }
    }

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        InitializeMaterial();

        PetrifiedEffectData typedData = aData as PetrifiedEffectData;
        m_PowerMaterial = typedData.m_PowerMaterial;


        // GetComponents counts this instance too, so a length of 1 means it is the first; a second
        // petrify on the same object captures the stone materials but never swaps or restores
        // them.
        if (GetComponents<PetrifiedEffect>().Length <= 1)
        {
            m_Controller.GetCrowdControlled(new CrowdControlledInfo("AnimationStopped", typeof(StopAnimationBehaviour), ECrowdControlPriority.ANIMATION_STOPPED
                , typedData.m_PowerColor, typedData.m_Duration, null));

            // Only play when it's the first Time !
            if (typedData.m_InSfxLinkage != string.Empty)     
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(typedData.m_InSfxLinkage, m_Controller.transform.position);
            }

            m_OutSfxLinkage = typedData.m_OutSfxLinkage;

            m_FXStoneMaterial = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerMaterial, 0f, "Power");

            Material fxMaterial = m_FXStoneMaterial.GetComponent<Renderer>().material;

            for(int i = 0; i < m_MainRenderers.Count; i++)
            {
                Material[] materials = m_MainRenderers[i].materials;
                for(int j = 0; j < materials.Length; j++)
                {
                    materials[j] = fxMaterial;
                }
                m_MainRenderers[i].materials = materials;
            }

        }
    }

    protected override void EffectDone()
    {
        ReleaseControl();
		base.EffectDone();
    }

    private void ReleaseControl()
    {
        mDuration = -1f;

        // Collected before anything is torn down so the loop at the end can destroy every
        // instance, this one included; Destroy takes effect after the current frame.
        PetrifiedEffect[] petrifs = GetComponents<PetrifiedEffect>();

        if (m_OutSfxLinkage != string.Empty)
        {
            if (MonoSingleton<GameAudioManager>.IsInstantiated)
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_OutSfxLinkage, m_Controller.transform.position);
            }
            // Clearing the linkage keeps the exit sound from playing again if this runs a second
            // time.
            m_OutSfxLinkage = string.Empty;
        }

        m_Controller.ReleaseCrowdControl("AnimationStopped");
        m_Controller.IsImmuneToNormalAttack = false;
        if (m_FXStoneMaterial != null)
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
            m_FXStoneMaterial.AddToPool();
            m_FXStoneMaterial = null;
        }

        if (petrifs.Length > 0)
        {
            for (int i = 0; i < petrifs.Length; i++)
            {
                Destroy(petrifs[i]);
            }
        }
    }
}
