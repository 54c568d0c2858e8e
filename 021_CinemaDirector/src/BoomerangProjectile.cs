/*
 * Flies a pooled boomerang along an elliptical loop ahead of its spawn point, damages enemies it
 * touches, then homes back to the caster and ends the power. Init must run first: it caches the
 * data, rigidbody and caster, starts the flight sound and launches the Throw coroutine. Throw
 * moves the body with MovePosition and sets m_Arrived at half time. From then on, FixedUpdate
 * steers the velocity toward the caster each physics step; once within MIN_DISTANCE it stops the
 * sound, pools the FX and forces the power done.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoomerangProjectile : MonoBehaviour, IPoolableObject
{
    private const string FLY_SOUND = "Power_Boomerang";
    private const string HIT_SOUND = "Boomerang_Hit";
    private const float MIN_DISTANCE = 1.5f;
    private Rigidbody m_Body;
    private BoomerangData m_Data;
    private AudioObject m_AudioObj;
    private CharacterController m_Caster;
    private bool m_Arrived;
    private float m_Speed;
    private float m_Height;
    private Vector3 m_YOffset;
    private Vector3 m_ElipsePos;
    private List<CharacterController> m_EnemiesToHit;

    public void Init(BoomerangData aData, Vector3 aDirection, Vector3 aSpawnPos)
    {
        this.m_Arrived = false;
        this.m_Data = aData;
        this.m_Caster = this.m_Data.m_Caster;
        this.m_Speed = this.m_Data.m_BoomerangSpeed;
        // Keeps the spawn height, so the homing target is the caster's position raised to the
        // throw height rather than the caster's feet.
        this.m_YOffset = new Vector3(0.0f, this.transform.position.y, 0.0f);
        this.m_Body = this.GetComponent<Rigidbody>();
        this.m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FLY_SOUND, this.gameObject.transform, 1f, 0.0f);
        if (this.m_AudioObj != null)
        {
            this.m_AudioObj.SetPlayingCompleteCallback((aAudioObject => this.m_AudioObj = null));
        }
        this.m_Height = this.transform.position.y;
        this.StartCoroutine(this.Throw(this.m_Data.m_BoomerangRange, this.m_Data.m_ElipseWidth, aDirection, 2f));
    }

    private void FixedUpdate()
    {
        if (this.m_Arrived)
            this.ReturnToKnight();
        // Finishing needs both conditions: the return phase has begun and the body is closer than
        // 1.5 units to the caster. Passing near the caster on the way out does nothing.
        if ((double) Vector3.Distance(this.m_Body.position, this.m_Caster.transform.position) >= MIN_DISTANCE || !this.m_Arrived)
            return;
        if (this.m_AudioObj != null)
            this.m_AudioObj.Stop();
        PlayingFX playingFX = this.GetComponent<PlayingFX>();
        if (playingFX != null)
            playingFX.AddToPool();
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(EPower.BOOMERANG);
    }

    private void OnTriggerEnter(Collider aCol)
    {
        // Only colliders on the enemy layer (16) trigger a hit.
        if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.ENEMY) == 0)
            return;
        // One enemy-layer contact damages every enemy inside m_BoomerangRadius of the boomerang,
        // not only the one touched, and the list is rebuilt on each contact.
        this.m_EnemiesToHit = CombatEnemyUtil.GetEnemiesInRange(this.transform.position, this.m_Data.m_BoomerangRadius, null, (int)LayerMaskConstants.ENEMY);
        this.ApplyDamageToAllEnemies();
        MonoSingleton<AudioManager>.Instance.PlaySound(HIT_SOUND, 1f, 0.0f, 0.0f);
    }

    private void ApplyDamageToAllEnemies()
    {
        HitData hitData = new HitData(this.m_Data.m_FlatDamage, this.m_Caster, this.m_Data.GenericData.m_PowerElement);
        hitData.AttackPowerPercent = this.m_Data.m_AttackPowerPercent;
        hitData.PowerColor = this.m_Data.GenericData.PowerColor;
        for (int index = 0; index < this.m_EnemiesToHit.Count; ++index)
        {
            MonoSingleton<FXManager>.Instance.PlayFX(this.m_Data.m_ImpactFX, this.m_EnemiesToHit[index].Position, Vector3.zero, 0.5f, "Power", -1f, false, false);
            this.m_EnemiesToHit[index].ReceiveHit(hitData);
        }
    }

    /// <summary>
    /// Traces an ellipse with angle = 2π·t/time − π/2. At t = 0 the offset is (0, 0, 0), the spawn
    /// point; at t = time/4 it is (width, 0, dist); at t = time/2 it is (0, 0, 2·dist), the far
    /// tip, where m_Arrived turns true. q rotates the offset so +z follows the throw direction.
    /// </summary>
    private IEnumerator Throw(float dist, float width, Vector3 direction, float time)
    {
        Vector3 pos = this.transform.position;
        Quaternion q = Quaternion.FromToRotation(Vector3.forward, direction);
        float timer = 0.0f;
        while ((double) timer < (double) time)
        {
            if ((double) timer >= (double) time * 0.5)
                this.m_Arrived = true;
            float angle = 6.2831855f * timer / time - 1.5707964f;
            float x = width * Mathf.Cos(angle);
            float z = dist * Mathf.Sin(angle);
            this.m_ElipsePos.Set(x, 0.0f, z + dist);
            this.m_Body.MovePosition(pos + q * this.m_ElipsePos);
            timer += Time.deltaTime;
            yield return null;
        }
    }

    private void ReturnToKnight()
    {
        this.m_Body.velocity = this.GetDirectionTowardsKnight() * this.m_Speed;
    }

    private Vector3 GetDirectionTowardsKnight()
    {
        return (this.m_Caster.transform.position + this.m_YOffset - this.m_Body.position).normalized;
    }

    public void OnEnterPool()
    {
        // Clears the homing velocity and rotation so a reused instance starts still and unrotated.
        this.m_Body.velocity = Vector3.zero;
        this.transform.rotation = Quaternion.identity;
    }

    public void OnExitPool()
    {
    }
}
