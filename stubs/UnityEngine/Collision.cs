// Engine stand-in: Collision, sent with OnCollisionEnter/Stay/Exit: the other collider's object and body, and the contacts.
namespace UnityEngine
{
	public class Collision
	{
		readonly Collider m_Collider;

		internal Collision(Collider other, ContactPoint[] contacts) { m_Collider = other; this.contacts = contacts; }

		public ContactPoint[] contacts { get; private set; }
		public Rigidbody rigidbody { get { return m_Collider.Body; } }
		public GameObject gameObject { get { return m_Collider.gameObject; } }
	}
}
