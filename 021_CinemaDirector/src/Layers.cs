/// <summary>
/// Layer masks by the names the power hit zones use (same bits as LayerMaskConstants).
/// </summary>
public static class Layers
{
	public const int TERRAIN = 1 << LayerConstants.GROUND;
	public const int PLAYER = 1 << LayerConstants.KNIGHT;
	public const int ENEMY = 1 << LayerConstants.ENEMY;
}
