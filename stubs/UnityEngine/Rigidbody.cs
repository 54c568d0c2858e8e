// Engine stand-in: Rigidbody. Forces change the velocity at once; each fixed step Physics moves a non-kinematic body by
// its velocity (gravity, drag and constraints applied) and turns it by its angular velocity.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public bool detectCollisions { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float maxAngularVelocity { get; set; } = 7f;
		public float sleepThreshold { get; set; } = 0.005f;
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void MovePosition(Vector3 position) { transform.position = position; }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode); }
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
		/// Pushes away from the centre (lowered by upwardsModifier), weaker with distance, nothing beyond the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 lDir = position - (explosionPosition - Vector3.up * upwardsModifier);
			float lDistance = lDir.magnitude;
			if (explosionRadius > 0f && lDistance > explosionRadius) return;
			AddForce(lDir.normalized * (explosionRadius > 0f ? explosionForce * (1f - lDistance / explosionRadius) : explosionForce), mode);
		}
		Vector3 Change(Vector3 v, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}

		internal void Step(float dt)
		{
			Vector3 v = velocity;
			if (useGravity) v += Physics.gravity * dt;
			velocity = v = Freeze(v * Mathf.Clamp01(1f - drag * dt), 2);
			transform.position += v * dt;
			Vector3 w = Freeze(Vector3.ClampMagnitude(angularVelocity * Mathf.Clamp01(1f - angularDrag * dt), maxAngularVelocity), 16);
			angularVelocity = w;
			if (w != Vector3.zero) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
		}
		/// Zeroes the axes frozen by the constraints (x, y, z flags from 2 for position, from 16 for rotation).
		Vector3 Freeze(Vector3 v, int xFlag)
		{
			for (int i = 0; i < 3; i++) if (((int)constraints & (xFlag << i)) != 0) v[i] = 0f;
			return v;
		}
	}
}
