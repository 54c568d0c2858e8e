using BelmeZa;

/// <summary>
/// Empty singleton giving a MonoBehaviour host for coroutines.
/// </summary>
public class CoroutineManager : MonoSingleton<CoroutineManager> {

	// Use this for initialization
	protected override void Init () {
		
	}
}
