// Engine stand-in: Collision, sent with OnCollisionEnter/Stay/Exit: the other collider and the contacts.
namespace UnityEngine
{
	public class Collision
	{
		internal Collision(Collider other, ContactPoint[] contacts) { collider = other; this.contacts = contacts; }

		public Collider collider { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public Rigidbody rigidbody { get { return collider.Body; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}
}
