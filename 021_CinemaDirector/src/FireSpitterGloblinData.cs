/*
 * Tuning values for the fire-spitting goblin: spit range and cooldown, plus explosion delay and
 * radius.
 */
using BelmeZa;

public class FireSpitterGloblinData : EnemyData
{
    public float m_SpitFireRange;
    public float m_SpitFireCooldown;
    public float m_ExplosionDelay;
    public float m_ExplosionRadius;
}
