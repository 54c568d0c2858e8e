/*
 * An electric spitter variant takes its aura, spit, impact and explosion effects from its own data
 * record. On leaving the spawn state, it registers with the combat manager as an ally if it was
 * created by a power, and as an enemy otherwise. It then attaches an aura effect under the flame
 * base. Spitting launches an electric ball from the mouth toward the target. Exploding hits
 * opposing characters within the explosion radius, plays a coloured blast, clears the blink
 * colour's alpha and returns the enemy to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
 
public class BoltspitterGraveller : FireSpitterGloblin
{
    #region Fields
    private BoltspitterGravellerData m_BoltData;
    #endregion

    #region Public Methods
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        // Set after base setup. It is null when the data is not of this type, and every override
        // below reads it.
        m_BoltData = GetEnemyData() as BoltspitterGravellerData;
    }

    protected override void OnExitSpawning()
    {
        if (m_isCreatedByPower)
        {
            CombatManager.Instance.RegisterEnemyAsAlly(this, true);
        }
        else
        {
            CombatManager.Instance.RegisterEnemy(this);
        }

        // Stored in the base class's fire field. It is parented to the flame base and zeroed
        // locally so it follows that transform.
        m_Fire = PlayEnemyFX(m_BoltData.m_ElectricAuraFX, transform.position, Vector3.zero, 0, -1, "CombatSpecific");
        m_Fire.transform.parent = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }

    protected override void OnFireSpitted()
    {
        PlayingFX tElectric = PlayEnemyFX(m_BoltData.m_SpitFX, m_VisualReference.m_Mouth.transform.position, transform.forward, 0, -1, "CombatSpecific");
        GenericElectricBallProjectile tBallScript = tElectric.GetComponent<GenericElectricBallProjectile>();
        tBallScript.Init(this, Damage, m_BoltData.m_SpitImpactFX, m_BoltData.m_HitFXColors);
        // Aims at where the target stands at spit time, not at where it will be when the ball
        // lands.
        tBallScript.Shoot(m_Target.transform.position, 4f, 2f);
    }

    protected override void Explode()
    {
        KillFireFX();
        GameAudioManager.Instance.StopSound("FieryGloblin_Fuse_SFX");
        AudioManager.Instance.PlaySound("CorruptGloblin_Explode_SFX", 1);

        HitData tDamageData = new HitData(m_SpitterExplosionDamage, this);
        tDamageData.HitStrength = EHitStrength.MEDIUM;
        // An ally's explosion hits the enemy layer; otherwise it hits the knight layer.
        int tLayer = (int)(IsAlly() ? LayerMaskConstants.ENEMY : LayerMaskConstants.KNIGHT);
        List<CharacterController> tCharactersInRange = CombatEnemyUtil.GetCharactersInRange(transform.position, m_ExplosionRadius, tLayer);

        // inflict damage
        for (int i = 0; i < tCharactersInRange.Count; i++)
        {
            // Entries are null-checked before they are hit.
            if (tCharactersInRange[i] != null)
            {
                tCharactersInRange[i].ReceiveHit(tDamageData);
            }
        }

        PlayingFX tFX = PlayEnemyFX(m_BoltData.m_ExplodingFX, transform.position, Vector3.zero, 2, -1, "CombatSpecific");
        tFX.SetFxColor(m_BoltData.m_HitFXColors);

        if (m_InstancedSelfDestructMat != null)
        {
            // Only the blink colour's alpha is set to zero; its RGB values stay as they were.
            Color tColor = m_InstancedSelfDestructMat.GetColor("_BlinkColor");
            tColor.a = 0f;
            m_InstancedSelfDestructMat.SetColor("_BlinkColor", tColor);
        }

        ReturnToPool();
    }
    #endregion
}
