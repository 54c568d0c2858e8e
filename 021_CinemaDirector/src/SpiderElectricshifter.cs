/*
 * A color-swapped variant of the fire-shifting spider. It keeps the parent's state machine, timers
 * and movement. It repaints its body fire, fireballs, fireball impacts and teleport flashes with
 * the color list from its own data asset. Each blink also leaves an exploding decoy at the spot it
 * left.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using static CharacterController;
using static SpiderFireshifter;

public class SpiderElectricshifter : SpiderFireshifter
{
    /// <summary>
    /// The same asset as the base m_Data, cast to the electric data type; every SetFxColor call
    /// below reads its color list.
    /// </summary>
    protected SpiderElectricshifterData m_Nex17Data;

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        // Base SetupEnemy has already assigned m_Data and created m_SelfFireFX, so both exist when
        // this cast and the recolor run.
        m_Nex17Data = m_Data as SpiderElectricshifterData;
        m_SelfFireFX.SetFxColor(m_Nex17Data.m_HitFXColors);
    }

    protected override void OnSpit()
    {
        if (IsCrowdControlled())
            return;

        LookAtTarget();

        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderFireshifter_Attack_SFX", this.transform, 1, 0);
        m_FireSpitFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Fireball, m_Ref.m_ProjectileTransform.position);
        // The fireball gets the colors as well, so its ground impact matches the spit effect.
        m_FireSpitFX.SetFxColor(m_Nex17Data.m_HitFXColors);
        SpiderFireshifterFireball fireball = m_FireSpitFX.GetComponent<SpiderFireshifterFireball>();
        fireball.Shoot(m_Target.transform.position, Damage, this, 5f, m_Data, m_Nex17Data.m_HitFXColors);
    }
    
    protected override void OnEnterBlink()
    {
        LookAtTarget();
        // Same flash as the base blink, kept in a local so it can be recolored.
        PlayingFX teleportFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Teleport, this.transform.position, 
            Vector3.zero, 1.5f);
        teleportFX.SetFxColor(m_Nex17Data.m_HitFXColors);
        StartCoroutine(TeleportToOtherSide());

        MonoSingleton<AudioManager>.Instance.PlaySound("SpiderFireshifter_Blink_SFX", this.transform, 1, 0);
    }

    protected override IEnumerator TeleportToOtherSide()
    {
        yield return new WaitForSeconds(.5f);
        // The start point is saved before the move so the decoy can be placed there afterwards.
        Vector3 spiderPos           = transform.position;
        Vector3 toKnight            = m_Target.transform.position - this.transform.position;
        // Mirrors the spider across its target: spider at (0,0,0) and target at (3,0,4) give
        // (6,0,8). The compound assignment moves the transform there at once, and the next lines
        // clamp it into the arena.
        Vector3 desiredPos          = transform.position += toKnight * 2f;
        Vector3 teleportPos         = MonoSingleton<CombatManager>.Instance.
            GetClosestPositionInArenaForObject(GetComponent<Collider>(), desiredPos, 0f);
        transform.position          = teleportPos;
        PlayingFX teleportFX        = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Teleport, teleportPos, 
            Vector3.zero, 1.5f);
        teleportFX.SetFxColor(m_Nex17Data.m_HitFXColors);
            
        yield return new WaitForSeconds(.5f);
        // The decoy appears at the old spot after the second half-second wait, about one second
        // after the blink began, and before the return to idle.
        MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.SPIDER_ELECTRICSHIFTER_DECOY, spiderPos,
             null, EPowerColor.NONE, true);        
        ChangeState(CHARACTER_STATE.IDLE);
    }
}
