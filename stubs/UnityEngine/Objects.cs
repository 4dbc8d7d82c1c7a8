// Stand-in for the Unity engine: objects, game objects in the scene, components, transforms and attributes.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class Object
	{
		private string _name = "";
		internal bool _destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		/// <summary>
		/// As in Unity, a destroyed object compares equal to null.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : (other == null && _destroyed);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static Object Instantiate(Object original)
		{
			return instantiate(original, null, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return instantiate(original, position, rotation);
		}

		/// <summary>
		/// Clones the whole game object, places it, then wakes its MonoBehaviours when it is active.
		/// </summary>
		private static Object instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject source = original as GameObject;
			// Only a game object can be cloned here; Unity also accepts a component, cloning its
			// whole game object and returning the copied component, and other objects such as
			// materials.
			if (IsNull(source))
			{
				throw new ArgumentException("The Object you want to instantiate is null or not a GameObject.");
			}
			GameObject copy = source.Clone(null);
			copy.name = source.name + "(Clone)";
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			copy.awakenHierarchy();
			return copy;
		}

		/// <summary>
		/// Destroys at once: the object (with its components and children) leaves the scene and
		/// compares equal to null from now on.
		/// </summary>
		public static void Destroy(Object obj)
		{
			// Unity delays the destruction until the end of the current frame; in this stub the
			// object compares equal to null as soon as this call returns.
			if (IsNull(obj))
			{
				return;
			}
			if (obj is GameObject)
			{
				((GameObject)obj).destroyHierarchy();
			}
			else if (obj is Component && !(obj is Transform))
			{
				((Component)obj).gameObject._components.Remove((Component)obj);
				obj._destroyed = true;
			}
			else if (!(obj is Transform))
			{
				obj._destroyed = true;
			}
		}

		/// <summary>
		/// The active objects of the scene, or their components, of type T.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject g in GameObject._scene.ToArray())
			{
				if (g.activeInHierarchy)
				{
					if (g is T)
					{
						found.Add((T)(Object)g);
					}
					foreach (Component c in g._components)
					{
						if (c is T)
						{
							found.Add((T)(Object)c);
						}
					}
				}
			}
			return found.ToArray();
		}
	}

	public enum PrimitiveType
	{
		Cube = 3,
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> _scene = new List<GameObject>();
		internal readonly List<Component> _components = new List<Component>();
		private readonly Transform _transform;
		private readonly bool _inScene;
		private bool _activeSelf = true;

		public GameObject(string name) : this(name, true) { }

		/// <summary>
		/// An object outside the scene (an asset such as a loaded prefab) is not found by Find
		/// and its MonoBehaviours are not woken.
		/// </summary>
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			_inScene = inScene;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (inScene)
			{
				_scene.Add(this);
			}
		}

		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }
		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Activating an object wakes the MonoBehaviours that were added while it was inactive.
		/// </summary>
		public void SetActive(bool value)
		{
			_activeSelf = value;
			awakenHierarchy();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Adds the components the type requires first; a MonoBehaviour on an active scene object
		/// gets its Awake at once.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required.m_Type0) == null)
				{
					AddComponent(required.m_Type0);
				}
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component._gameObject = this;
			_components.Add(component);
			if (component is MonoBehaviour && _inScene && activeInHierarchy)
			{
				((MonoBehaviour)component).awaken();
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in _components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// Matches the class name of the component, without its namespace.
		/// </summary>
		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
			{
				if (c.GetType().Name == type)
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// The first active object of the scene with this name.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in _scene)
			{
				// This compares the whole name only; Unity treats a name containing '/' as a path
				// through the hierarchy.
				if (g.name == name && g.activeInHierarchy)
				{
					return g;
				}
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject cube = new GameObject(type.ToString());
			cube.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			cube.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Default-Material" };
			cube.AddComponent<BoxCollider>();
			return cube;
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name, true);
			copy.tag = tag;
			copy.isStatic = isStatic;
			copy._activeSelf = _activeSelf;
			copy._transform.parent = parent;
			copy._transform.localPosition = _transform.localPosition;
			copy._transform.localRotation = _transform.localRotation;
			copy._transform.localScale = _transform.localScale;
			foreach (Component c in _components)
			{
				if (c != _transform)
				{
					copy._components.Add(c.cloneFor(copy));
				}
			}
			foreach (Transform child in _transform._children)
			{
				child.gameObject.Clone(copy._transform);
			}
			return copy;
		}

		internal void awakenHierarchy()
		{
			if (!_inScene || !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour)
				{
					((MonoBehaviour)c).awaken();
				}
			}
			foreach (Transform child in _transform._children.ToArray())
			{
				child.gameObject.awakenHierarchy();
			}
		}

		internal void destroyHierarchy()
		{
			foreach (Transform child in _transform._children.ToArray())
			{
				child.gameObject.destroyHierarchy();
			}
			_transform.parent = null;
			foreach (Component c in _components)
			{
				c._destroyed = true;
			}
			_destroyed = true;
			_scene.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }

		/// <summary>
		/// A copy for an instantiated object: engine components keep all their settings.
		/// </summary>
		internal virtual Component cloneFor(GameObject target)
		{
			Component copy = (Component)MemberwiseClone();
			copy._gameObject = target;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		private bool _awoken;

		/// <summary>
		/// Calls Awake once, as Unity does when the object is first active in the scene.
		/// </summary>
		internal void awaken()
		{
			if (_awoken)
			{
				return;
			}
			_awoken = true;
			// Only Awake is called here; Unity follows it with OnEnable and later Start, which
			// this stub never calls.
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo awake = t.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (awake != null)
				{
					try
					{
						awake.Invoke(this, null);
					}
					catch (TargetInvocationException e)
					{
						ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
					return;
				}
			}
		}

		/// <summary>
		/// A script copy is made fresh and gets the public fields of the original, as Unity
		/// copies serialized fields.
		/// </summary>
		internal override Component cloneFor(GameObject target)
		{
			MonoBehaviour copy = (MonoBehaviour)Activator.CreateInstance(GetType(), true);
			copy._gameObject = target;
			copy.enabled = enabled;
			// Unlike Unity, private fields marked SerializeField keep their defaults here, and
			// public fields marked NonSerialized are still copied. References that point into the
			// original hierarchy are copied as they are, where Unity remaps them to the clones.
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				field.SetValue(copy, field.GetValue(this));
			}
			return copy;
		}
	}

	public class Transform : Component
	{
		private Vector3 _localPosition = Vector3.zero;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;
		private Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		/// <summary>
		/// Setting the parent keeps the world position, rotation and scale, as Unity does.
		/// </summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				if (_parent != null)
				{
					_parent._children.Remove(this);
				}
				_parent = value;
				if (_parent != null)
				{
					_parent._children.Add(this);
					Vector3 s = _parent.lossyScale;
					_localScale = new Vector3(divide(worldScale.x, s.x), divide(worldScale.y, s.y), divide(worldScale.z, s.z));
				}
				else
				{
					_localScale = worldScale;
				}
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public int childCount { get { return _children.Count; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		/// <summary>
		/// Finds a child by name, or by a path of names separated by '/'.
		/// </summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current._children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			// This scales by lossyScale and then rotates. It matches Unity's matrix only while no
			// ancestor combines non-uniform scale with a rotation below it.
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(divide(local.x, s.x), divide(local.y, s.y), divide(local.z, s.z));
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		private static float divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
	}

	/// <summary>
	/// AddComponent adds the required component first when the object lacks it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
