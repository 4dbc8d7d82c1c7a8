// Stand-in for the Unity engine: box colliders, ray casts and sphere overlaps over the scene's live objects.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>
		/// The world-space box of the collider, axis-aligned.
		/// </summary>
		public abstract Bounds bounds { get; }
	}

	/// <summary>
	/// The unit box of its object (a cube primitive's), centred on it.
	/// </summary>
	public class BoxCollider : Collider
	{
		public override Bounds bounds
		{
			get { return new Bounds(transform.position, transform.lossyScale); }
		}
	}

	public struct RaycastHit
	{
		public Vector3 normal;
		public Collider collider;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest collider box the ray enters, with the normal of the face hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.PositiveInfinity;
			foreach (Collider collider in colliders())
			{
				Bounds box = collider.bounds;
				float enter = float.NegativeInfinity;
				float exit = float.PositiveInfinity;
				int enterAxis = -1;
				for (int axis = 0; axis < 3; axis++)
				{
					float origin = component(ray.origin, axis);
					float direction = component(ray.direction, axis);
					float lo = component(box.min, axis);
					float hi = component(box.max, axis);
					if (direction == 0f)
					{
						if (origin < lo || origin > hi)
						{
							exit = float.NegativeInfinity;
						}
						continue;
					}
					float t0 = (lo - origin) / direction;
					float t1 = (hi - origin) / direction;
					if (t0 > t1)
					{
						float swap = t0;
						t0 = t1;
						t1 = swap;
					}
					if (t0 > enter)
					{
						enter = t0;
						enterAxis = axis;
					}
					exit = Mathf.Min(exit, t1);
				}
				if (enterAxis >= 0 && enter >= 0f && enter <= exit && enter < nearest)
				{
					Vector3 normal = Vector3.zero;
					normal.x = enterAxis == 0 ? -Mathf.Sign(ray.direction.x) : 0f;
					normal.y = enterAxis == 1 ? -Mathf.Sign(ray.direction.y) : 0f;
					normal.z = enterAxis == 2 ? -Mathf.Sign(ray.direction.z) : 0f;
					hitInfo = new RaycastHit { normal = normal, collider = collider };
					nearest = enter;
				}
			}
			return hitInfo.collider != null;
		}

		/// <summary>
		/// The colliders whose boxes the sphere touches or holds.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> touching = new List<Collider>();
			foreach (Collider collider in colliders())
			{
				Bounds box = collider.bounds;
				Vector3 lo = box.min;
				Vector3 hi = box.max;
				Vector3 closest = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
				if ((closest - position).sqrMagnitude <= radius * radius)
				{
					touching.Add(collider);
				}
			}
			return touching.ToArray();
		}

		private static IEnumerable<Collider> colliders()
		{
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (collider.enabled)
				{
					yield return collider;
				}
			}
		}

		private static float component(Vector3 v, int axis)
		{
			return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
		}
	}
}
