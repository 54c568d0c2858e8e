// Engine stand-in: Physics. Ray, sphere-cast and overlap queries are answered from the live colliders (layer masks and
// trigger choice respected). The fixed step (EngineLoop) moves rigidbodies, pushes non-trigger bodies out of what they
// hit, slows them by the friction of the materials they rest on and sends OnTrigger/OnCollision Enter/Stay/Exit to pairs
// with a rigidbody, minding the ignore settings.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		static readonly int[] s_IgnoredLayers = new int[32];
		static readonly HashSet<KeyValuePair<Collider, Collider>> s_IgnoredPairs = new HashSet<KeyValuePair<Collider, Collider>>();
		static HashSet<KeyValuePair<Collider, Collider>> s_Contacts = new HashSet<KeyValuePair<Collider, Collider>>();

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// Pairs stay ignored here until undone; Unity drops the setting when either collider is
		/// deactivated.
		/// </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) { s_IgnoredPairs.Add(Pair(collider1, collider2)); s_IgnoredPairs.Add(Pair(collider2, collider1)); }
			else { s_IgnoredPairs.Remove(Pair(collider1, collider2)); s_IgnoredPairs.Remove(Pair(collider2, collider1)); }
		}
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { s_IgnoredLayers[layer1] |= 1 << layer2; s_IgnoredLayers[layer2] |= 1 << layer1; }
			else { s_IgnoredLayers[layer1] &= ~(1 << layer2); s_IgnoredLayers[layer2] &= ~(1 << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (s_IgnoredLayers[layer1] & (1 << layer2)) != 0; }

		// Queries.
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit lHit; return Raycast(new Ray(origin, direction), out lHit, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit lHit; return Raycast(ray, out lHit, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// Sorted nearest first here; Unity gives RaycastAll hits in no set order.
			return Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		}
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction), results);
		}
		public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit lHit; return SphereCast(ray, radius, out lHit, maxDistance, layerMask, queryTriggerInteraction);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = Cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction).FirstOrDefault();
			return hitInfo.collider != null;
		}
		public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction), results);
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Live(layerMask, queryTriggerInteraction).Where(c => c.Distance(position) <= radius).ToArray();
		}

		static IEnumerable<Collider> Live(int layerMask, QueryTriggerInteraction triggers)
		{
			return EngineLoop.s_GameObjects.Where(g => g.IsLive && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.m_Components.OfType<Collider>()).Where(c => c.enabled && (!c.isTrigger || triggers != QueryTriggerInteraction.Ignore)).ToList();
		}
		/// Hits nearest first; the point is where the swept sphere touches the collider.
		static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			List<RaycastHit> lHits = new List<RaycastHit>();
			foreach (Collider lCollider in Live(layerMask, triggers))
			{
				float lDistance;
				if (lCollider.Cast(ray, radius, maxDistance, out lDistance)) lHits.Add(lCollider.Hit(ray, radius, lDistance));
			}
			return lHits.OrderBy(h => h.distance).ToList();
		}
		static int Fill(List<RaycastHit> hits, RaycastHit[] results)
		{
			int lCount = Mathf.Min(hits.Count, results.Length);
			hits.CopyTo(0, results, 0, lCount);
			return lCount;
		}
		static KeyValuePair<Collider, Collider> Pair(Collider a, Collider b) { return new KeyValuePair<Collider, Collider>(a, b); }

		// The fixed step, run by EngineLoop after FixedUpdate.
		internal static void Step()
		{
			float lDt = Time.fixedDeltaTime;
			foreach (Rigidbody lBody in EngineLoop.s_GameObjects.Where(g => g.IsLive).SelectMany(g => g.m_Components.OfType<Rigidbody>()).ToList())
				if (!lBody.isKinematic) lBody.Step(lDt);
			List<Collider> lColliders = new List<Collider>();
			List<Rigidbody> lBodies = new List<Rigidbody>();
			List<Bounds> lBounds = new List<Bounds>();
			foreach (Collider lCollider in Live(-1, QueryTriggerInteraction.Collide))
			{
				Rigidbody lBody = lCollider.Body;
				if (lBody == null || lBody.detectCollisions) { lColliders.Add(lCollider); lBodies.Add(lBody); lBounds.Add(lCollider.bounds); }
			}
			HashSet<KeyValuePair<Collider, Collider>> lNow = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < lColliders.Count; i++)
				for (int j = i + 1; j < lColliders.Count; j++)
				{
					Collider a = lColliders[i], b = lColliders[j];
					Rigidbody ra = lBodies[i], rb = lBodies[j];
					if (ReferenceEquals(ra, rb) || !lBounds[i].Intersects(lBounds[j])) continue;
					bool lTrigger = a.isTrigger || b.isTrigger, lMoving = (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
					if ((!lTrigger && !lMoving) || s_IgnoredPairs.Contains(Pair(a, b)) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)
						|| !a.IsLive || !b.IsLive) continue;
					if (!lTrigger) { Rub(a, b, lDt); Rub(b, a, lDt); }
					Vector3 lPoint;
					if (!Touch(a, b, out lPoint)) continue;
					KeyValuePair<Collider, Collider> lPair = Pair(a, b);
					lNow.Add(lPair);
					if (!lTrigger) { PushOut(a, b); PushOut(b, a); }
					Send(lPair, lTrigger, s_Contacts.Contains(lPair) ? "Stay" : "Enter", lPoint);
				}
			foreach (KeyValuePair<Collider, Collider> lPair in s_Contacts)
				if (!lNow.Contains(lPair) && lPair.Key.IsLive && lPair.Value.IsLive) Send(lPair, lPair.Key.isTrigger || lPair.Value.isTrigger, "Exit", lPair.Key.Closest(lPair.Value.Center));
			s_Contacts = lNow;
		}
		/// Alternating closest points: the shapes touch when a point of one lies in the other.
		static bool Touch(Collider a, Collider b, out Vector3 point)
		{
			point = a.Center;
			for (int i = 0; i < 16; i++)
			{
				point = a.Closest(b.Closest(point));
				if (b.Distance(point) <= 1e-3f) return true;
			}
			return false;
		}
		/// Moves a non-kinematic body out of the other collider and takes away its speed into it.
		static void PushOut(Collider self, Collider other)
		{
			Rigidbody lBody = self.Body;
			if (lBody == null || lBody.isKinematic) return;
			Vector3 lCentre = self.Center, lNormal = other.Normal(lCentre);
			float lDepth = self.Support(-lNormal) - other.Distance(lCentre);
			if (lDepth <= 0f || lNormal == Vector3.zero) return;
			lBody.transform.position += lNormal * lDepth;
			float lInto = Vector3.Dot(lBody.velocity, lNormal);
			if (lInto < 0f) lBody.velocity -= lNormal * lInto;
		}
		/// The engine's friction: a body that gravity presses onto a collider it rests on (the collider's point nearest the
		/// body's centre lies in the body) loses, each step, up to the pressure times the two materials' average dynamic
		/// friction of its speed along the surface (a collider with no material adds none).
		static void Rub(Collider self, Collider other, float dt)
		{
			Rigidbody lBody = self.Body;
			// A collider without a material adds 0 here, where Unity's default material has
			// dynamic friction 0.6; static friction, bounciness and the friction combine mode are
			// ignored, unlike Unity.
			float lFriction = ((self.material != null ? self.material.dynamicFriction : 0f) + (other.material != null ? other.material.dynamicFriction : 0f)) / 2f;
			if (lFriction <= 0f || lBody == null || lBody.isKinematic || !lBody.useGravity || self.Distance(other.Closest(self.Center)) > 1e-3f) return;
			Vector3 lNormal = other.Normal(self.Center);
			float lPressure = -Vector3.Dot(gravity, lNormal) * dt;
			if (lPressure <= 0f) return;
			Vector3 lAlong = lBody.velocity - lNormal * Vector3.Dot(lBody.velocity, lNormal);
			lBody.velocity -= Vector3.ClampMagnitude(lAlong, lFriction * lPressure);
		}
		static void Send(KeyValuePair<Collider, Collider> pair, bool trigger, string phase, Vector3 point)
		{
			Send(pair.Key, pair.Value, trigger, phase, point);
			Send(pair.Value, pair.Key, trigger, phase, point);
		}
		static void Send(Collider self, Collider other, bool trigger, string phase, Vector3 point)
		{
			// Each Collision here holds one contact point; Unity reports every contact point of
			// the pair.
			object lArg = trigger ? other : new Collision(other, new[] { new ContactPoint { m_Point = point - other.Normal(point) * other.Distance(point), m_Normal = other.Normal(self.Center) } });
			Rigidbody lBody = self.Body;
			self.gameObject.SendMessage((trigger ? "OnTrigger" : "OnCollision") + phase, lArg, SendMessageOptions.DontRequireReceiver);
			if (lBody != null && lBody.gameObject != self.gameObject) lBody.gameObject.SendMessage((trigger ? "OnTrigger" : "OnCollision") + phase, lArg, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			System.Array.Clear(s_IgnoredLayers, 0, 32);
			s_IgnoredPairs.Clear();
			s_Contacts.Clear();
		}
	}
}
