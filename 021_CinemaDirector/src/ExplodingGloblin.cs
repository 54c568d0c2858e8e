/*
 * Turns an enemy's knockout into a timed self-destruct. A subclass supplies the delay, radius,
 * damage and renderer through SetupExplosion. With a positive radius, entering KO zeroes the
 * dissolve speed and starts a fuse coroutine, which blinks the self-destruct material each frame
 * and speeds up the animator to fit the delay. When the fuse ends, Explode hits the characters in
 * range on the opposing layer, plays the blast FX, turns the blink off and returns the enemy to
 * the pool. SetupEnemy resets the blink state for each reuse.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class ExplodingGloblin : EnemyController
{
    protected int m_ExplosionDamage;
    protected float m_ExplosionRadius;
    protected float m_ExplosionDelay;
    protected Renderer m_MainRenderer;

    protected float m_ExplosionCountdown;
    /// <summary>
    /// Blink speed in lerp units per second; at 5, the value goes from 0 to 1 in 0.2 s.
    /// </summary>
    protected float m_LerpSpeed = 5.0f;
    protected Material m_InstancedSelfDestructMat;
    protected float m_LerpValue;
    protected bool m_IsGoingDark;

    protected const string LERP_MATERIAL_PROPERTY_NAME = "_Lerp";
    protected const string EXPLOSION_MATERIAL_PROPERTY_NAME = "GloblinSelfDestruct";

    protected const float EXPLOSION_ANIM_DURATION = 1.66f;
    protected const float EXPLOSION_ANIM_ALPHA_ON = 1.0f;
    protected const float EXPLOSION_ANIM_ALPHA_OFF = 0.0f;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        // Faces world forward, so every spawn starts with the same heading.
        transform.LookAt(transform.position + Vector3.forward);

        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        mAnimator.speed = 1.0f;
        m_LerpSpeed = 5.0f;

        m_LerpValue = 0.0f;
        m_IsGoingDark = false;
    }

    protected void SetupExplosion(float aDelay, float aRadius, int aDamage, Renderer aRenderer)
    {
        m_ExplosionDelay = aDelay;
        m_ExplosionRadius = aRadius;
        m_ExplosionDamage = aDamage;
        m_MainRenderer = aRenderer;
    }

    protected override void OnEnterKO()
    {
        // A zero radius, the default until SetupExplosion runs, leaves a plain knockout with no
        // fuse.
        if (m_ExplosionRadius > 0.0f)
        {
            m_DissolveSpeed = 0.0f;
        }

        if (m_ExplosionRadius > 0.0f)
        {
            StartCoroutine(WaitAndExplode());
        }

        base.OnEnterKO();
    }

    private IEnumerator WaitAndExplode()
    {
        //fuse sound
        MonoSingleton<AudioManager>.Instance.PlaySound("FieryGloblin_Fuse_SFX", 1.0f, 0.0f, 0.0f);

        List<FxRendererIndex> ShieldFXRendererIndexes = FxRendererIndex.FromRenderer(m_MainRenderer);
        for (int i = 0; i < ShieldFXRendererIndexes.Count; i++)
        {
            //Main model must use the exploding material to show the fuse
            if ((ShieldFXRendererIndexes[i].GetPreviousMaterial()).name.Contains(EXPLOSION_MATERIAL_PROPERTY_NAME))
            {
                m_InstancedSelfDestructMat = ShieldFXRendererIndexes[i].GetPreviousMaterial();
                ShieldFXRendererIndexes[i].AssignWithoutInstantiate(m_InstancedSelfDestructMat);
                // Blink alpha 1 turns the fuse glow on; Explode later writes 0 back to this same
                // material object.
                Color blink = m_InstancedSelfDestructMat.GetColor("_BlinkColor");
                blink.a = EXPLOSION_ANIM_ALPHA_ON;
                m_InstancedSelfDestructMat.SetColor("_BlinkColor", blink);
            }
        }

        m_ExplosionCountdown = m_ExplosionDelay;

        if (m_ExplosionDelay > 0.0f)
        {
            // Stretches the 1.66 s animation over the fuse, so a 3.32 s delay gives speed 0.5. A
            // zero delay keeps the current speed and skips the loop, so Explode runs in the same
            // frame.
            mAnimator.speed = EXPLOSION_ANIM_DURATION / m_ExplosionDelay;
        }
        while (m_ExplosionCountdown > 0.0f)
        {
            m_ExplosionCountdown -= Time.deltaTime;

            //Visual feedback : lerp on and off
            LerpMaterial();
            
            yield return null;
        }

        Explode();
    }

    protected virtual void Explode()
    {
        //stop the looped fuse sound
        MonoSingleton<AudioManager>.Instance.StopSound("FieryGloblin_Fuse_SFX");
        //explosion sound
        MonoSingleton<AudioManager>.Instance.PlaySound("FieryGloblin_Explode_SFX", 1.0f, 0.0f, 0.0f);
        //Damage the characters in range
        HitData hitData = new HitData(m_ExplosionDamage, this);
        hitData.HitStrength = EHitStrength.STRONG;
        // An allied globlin hits the enemy layer; any other globlin hits knights.
        int iLayerMask = IsAlly()? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT;
        List<CharacterController> characters = CombatEnemyUtil.GetCharactersInRange(transform.position, m_ExplosionRadius, iLayerMask);
        
        for (int i = 0; i < characters.Count; i++)
		{
			// Null entries in the returned list are skipped.
			if(characters[i] != null)
            {
                characters[i].ReceiveHit(hitData);
            }
		}

        MonoSingleton<FXManager>.Instance.PlayFX(EFX.EXPLOSION_2, transform.position, Vector3.zero, 2.0f, "CombatSpecific");

        if (m_InstancedSelfDestructMat != null)
        {
            Color blink = m_InstancedSelfDestructMat.GetColor("_BlinkColor");
            blink.a = EXPLOSION_ANIM_ALPHA_OFF;
            m_InstancedSelfDestructMat.SetColor("_BlinkColor", blink);
        }
        ReturnToPool(true);
    }

    private void LerpMaterial()
    {
        if (m_IsGoingDark)
        {
            // Moves back and forth between 0 and 1, clamping and reversing at each end. It starts
            // at 0 with m_IsGoingDark false, so the first frame clamps to 0 and turns upward.
            m_LerpValue += m_LerpSpeed * Time.deltaTime;
            if (m_LerpValue >= 1.0f)
            {
                m_LerpValue = 1.0f;
                m_IsGoingDark = false;
            }

        }
        else
        {
            m_LerpValue -= m_LerpSpeed * Time.deltaTime;
            if (m_LerpValue <= 0.0f)
            {
                m_LerpValue = 0.0f;
                m_IsGoingDark = true;
            }
        }
        // Only the second material slot receives the lerp, so a renderer with a single material
        // shows no fade here.
        if (m_MainRenderer.materials.Length > 1)
        {
            m_MainRenderer.materials[1].SetFloat(LERP_MATERIAL_PROPERTY_NAME, m_LerpValue);
        }
    }

    protected override void CancelAttackForCutscene()
    {
    }
}
