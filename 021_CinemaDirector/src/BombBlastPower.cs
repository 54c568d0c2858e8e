/*
 * Casts a bomb power through the player caster. On unleash it spawns a pooled bomb above the
 * closest enemy or in front of the caster, then initialises the bomb with the power data.
 */
using UnityEngine;
using BelmeZa;

public class BombBlastPower : Power
{
    const string ACTIVATION_SOUND_NAME = "Power_BombBlast";
    const int Y_OFFSET = 20;
    const float WAIT_ACTIVATION_TIME = 1;
    BombBlastData m_TypedPowerData;
    PlayingFX m_BombGO;
    BombBlastBomb m_Bomb;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as BombBlastData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_BombGO = null;
        SpawnBomb();
    }

    void SpawnBomb()
    {
        // The bomb is placed Y_OFFSET (20) units above the closest enemy's visual transform.
        CharacterController lClosestEnemy = CombatEnemyUtil.GetClosestEnemy(transform.position);
        Vector3 lPos;
        if (lClosestEnemy != null)
        {
            lPos = lClosestEnemy.VisualTransform.position;
            lPos.y += Y_OFFSET;
        }
        else
        {
            lPos = GetFrontalSpawnPosition();
        }
        m_BombGO = PlayPowerFX(m_TypedPowerData.m_BombFX, lPos, Vector3.forward, 0f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SOUND_NAME, mCaster.transform);
        m_Bomb = m_BombGO.gameObject.GetComponent<BombBlastBomb>();
        // Init has to follow PlayPowerFX, because the bomb takes its data and rigidbody from this
        // call.
        m_Bomb.Init(m_TypedPowerData);
    }

    Vector3 GetFrontalSpawnPosition()
    {
        Vector3 lNormalisedForward = mCaster.transform.forward;
        // A caster at (0,0,0) facing (0,0,1) with m_Distance 5 gives (0,0,5), which the next line
        // lifts to (0,20,5).
        Vector3 lPos = lNormalisedForward * m_TypedPowerData.m_Distance +mCaster.transform.position ;
        lPos.y += Y_OFFSET;
        return lPos;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
       StopAllCoroutines();
    }
}
