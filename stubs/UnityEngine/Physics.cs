// Stand-in for the Unity engine: box colliders, rigid bodies and the contact messages they send.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// An axis-aligned box at its object's position plus center.
	/// </summary>
	public class Collider : Component
	{
		public Vector3 center, size = new Vector3(1, 1, 1);
		public bool isTrigger;
		internal Vector3 Middle => transform.position + center;
	}

	/// <summary>
	/// Moves its object by velocity, under gravity when useGravity.
	/// </summary>
	public class Rigidbody : Component
	{
		public float mass = 1;
		public bool useGravity = true;
		public Vector3 velocity;

		/// <summary>
		/// The default force mode over one 0.02 s physics step.
		/// </summary>
		public void AddForce(Vector3 force) => velocity = velocity + force * (0.02f / mass);
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	static class Physics
	{
		internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// Moves the bodies, sends OnTriggerEnter or OnCollisionEnter when a contact begins and keeps
		/// solid boxes apart along the axis of least overlap.
		/// </summary>
		internal static void Step()
		{
			foreach (Rigidbody body in Engine.Live<Rigidbody>()) {
				if (body.useGravity)
					body.velocity.y -= 9.81f * Time.deltaTime;
				body.transform.position = body.transform.position + body.velocity * Time.deltaTime;
			}
			List<Collider> colliders = Engine.Live<Collider>();
			var touching = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (!a.rigidbody && !b.rigidbody)
						continue;
					float[] overlap = new float[3];
					for (int k = 0; k < 3; k++)
						overlap[k] = (a.size[k] + b.size[k]) / 2 - System.Math.Abs(a.Middle[k] - b.Middle[k]);
					if (overlap.Min() < 0)
						continue;
					touching.Add((a, b));
					bool trigger = a.isTrigger || b.isTrigger;
					if (!contacts.Contains((a, b))) {
						Engine.Send(a.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision { gameObject = b.gameObject });
						Engine.Send(b.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision { gameObject = a.gameObject });
					}
					if (trigger)
						continue;
					Collider mover = a.rigidbody ? a : b, other = mover == a ? b : a;
					int axis = System.Array.IndexOf(overlap, overlap.Min());
					Vector3 position = mover.transform.position;
					position[axis] += mover.Middle[axis] < other.Middle[axis] ? -overlap[axis] : overlap[axis];
					mover.transform.position = position;
					mover.rigidbody.velocity[axis] = 0;
				}
			}
			contacts = touching;
		}
	}
}
