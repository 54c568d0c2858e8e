/*
 * Drives the celebration shown after a gem is crafted. Init stores the gem, resets every gem mesh,
 * stud particle system, stud renderer and rarity marker to a neutral state, and then tints and
 * reveals only what this gem needs. Because of that order, nothing left over from an earlier
 * celebration shows. Enabling the object turns on the effect root and plays the stud particles.
 * Disabling it clears and stops those particles and restores the dissolve value of each gem
 * material.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftingCelebration : MonoBehaviour
{
	// Inspector
	public ParticleSystem[] m_StudsParticleSystems;
    public Renderer[] m_StudsRenderer;
    public GameObject[] m_StudsRarity;
	public MeshRenderer[] m_GemsRenderer;
	public GameObject m_FX;
	public float m_DissolveSpeed = 1f;

	// Private
	private Gem m_CraftedGem;
	/// <summary>
	/// Shader property names used on every material touched here; the HasProperty checks skip
	/// materials that lack _Color.
	/// </summary>
	private const string COLOR_ID = "_Color";
	private const string DISSOLVE_ID = "_Dissolve";
	private Color m_DefaultParticlesSystemColor = Color.white;
	/// <summary>
	/// Only assigned in Init, just before ResetCelebrationVisual reads it.
	/// </summary>
	private Color m_DefaultStudParticleColor;
	private const float DEFAULT_DISSOLVE = 1f;
	
	public void OnEnable()
	{
		m_FX.SetActive(true);

        for (int i = 0; i < m_StudsParticleSystems.Length; ++i)
        {
            if (m_StudsParticleSystems[i] != null)
            {
                m_StudsParticleSystems[i].Play();
            }
        }
    }
	
	public void OnDisable()
	{
		m_FX.SetActive(false);

        for (int i = 0; i < m_StudsParticleSystems.Length; ++i)
        {
            if ( m_StudsParticleSystems[i] != null)
            {
                m_StudsParticleSystems[i].Clear();
                m_StudsParticleSystems[i].Stop ();
            }
        }

        for (int i = 0; i < m_GemsRenderer.Length; ++i)
		{
			//Reset the initial dissolve value for every gem, as the dissolve is changed when an animation plays.
			MeshRenderer lRenderer = m_GemsRenderer[ i ];
			lRenderer.material.SetFloat( DISSOLVE_ID, DEFAULT_DISSOLVE );
		}
	}

	/// <summary>
	/// Reset must come before Set, because Set only switches things on and tints them; anything it
	/// does not touch keeps the reset state.
	/// </summary>
	public void Init( Gem aGem )
	{
		m_DefaultStudParticleColor = new Color( 8f / 255f, 114f / 255f, 219f / 255f, 255f / 255f ); // RGBA Values converted to the proper [0-1] range.
		m_CraftedGem = aGem;
		ResetCelebrationVisual();
		SetCelebrationVisual();
	}

	private void ResetCelebrationVisual()
	{
		// Remove gem's color
		for( int i = 0; i < m_GemsRenderer.Length; ++i )
		{
			MeshRenderer lRenderer = m_GemsRenderer[ i ];
			// Every gem mesh is hidden here; SetCelebrationVisual then shows only the one for the
			// crafted tier.
			lRenderer.gameObject.SetActive( false );
			Material lMaterial = lRenderer.material;
			
			if( lMaterial.HasProperty( COLOR_ID ) )
			{
				lMaterial.SetColor( COLOR_ID, m_DefaultParticlesSystemColor );
			}
		}

        for (int i = 0; i < m_StudsParticleSystems.Length; ++i)
        {
            if (m_StudsParticleSystems[i] != null)
            {
                ParticleSystem.MainModule lParticleSystemModule = m_StudsParticleSystems[i].main;
                lParticleSystemModule.startColor = m_DefaultParticlesSystemColor;
            }
        }

        // Every rarity marker is hidden; SetCelebrationVisual re-enables only the ones the gem
        // requires.
        for ( int i = 0; i < m_StudsRarity.Length; ++i)
        {
            m_StudsRarity[i].SetActive(false);
        }

        // Remove particles color
        for (int i = 0; i < m_StudsRenderer.Length; ++i)
		{
            if (m_StudsRenderer[i] != null)
            {
                Renderer lRenderer = m_StudsRenderer[i];
                Material lMaterial = lRenderer.material;
                if( lMaterial.HasProperty( COLOR_ID ) )
                {
                    lMaterial.SetColor( COLOR_ID, m_DefaultStudParticleColor );
                }
            }
		}
	}

	/// <summary>
	/// Uses the crafted gem's stud color from ChallengeManager to tint the stud particles, the stud
	/// renderers and the gem mesh for its tier, and turns on the required rarity markers.
	/// </summary>
	private void SetCelebrationVisual()
	{
		//Set the particles Color

		Color lColor = ChallengeManager.Instance.GetStudColor( m_CraftedGem.m_Color, true );

        for (int i = 0; i < m_StudsParticleSystems.Length; ++i)
        {
            if (m_StudsParticleSystems[i] != null)
            {
                ParticleSystem.MainModule lParticleSystemModule = m_StudsParticleSystems[i].main;
                // Only RGB is replaced, so each particle system keeps the alpha of its current
                // start color, which is white's full alpha after the reset.
                Color lPSColor = lParticleSystemModule.startColor.color;
                lPSColor.r = lColor.r;
                lPSColor.g = lColor.g;
                lPSColor.b = lColor.b;
                lParticleSystemModule.startColor = lPSColor;
            }
        }

        // Unlike the particle systems, the stud materials take the full color, alpha included.
        for (int i = 0; i < m_StudsRenderer.Length; ++i)
        {
            if (m_StudsRenderer[i] != null)
            {
                Renderer lRenderer = m_StudsRenderer[i];
			    Material lMaterial = lRenderer.material;
			    if( lMaterial.HasProperty( COLOR_ID ) )
			    {
				    lMaterial.SetColor( COLOR_ID, lColor );
			    }
            }
		}


        List<EChallengeRarity> lListRequirement = m_CraftedGem.m_StudRarityRequirement;
        // The tier value indexes m_GemsRenderer directly, so a gem whose tier casts to 2 shows
        // m_GemsRenderer[2]; the meshes must be ordered by tier.
        int lIndex = (int)m_CraftedGem.m_Tier;
        int lCount = lListRequirement.Count;
        // Each required rarity value indexes m_StudsRarity directly: requirements that cast to 0
        // and 2 show markers 0 and 2, and the rest stay hidden. A duplicate value just activates
        // the same marker again.
        for (int i = 0; i < lCount; i++)
        {
            EChallengeRarity lStudRarity = lListRequirement[i];
            m_StudsRarity[(int)lStudRarity].SetActive(true);
        }

        //Set the gem Color and make it visbile based on the gem's Tier

        MeshRenderer lMesh = m_GemsRenderer[lIndex];
        lMesh.gameObject.SetActive(true);

        Material lMaterialGem = lMesh.material;
        if (lMaterialGem.HasProperty(COLOR_ID))
        {
            lMaterialGem.SetColor(COLOR_ID, lColor);
        }
	}
}
