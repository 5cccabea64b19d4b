// Part of the engine stand-in: stands in for Unity 3's object model (Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform). "active" is per object, as in Unity 3.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		// A destroyed object compares equal to null, like in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name;

		public static void Destroy(Object o) { if (o != null) Engine.Destroy(o); }   // at the end of the frame
		public static void DestroyImmediate(Object o) { if (o != null) Engine.Kill(o, true); }
		public static void DontDestroyOnLoad(Object o)
		{
			var g = o as GameObject ?? (o as Component)?.go;
			if (g != null) g.transform.root.go.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool keep;
		bool _active = true;
		/// <summary>
		/// A plain field that takes any string, where Unity throws when assigning a tag that is not
		/// defined in the tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }

		public GameObject()
		{
			name = "New Game Object";
			transform = new Transform { go = this };
			comps.Add(transform);
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
		public Collider collider => (Collider)GetComponent(typeof(Collider));
		public Animation animation => (Animation)GetComponent(typeof(Animation));
		public GUIText guiText => (GUIText)GetComponent(typeof(GUIText));
		public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));

		// Unity 3: only this object; components come to life (Awake/OnEnable) on first activation.
		public bool active
		{
			get => _active;
			set { if (_active == value || destroyed) return; _active = value; Engine.Activated(this, value); }
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (var c in transform.children.ToArray()) c.go.SetActiveRecursively(state);
		}

		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type t) => comps.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		// Unity 3: depth first, only components of active objects (per-object active flag) unless includeInactive.
		public Component GetComponentInChildren(Type t) => Collect(t, false).FirstOrDefault();
		public Component[] GetComponentsInChildren(Type t) => Collect(t, false).ToArray();
		public Component[] GetComponentsInChildren(Type t, bool includeInactive) => Collect(t, includeInactive).ToArray();
		internal IEnumerable<Component> Collect(Type t, bool all)
		{
			if (active || all) foreach (var c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) yield return c;
			foreach (var ch in transform.children.ToArray()) foreach (var c in ch.go.Collect(t, all)) yield return c;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, false); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true); }
		void SendMessage(string n, object v, bool hasArg)
		{
			if (!Engine.Broadcast(this, n, v, hasArg)) Debug.LogError("SendMessage " + n + " has no receiver!");
		}

		// Active objects only; a destroyed object is no longer found.
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.active && g.name == name);
		/// <summary>
		/// A tag that no active object carries gives null in this stub, unlike Unity, which throws
		/// for a tag that is not defined.
		/// </summary>
		public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.active && g.tag == tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public bool active { get => go.active; set => go.active = value; }   // Unity 3
		public Renderer renderer => go.renderer;
		public Collider collider => go.collider;
		public Animation animation => go.animation;
		public GUIText guiText => go.guiText;
		public Rigidbody rigidbody => go.rigidbody;
		public Component GetComponent(Type t) => go.GetComponent(t);
		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public Component GetComponentInChildren(Type t) => go.GetComponentInChildren(t);
		public Component[] GetComponentsInChildren(Type t) => go.GetComponentsInChildren(t);
		public T[] GetComponentsInChildren<T>() where T : Component => go.Collect(typeof(T), false).Cast<T>().ToArray();
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour b && b.awoken && go.active && !destroyed) Engine.Send(b, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, deferred;
		public bool useGUILayout { get; set; } = true;
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);
	}

	// Positions compose as parent.position + parent.lossyScale * localPosition; rotation is kept but not composed.
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		public Transform parent
		{
			get => _parent;
			set
			{
				if (ReferenceEquals(value, _parent)) return;
				Vector3 p = position, s = lossyScale;
				SetParent(value);
				position = p;
				localScale = Div(s, _parent == null ? new Vector3(1, 1, 1) : _parent.lossyScale);
			}
		}
		internal void SetParent(Transform p)
		{
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
		}
		internal Transform root => _parent == null ? this : _parent.root;

		internal Vector3 lossyScale => _parent == null ? localScale : Mul(_parent.lossyScale, localScale);
		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.position + Mul(_parent.lossyScale, localPosition);
			set => localPosition = _parent == null ? value : Div(value - _parent.position, _parent.lossyScale);
		}
		/// <summary>
		/// Moves in world space and ignores rotation, whereas Unity's Translate defaults to the
		/// object's own space, so a rotated object moves along its rotated axes there.
		/// </summary>
		public void Translate(Vector3 v) { position += v; }
		public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }

		// Walks "a/b/c" through child names; inactive children are found too.
		public Transform Find(string path)
		{
			var t = this;
			foreach (var n in path.Split('/')) if ((t = t.children.FirstOrDefault(c => c.name == n)) == null) return null;
			return t;
		}

		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
