/*
 * Moves a pooled boomerang projectile along an elliptical out-and-back path, hitting enemies when
 * it touches them. Init stores the data and spawn point, starts the flying sound and launches the
 * Throw coroutine, which steers the Rigidbody along the ellipse. After half the throw time,
 * m_Arrived is set, and FixedUpdate also pushes the body back toward the spawn point, then stops
 * the sound and returns the object to its pool once it is close. Init must run before the first
 * FixedUpdate, since that reads m_Body and m_SpawnPos.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TheCrossbowOfMerlokBoomerang : MonoBehaviour {

    private const string FLY_SOUND = "Power_Boomerang";
    private const string HIT_SOUND = "Boomerang_Hit";
    private const float MIN_DISTANCE = 1.5f;
    /// <summary>
    /// A single-bit layer mask, tested against 1 &lt;&lt; layer in OnTriggerEnter and passed to the
    /// enemy query.
    /// </summary>
    private const int CHARACTER_LAYER = 65536;

    private Rigidbody m_Body;
    private TheCrossbowOfMerlokData m_Data;
    private AudioObject m_AudioObj;
    private CharacterController m_Caster;

    private Vector3 m_SpawnPos;
    private bool m_Arrived;
    private float m_Speed;
    private float m_Height;
    /// <summary>
    /// Starting height of the boomerang, added to the spawn point when aiming the return.
    /// </summary>
    private Vector3 m_YOffset;
    private Vector3 m_ElipsePos;
    private List<CharacterController> m_EnemiesToHit;

	public void Init(TheCrossbowOfMerlokData aData, Vector3 aDirection, Vector3 aSpawnPos)
    {
        m_Arrived = false;
        m_SpawnPos = aSpawnPos;
        m_Data = aData;
        m_Caster = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        m_Speed = m_Data.m_BoomerangSpeed;
        m_YOffset = new Vector3(0f, transform.position.y, 0f);
        m_Body = GetComponent<Rigidbody>();
        m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FLY_SOUND, gameObject.transform, 1f,0f);
        if (m_AudioObj != null)
        {
            // Clearing the reference when the sound ends keeps FixedUpdate from stopping a
            // finished sound.
            m_AudioObj.SetPlayingCompleteCallback((aAudioObject) =>
            {
                m_AudioObj = null;
            });
        }

        m_Height = transform.position.y;
        // The throw always lasts 3 seconds, whatever the range and width.
        StartCoroutine(Throw(m_Data.m_BoomerangRange, m_Data.m_ElipseWidth, aDirection, 3f));
	}

    void FixedUpdate()
    {
        if (m_Arrived)
        {
            ReturnToKnight();
        }

        // The object goes back to the pool only on the return half, once it is within MIN_DISTANCE
        // of the spawn point.
        if (Vector3.Distance(m_Body.position, m_SpawnPos) < MIN_DISTANCE && m_Arrived)
        {
            if (m_AudioObj != null)
            {
                m_AudioObj.Stop();
            }

            PlayingFX pfx = GetComponent<PlayingFX>();
            if (pfx != null)
            {
                pfx.AddToPool();
                pfx = null;
            }
        }
    }

    private void OnTriggerEnter(Collider aCol)
    {
        if ((1 << aCol.gameObject.layer & CHARACTER_LAYER) != 0)
        {
            // Any touched collider on the character layer triggers a hit on every enemy within
            // m_BoomerangRadius, so one contact can damage several enemies, and each new contact
            // hits again.
            m_EnemiesToHit = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_BoomerangRadius, null, CHARACTER_LAYER);
            ApplyDamageToAllEnemies();
            MonoSingleton<AudioManager>.Instance.PlaySound(HIT_SOUND);
        }
    }

    void ApplyDamageToAllEnemies()
    {
        HitData hitData = new HitData(m_Data.m_FlatDamage, m_Caster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_AttackPowerPercent,
            PowerColor = m_Data.GenericData.PowerColor,
            MerlokPowerWeakness = EPower.THE_CROSSBOW_OF_MERLOK
        };

        for (int i = 0; i < m_EnemiesToHit.Count; ++i)
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ImpactFX, m_EnemiesToHit[i].Position, Vector3.zero, 0.5f, "Power");

            m_EnemiesToHit[i].ReceiveHit(hitData);
        }
    }

    IEnumerator Throw(float dist, float width, Vector3 direction, float time)
    {
        Vector3 pos = transform.position;
        // Rotates the ellipse, which is built along world forward, so that its forward axis points
        // along the throw direction.
        Quaternion q = Quaternion.FromToRotation(Vector3.forward, direction);
        float timer = 0;
        while (timer < time)
        {
            if (timer >= time * 0.5) m_Arrived = true;
            
            // The angle runs from -π/2 to 3π/2. At timer 0, x is 0 and z + dist is 0, so the path
            // starts at the spawn point. At half time, the point is 2 * dist ahead; for example, a
            // range of 5 reaches 10 units.
            float t = 2 * Mathf.PI * timer / time - Mathf.PI / 2;
            float x = width * Mathf.Cos(t);
            float z = dist * Mathf.Sin(t);

            // The Y component is 0: pos already holds the spawn height.
            m_ElipsePos.Set(x, 0f, z + dist);
            m_Body.MovePosition(pos +  q * m_ElipsePos);

            timer += Time.deltaTime;
            yield return null;
        }
    }

    void ReturnToKnight()
    {
        m_Body.velocity = GetDirectionTowardsKnight() * m_Speed;
    }

    private Vector3 GetDirectionTowardsKnight()
    {
        // Aims at the spawn point raised by the starting height, normalised so that velocity
        // equals m_Speed.
        return (m_SpawnPos + m_YOffset - m_Body.position).normalized;
    }

    public void OnEnterPool()
    {
        // Clears leftover motion and rotation, so a reused boomerang starts from rest.
        m_Body.velocity = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    public void OnExitPool()
    {

    }
}
