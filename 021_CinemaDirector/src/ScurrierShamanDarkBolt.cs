/*
 * Ballistic projectile thrown by the shaman. Shoot sets its velocity from TrajectoryPrediction for
 * a given arc height, adds a random spin and turns the collider off for 0.15 s. On a hit it
 * damages any HitableObject, slows a character it struck, places an impact effect on the ground
 * below and returns itself to the pool through its PlayingFX. A bounce switches trajectory
 * prediction off so physics alone drives the bolt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScurrierShamanDarkBolt : Projectile
{
    private ScurrierShamanData m_Data;
    private CharacterController m_Thrower;
    private int m_Damage;
    private List<FXColor> m_HitFXColors;

    public void Shoot(
        Vector3 aTarget,
        int aDamage,
        CharacterController aThrower,
        float aMaxHeight,
        ScurrierShamanData aData,
        List<FXColor> aHitFXColors = null)
    {
        // The collider stays off until the coroutine re-enables it 0.15 s after launch.
        this.GetComponent<Collider>().enabled = false;
        TrajectoryPrediction trajectoryComponent = this.GetComponent<TrajectoryPrediction>();
        trajectoryComponent.enabled = true;
        trajectoryComponent.Init(string.Empty, true);
        m_Data = aData;
        m_Thrower = aThrower;
        m_Damage = aDamage;
        m_HitFXColors = aHitFXColors;

        this.GetComponent<Rigidbody>().velocity = Vector3.zero;
        // Velocity is cleared first and then replaced by the ballistic velocity from the current
        // position to the target.
        this.GetComponent<Rigidbody>()
            .velocity = trajectoryComponent.BallisticVel(aTarget, this.transform.position, aMaxHeight);
        this.GetComponent<Rigidbody>()
            .AddTorque(new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f)));
        this.gameObject.layer = LayerConstants.PROJECTILE;

        // The layer mask is only set up when a thrower is given.
        if (aThrower != null)
        {
            InitLayerMask(aThrower.IsAlly());
        }

        this.StartCoroutine(WaitAndActivateCollider());
    }

    private IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(0.15f);
        this.GetComponent<Collider>().enabled = true;
    }

    public override void Kill()
    {
        // Pools through the PlayingFX on the same object and does nothing if there is none;
        // clearing the local variable has no further effect.
        PlayingFX playingFX = this.GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }
    }

    public override void Bounce(Vector3 aDirection)
    {
        base.Bounce(aDirection);
        this.GetComponent<TrajectoryPrediction>().enabled = false;
    }

    protected override void OnHit(Collider aOther)
    {
        HitableObject hitableObject = aOther.gameObject.GetComponent<HitableObject>();
        if (hitableObject != null)
        {
            hitableObject.ReceiveHit(new HitData(m_Damage, m_Thrower));
            ApplySlowingEffect(hitableObject);
        }
        Explode();
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance
            .PlaySound("DarkBoltExplosion_SFX",  this.transform.position);
        this.Kill();
    }

    private void Explode()
    {
        // Casts down from 1 unit above the bolt with unlimited length against the ground mask;
        // with no ground hit, no impact effect is played.
        Ray lineCheck = new Ray(this.transform.position + Vector3.up, -Vector3.up);
        if (Physics.Raycast(lineCheck, out var hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
        {
            Vector3 pos = hit.point;
            PlayingFX explosionFx = BelmeZa.MonoSingleton<FXManager>.Instance
                .PlayFX(m_Data.m_DarkBoltImpact, pos, Vector3.forward, 1.5f, "CombatSpecific");
            // The colors may be null, since Shoot defaults them to null and the shaman passes
            // none.
            explosionFx.SetFxColor(m_HitFXColors);
        }
    }

    private void ApplySlowingEffect(HitableObject aHitableObj)
    {
        CharacterController characterController = aHitableObj.GetComponent<CharacterController>();

        if (characterController != null)
        {
            ChangeMoveSpeedEffect effect = characterController
                .AddStatusEffect<ChangeMoveSpeedEffect>(EPowerColor.NONE);
            // If no status is returned, neither the aura effect nor the slow is set up.
            if (effect != null)
            {
                GameObject attackReductionAura = BelmeZa.MonoSingleton<FXManager>.Instance
                    .PlayFX(m_Data.m_DarkBoltAura, characterController.transform.position, Vector3.forward, m_Data.m_SlowEffectDuration)
                    .gameObject;
                attackReductionAura.transform.parent = characterController.transform;
                ChangeMoveSpeedEffectData data = new ChangeMoveSpeedEffectData();
                data.m_Duration = m_Data.m_SlowEffectDuration;
                data.m_Color = Color.magenta;
                data.m_StatusClass = typeof(ChangeMoveSpeedEffect);
                // A multiplier of -0.3 for the slow duration taken from data.
                data.SpeedMultiplier = -0.3f;
                effect.Init(data);
            }
        }
    }
}
