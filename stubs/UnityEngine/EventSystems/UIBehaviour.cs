// Engine stand-in: UIBehaviour, the base of the uGUI components with overridable lifecycle methods.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return this == null; }
	}
}
