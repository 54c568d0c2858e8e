/*
 * A spinning pie projectile that damages enemies and heals knights. Init stores the data and the
 * shared hit data and picks a spin speed, and Update adds the spin to the base projectile
 * movement. OnHit acts on the first character collider it meets, then Kill returns the pie to the
 * pool, whose hooks switch the trail and reset the rotation.
 */
using BelmeZa;

using UnityEngine;

public class PieGuardPie : DirectProjectile
{
    const float HIT_FX_LIFETIME = 2f;

    const string HEAL_SFX = "PieGuard_Eat_SFX";
    const string HIT_SFX = "PieGuard_Hit_SFX";

    float m_SpinSpeed;
    public TrailRenderer m_TrailRenderer;

    PieGuardData m_Data;
    HitData m_HitData;

    public void Init(PieGuardData aData, HitData aHitData)
    {
        this.m_Data = aData;
        this.m_HitData = aHitData;
        // The integer overload is used, so the speed is a whole number from -300 to 299 degrees
        // per second, applied equally to all three axes.
        this.m_SpinSpeed = Random.Range(-300,  300);
    }

    protected override void Update()
    {
        base.Update();
        transform.Rotate(this.m_SpinSpeed * Time.deltaTime, this.m_SpinSpeed * Time.deltaTime, this.m_SpinSpeed * Time.deltaTime);
    }

    public override void Kill()
    {
        StopAllCoroutines();

        PlayingFX lFX = GetComponent<PlayingFX>();
        if (lFX != null)
        {
            lFX.AddToPool();
            lFX = null;
        }
    }

    protected override void OnHit(Collider aOther)
    {
        if (aOther != null)
        {
            CharacterController controller = aOther.GetComponent<CharacterController>();
            if (controller == null)
            {
                // Colliders without a CharacterController are ignored, and the pie keeps flying.
                return;
            }

            if (aOther.gameObject.layer == LayerConstants.ENEMY)
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HIT_SFX, aOther.transform);
                MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_HitFX, controller.transform.position, Vector3.zero, HIT_FX_LIFETIME, "Power");
                controller.ReceiveHit(m_HitData);
            }
            else if (aOther.gameObject.layer == LayerConstants.KNIGHT)
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HEAL_SFX, aOther.transform);
                // Heals by m_HealPercent, 0.4 by default.
                controller.DirectHeal(this.m_Data.m_HealPercent);
            }

            // Any character hit ends the pie, including a character on neither layer.
            Kill();
        }
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
        this.m_TrailRenderer.enabled = true;
    }

    public override void OnEnterPool()
    {
        base.OnEnterPool();
        this.m_TrailRenderer.enabled = false;
        transform.rotation = Quaternion.identity;
    }
}
