/// <summary>
/// Holds the puddle hit frequency and lifetime that AcidSpiderGoblin passes to its acid
/// projectiles.
/// </summary>
public class AcidSpiderGoblinData : EnemyData 
{
	public float AcidPuddleHitFrequency;
	public float AcidPuddleDuration;
}
