/*
 * Moves a pooled projectile in a straight line at a fixed height until it leaves the arena, then
 * raises DestroyFx so the owner can pool it. Shoot stores the owning PlayingFX, a normalised
 * direction and the speed, shows the child effect and restarts the movement coroutine. Both pool
 * callbacks hide the child effect and reset the direction. Entering the pool also stops the
 * coroutine, so a pooled projectile no longer moves.
 */
using UnityEngine;
using BelmeZa;

public class NinjaStrikeProjectile : UnityBehaviour, IPoolableObject
{
    /*================================================================================================*/
    public System.Action<NinjaStrikeProjectile> DestroyFx;
    /// <summary>
    /// This height is shared by every instance and is written by the owning power before any shot.
    /// Each movement step forces y to it.
    /// </summary>
    public static float s_YOffset;
    public FXReference m_FxReference;
    private PlayingFX m_PlayingFX = null;
    private Coroutine m_ShootLoop = null;

    private float m_Speed;
    private Vector3 m_Direction = Vector3.zero;

    /*================================================================================================*/
    public PlayingFX PlayingFx { get { return m_PlayingFX; } }
    public Vector3 Direction { get { return m_Direction; } }

    /*================================================================================================*/
    public void Shoot(PlayingFX a_PlayingFX, Vector3 a_Direction, float a_Speed) {
        m_PlayingFX = a_PlayingFX;

        m_Direction = a_Direction.normalized;
        m_Speed = a_Speed;

        m_FxReference.ChildFx.SetActive(true);

        // Any earlier flight is stopped first, so a projectile reused without passing through the
        // pool does not move twice per frame.
        if (m_ShootLoop != null) {
            StopCoroutine(m_ShootLoop);
            m_ShootLoop = null;
        }

        m_ShootLoop = StartCoroutine("ShootLoop");
    }

    /*================================================================================================*/
    private System.Collections.IEnumerator ShootLoop() {

        // The arena check comes before each step. A projectile that starts outside the arena
        // raises DestroyFx in the same call that started it, without moving.
        while (MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(Position)) {

            // For example, at speed 20 and 60 fps, the projectile moves about 0.33 units per
            // frame.
            Vector3 newPos = transform.position + m_Direction * m_Speed * Time.deltaTime;
            newPos.y = s_YOffset;
            transform.position = newPos;

            yield return null;
        }

        // If no handler is subscribed, the projectile just stops at the arena edge and is not
        // pooled here.
        if (DestroyFx != null) {
            DestroyFx(this);
        }

    }

    /*================================================================================================*/
    public Vector3 Position {
        get { return transform.position; }
    }

    /*================================================================================================*/
    public void OnExitPool() {
        m_FxReference.ChildFx.SetActive(false);
        m_Direction = Vector3.zero;
    }

    /*================================================================================================*/
    public void OnEnterPool() {
        if (m_ShootLoop != null) {
            StopCoroutine(m_ShootLoop);
            m_ShootLoop = null;
        }

        m_Direction = Vector3.zero;
        m_FxReference.ChildFx.SetActive(false);
    }
}
