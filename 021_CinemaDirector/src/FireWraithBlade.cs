/*
 * The lava blade thrown by the fire wraith. Throw detaches the blade and launches it with spin. In
 * flight it hurts the first opposing character it touches. Touching ground freezes it in place,
 * and that frozen state is what Update and OnTriggerEnter test. While frozen, its material
 * emission blinks until the explosion delay passes. Explode then damages opposing characters in a
 * radius and puts the blade back, inactive, under its former parent for the next throw.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class FireWraithBlade : MonoBehaviour
{
    public Material m_MatExplosion;
    public RData m_ExplosionFX;
    public Rigidbody m_Rigidbody;

    private CharacterController m_Thrower;
    private int m_Damage;

    private float m_ExplosionDelay;
    private float m_ExplosionRadius;
    private HitData m_ExplosionHitData;
    private HitData m_HitData;
    private Transform m_Parent;

    private bool m_HasHit;
    private float m_TimeElapsed;
    private float m_MatEmissive;
    private float m_BlinkDuration;
    /// <summary>
    /// This is the direction of the emission ramp: -1 dims and +1 brightens.
    /// </summary>
    private float m_Sign = 1f;

    void Start()
    {
        // Each ramp between 0 and 1 lasts one sixth of the delay. With a 2-second delay, each ramp
        // is about 0.33 s, giving three dim-and-brighten cycles.
        m_BlinkDuration = m_ExplosionDelay / 6f;
    }

    public void Throw(int aDamage, int aExplosionDamage, CharacterController aThrower, float aExplosionDelay, float aExplosionRadius, HitableObject aTarget)
    {
        gameObject.SetActive(true);
        m_Thrower = aThrower;
        m_Damage = aDamage;
        m_ExplosionHitData = new HitData(aExplosionDamage, m_Thrower);
        m_HitData = new HitData(m_Damage, m_Thrower);
        m_HitData.HitStrength = EHitStrength.MEDIUM;
        m_ExplosionDelay = aExplosionDelay;
        m_ExplosionRadius = aExplosionRadius;
        m_HasHit = false;
        // Constraints of None mark the blade as flying. FreezeAll marks it as landed.
        m_Rigidbody.constraints = RigidbodyConstraints.None;

        Vector3 direction = transform.position - aTarget.transform.position;
        Vector3 horizontalDirVector = new Vector3(direction.x, 0, direction.z);
        // Despite its name, this is the full 3D length from the target to the blade. It sets both
        // the launch speed and the spin.
        float horizontalDist = direction.magnitude;

        // The point ahead of the thrower lies at the horizontal target distance. The launch angle
        // is measured between the thrower's backward direction and the flat vector from that point
        // to the blade, plus 5 degrees.
        Vector3 front = aThrower.VisualTransform.position + aThrower.VisualTransform.forward * horizontalDirVector.magnitude;
        Vector3 toTargetVector = transform.position - front;
        toTargetVector = new Vector3(toTargetVector.x, 0, toTargetVector.z);

        float angle = Vector3.Angle(aThrower.VisualTransform.forward * -1, toTargetVector) + 5f;

        // Removing the angular velocity limit keeps the torque below from being clipped by
        // Rigidbody's default cap.
        m_Rigidbody.maxAngularVelocity = Mathf.Infinity;
        Vector3 vectorBase = aThrower.VisualTransform.forward + aThrower.VisualTransform.up;
        // The base direction is forward plus up, which is 45 degrees upward along the thrower's
        // facing, then rotated about Y. A VelocityChange of length horizontalDist means a distance
        // of 8 launches at 8 units per second.
        m_Rigidbody.AddForce(Quaternion.Euler(0, angle, 0) * (vectorBase.normalized) * (horizontalDist), ForceMode.VelocityChange);
        m_Rigidbody.AddRelativeTorque(new Vector3(0, -horizontalDist * 1.5f, 0), ForceMode.VelocityChange);
        // The parent is stored so Explode can reattach the blade before deactivating it.
        m_Parent = transform.parent;
        transform.SetParent(null);
        m_MatEmissive = 1f;
        // Emission starts at full with a falling sign, so the blink begins by dimming.
        m_Sign = -1f;
        m_TimeElapsed = 0f;
    }

    private void OnTriggerEnter(Collider aCol)
    {
        if ((1 << aCol.gameObject.layer & (1 << LayerConstants.GROUND)) != 0)
        {
            // Freezing stops the blade where it lands and starts the blink countdown in Update.
            m_Rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }

        // Only the opposing side's layer counts: an ally thrower hits enemies, otherwise knights
        // are hit.
        int characterLayer = m_Thrower.IsAlly() ? (1 << LayerConstants.ENEMY) : (1 << LayerConstants.KNIGHT);

        if (!m_HasHit && ((1 << aCol.gameObject.layer) & characterLayer) != 0)
        {
            // A landed blade deals no contact damage. This includes the same trigger call that
            // froze it on ground.
            if (m_Rigidbody.constraints == RigidbodyConstraints.FreezeAll)
            {
                return;
            }

            // The hit flag is set before the component check, so the first opposing contact uses
            // up the blade's hit even if it deals no damage.
            m_HasHit = true;

            CharacterController character = aCol.gameObject.GetComponent<CharacterController>();

            if (character != null && character.IsTargetable())
            {
                character.ReceiveHit(m_HitData);
            }
        }
    }

    void Update()
    {
        if (m_Rigidbody.constraints != RigidbodyConstraints.FreezeAll)
            return;

        m_TimeElapsed += Time.deltaTime;
        // The emission follows a triangle wave. An overshoot is mirrored back: 1.05 becomes 0.95
        // and -0.05 becomes 0.05, and the sign flips.
        m_MatEmissive += Time.deltaTime * m_Sign / m_BlinkDuration;

        if (m_MatEmissive > 1f)
        {
            m_Sign *= -1f;
            m_MatEmissive = 1f - (m_MatEmissive - 1f);
        }
        else if (m_MatEmissive < 0f)
        {
            m_Sign *= -1f;
            m_MatEmissive *= -1f;
        }

        // Setting the float on the material asset changes every renderer that uses this material.
        m_MatExplosion.SetFloat("_EmissionIntensity", m_MatEmissive);

        if (m_TimeElapsed >= m_ExplosionDelay)
        {
            Explode();
        }
    }

    private void Explode()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("FireWraith_Explosion_SFX");
        Vector3 explosionFXPos = transform.position;
        // Knights are the default target. An ally thrower switches this to the enemy layer below.
        int enemyHostileLayer = (1 << LayerConstants.KNIGHT);

        RaycastHit hit;
        // The ray starts one unit above the blade and points down, so the effect and damage centre
        // sit on the ground. If nothing is hit, the blade's own position is used.
        Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);

        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, (1 << LayerConstants.GROUND)))
        {
            explosionFXPos = hit.point;
        }


        MonoSingleton<FXManager>.Instance.PlayFX(m_ExplosionFX, explosionFXPos, Vector3.zero, 3f, "CombatSpecific");

        if (m_Thrower.IsAlly())
        {
            enemyHostileLayer = (1 << LayerConstants.ENEMY);
        }

        List<CharacterController> targets = CombatEnemyUtil.GetCharactersInRange(explosionFXPos, m_ExplosionRadius, enemyHostileLayer);
        for (int j = 0; j < targets.Count; j++)
        {
            if (targets[j] != null && targets[j].IsTargetable())
            {
                targets[j].ReceiveHit(m_ExplosionHitData);
            }
        }

        // Reattaching at zero local offset and deactivating returns the blade to the wraith's
        // hand, ready for the next Throw.
        transform.SetParent(m_Parent);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        gameObject.SetActive(false);
    }
}
