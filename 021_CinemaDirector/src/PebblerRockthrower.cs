/*
 * Replaces the inherited dynamite throw with a pooled rock projectile. The rock leaves the right
 * hand, flies at the current target and plays an attack sound. The throw is skipped while the
 * enemy is crowd controlled, knocked out or has no target.
 */
using UnityEngine;

public class PebblerRockthrower : DynamiteScurrier {

    protected override void OnThrowDynamite() {

        if(mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO) || m_Target == null) {

            return;
        }

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSound(GetEnemyData().Name + "_Attack_SFX", transform.position, 0f, 500f);

        PlayingFX dynamite = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_DynamiteScurrierData.m_ProjectileRData, (VisualReference as DynamiteScurrierVisualReference).RightHand.transform.position, Vector3.zero, 0f, "CombatSpecific");
        PebblerRock dynamiteComponent = dynamite.GetComponent<PebblerRock>();
        dynamiteComponent.Shoot(m_Target.transform.position, Damage, false, this, IsElite, EliteSizeBonusPercent, EHitStrength.MEDIUM, (m_DynamiteScurrierData as PebblerRockthrowerData).m_HitFXColors);
    }
}
