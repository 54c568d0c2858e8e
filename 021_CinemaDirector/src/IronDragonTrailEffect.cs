/*
 * Runs the Iron Dragon trail as a status effect. Init copies the drop settings and hit data from
 * IronDragonTrailEffectData, then places the trail FX behind the caster. The fall sound plays when
 * a trail collider drops. Characters entering the trail are hit, and survivors that are neither
 * boss nor elite are knocked back and stunned.
 */
using BelmeZa;
using UnityEngine;

public class IronDragonTrailEffect : TrailEffect
{
    private const float DISTANCE = -1f;

    IronDragonTrailEffectData m_Data = null;
    HitData m_HitData = null;

    public override void Init(StatusEffectData a_Data)
    {
        m_Data = a_Data as IronDragonTrailEffectData;

        // These fields are filled before base.Init. m_Caster and mTrailFX are only read after it.
        m_DropFrequency = m_Data.m_DropFrequency;
        m_HitData = m_Data.m_HitData;
        m_MinDistBetweenDrops = m_Data.m_MinDistBetweenDrops;

        base.Init(a_Data);

        // Horizontal vector opposite the caster's facing, with y zeroed. Example: forward (0,0,1)
        // with an offset of 2 gives (0,0,-2).
        Vector3 orientation = new Vector3();
        orientation.x = m_Caster.transform.forward.x * DISTANCE;
        orientation.y = 0;
        orientation.z = m_Caster.transform.forward.z * DISTANCE;

        mTrailFX.transform.localPosition = orientation * m_Data.m_PositionOffset;
    }

    protected override void ColliderDropped(TrailCollider a_Collider)
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_Data.m_FallSfx);
    }

    protected override void CharacterEnteredTrail(CharacterController a_Enemy)
    {
        // Every entering character receives the same HitData instance from the effect data.
        a_Enemy.ReceiveHit(m_HitData);

        if (a_Enemy.HP > 0)
        {
            EnemyController enemyCtrl = a_Enemy as EnemyController;
            if (enemyCtrl.IsBoss == true || enemyCtrl.IsElite == true)
                return;

            // DISTANCE of -1 makes the push run opposite to the enemy's facing.
            enemyCtrl.KnockBack(a_Enemy.transform.forward * DISTANCE, m_Data.m_KnockBackForce);

            AddStun(enemyCtrl);
        }
    }

    private void AddStun(CharacterController a_Enemy)
    {
        StunnedEffect l_Buff = a_Enemy.AddStatusEffect<StunnedEffect>(m_Data.m_PowerColor);

        if (l_Buff != null)
        {
            StunnedEffectData l_Data = new StunnedEffectData();

            l_Data.m_Icon = EFX.STUNNED_FX;
            l_Data.m_PoolName = "Power";
            // The stun duration is scaled by the power colour carried in the effect data.
            l_Data.m_Duration = PowerUtil.GetEffect(m_Data.m_StunDuration, m_Data.m_PowerColor);
            l_Data.m_PowerColor = m_Data.m_PowerColor;
            l_Data.m_PowerElement = m_Data.m_PowerElement;
            l_Data.m_StatusClass = typeof(StunnedEffect);

            l_Buff.Init(l_Data);
        }
    }

    protected override void CharacterLeavedTrail(CharacterController a_Enemy)
    {

    }

    protected override void EffectDone()
    {
        base.EffectDone();
    }
}
