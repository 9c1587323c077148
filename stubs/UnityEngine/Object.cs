// Stands in for the Unity engine (UnityEngine), which does not run here: objects, game objects, components,
// transforms and the scripts' coroutines, as the project's scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model in plain C#: destroyed objects compare equal to null, game
	/// objects keep their components in a list and register with Host, and adding, cloning or
	/// destroying goes through Host for lifecycle calls. Script messages and coroutine methods are
	/// looked up by name through reflection and cached per type. Transforms keep local values and
	/// work out world position and rotation by walking up the parent chain.
	/// </summary>
	public class Object
	{
		string _name = string.Empty;
		internal bool destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Unity appends the type in parentheses, as "Cube (UnityEngine.GameObject)"; this stub
		/// returns the bare name.
		/// </summary>
		public override string ToString() { return name; }

		/// <summary>Copies a game object (or the one holding a component) with its components and children.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var component = original as Component;
			GameObject source = component != null ? component.gameObject : (GameObject)original;
			GameObject copy = source.Clone(null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Host.Introduce(copy);
			return component != null ? copy.components[source.components.IndexOf(component)] : (Object)copy;
		}

		/// <summary>Destroyed at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			Host.ScheduleDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		/// <summary>The components of that type on active game objects.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			return Host.Components(true).Where(type.IsInstanceOfType).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool persistent;
		internal bool inScene;
		readonly Transform _transform;

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			Host.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			active = value;
			if (wasActive != activeInHierarchy)
			{
				Host.ActivationChanged(this, !wasActive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required.m_Type0) == null)
				{
					AddComponent(required.m_Type0);
				}
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			Host.Introduce(component);
			return component;
		}

		internal void Attach(Component component)
		{
			component.go = this;
			components.Add(component);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		public void SendMessage(string methodName, object value)
		{
			// Unity's SendMessage with these arguments logs an error when no component has the
			// method; this stub then does nothing.
			foreach (Component c in components.ToList())
			{
				if (Messages.Find(c.GetType(), methodName) != null)
				{
					Messages.Send(c, methodName, value);
				}
			}
		}

		/// <summary>The first active game object of that name.</summary>
		public static GameObject Find(string name)
		{
			return Host.objects.FirstOrDefault(go => !go.destroyed && go.name == name && go.activeInHierarchy);
		}

		internal GameObject Clone(Transform parent)
		{
			var copy = new GameObject(name + "(Clone)") { active = active };
			copy._transform.parent = parent;
			copy._transform.localPosition = _transform.localPosition;
			copy._transform.localRotation = _transform.localRotation;
			copy._transform.localScale = _transform.localScale;
			foreach (Component c in components.Where(c => !(c is Transform)))
			{
				copy.Attach(c.Copy());
			}
			foreach (Transform child in _transform.children.ToList())
			{
				// Each child copy also gets "(Clone)" added to its name here, while Unity adds it
				// to the cloned root alone, so finding a cloned child by its original name
				// differs.
				child.gameObject.Clone(copy._transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		internal bool started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return go.GetComponent<T>();
		}

		/// <summary>On this game object and its active children, depth first, this one included.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found) where T : Component
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			found.AddRange(t.gameObject.components.OfType<T>().Where(c => !c.destroyed));
			foreach (Transform child in t.children.ToList())
			{
				Collect(child, found);
			}
		}

		internal virtual Component Copy()
		{
			// This is a shallow copy, so lists and arrays are shared and fields referencing the
			// source's own components or children still point at the originals; Unity's
			// Instantiate copies serialized fields and remaps such references to the copies.
			var copy = (Component)MemberwiseClone();
			copy.awoken = false;
			copy.started = false;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool enableSent;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				Host.EnabledChanged(this);
			}
		}

		internal override Component Copy()
		{
			var copy = (Behaviour)base.Copy();
			copy.enableSent = false;
			return copy;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		/// <summary>Starts the method of that name, with the value or its parameter's default.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Messages.Find(GetType(), methodName);
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? null : new[] { value ?? parameters[0].DefaultValue };
			return Host.StartCoroutine(this, (IEnumerator)method.Invoke(this, args), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Host.coroutines.Where(c => c.owner == this && c.name == methodName))
			{
				c.done = true;
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Host.coroutines.Where(c => c.owner == this))
			{
				c.done = true;
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal int readyFrame;
		internal float readyTime;
		internal bool endOfFrame;
		internal bool done;
	}

	/// <summary>Waits that much game time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component
	{
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>Setting the parent keeps the world position and rotation, as in Unity.</summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (_parent != null)
				{
					_parent.children.Remove(this);
				}
				_parent = value;
				if (_parent != null)
				{
					_parent.children.Add(this);
				}
				// Unity's parent setter also adjusts localScale to keep the world scale; this stub
				// leaves localScale unchanged, so a scaled parent changes the child's world size.
				position = p;
				rotation = r;
			}
		}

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

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
			return _parent == null ? inParent : _parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
			Vector3 scaled = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
			return new Vector3(Divide(scaled.x, _localScale.x), Divide(scaled.y, _localScale.y), Divide(scaled.z, _localScale.z));
		}

		static float Divide(float value, float scale)
		{
			return scale == 0f ? 0f : value / scale;
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			rotation = relativeTo == Space.Self ? rotation * turn : turn * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public void LookAt(Transform target)
		{
			Vector3 direction = target.position - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}
	}

	/// <summary>Finds and sends the scripts' messages (Awake, Update, OnGUI...), private ones included.</summary>
	static class Messages
	{
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> Cache = new Dictionary<Tuple<Type, string>, MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			var key = Tuple.Create(type, name);
			MethodInfo method;
			if (!Cache.TryGetValue(key, out method))
			{
				for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name);
				}
				Cache[key] = method;
			}
			return method;
		}

		/// <summary>Calls the message if the script has it; an exception is printed and the frame goes on.</summary>
		internal static object Send(Component component, string name, params object[] args)
		{
			MethodInfo method = Find(component.GetType(), name);
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(component, method.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Host.LogException(e.InnerException);
				return null;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
