// Part of the engine stand-in (UnityEngine is not rebuilt here): objects, game objects and
// components, kept in one plain in-memory scene that the player loop walks each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		public virtual string name { get { return objectName; } set { objectName = value; } }
		internal bool destroyed;

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null || (object)b == null)
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroy takes effect at the end of the frame, as in the engine.
		public static void Destroy(Object obj) { if (obj is GameObject || obj is Component) PlayerLoop.destroyQueue.Add(obj); }

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			if (obj is GameObject go)
			{
				foreach (Component c in go.components.ToArray())
					DestroyImmediate(c);
				GameObject.all.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					// Only OnDestroy is sent; Unity sends OnDisable first to an enabled behaviour.
					if (mb.awoken)
						PlayerLoop.Call(mb, "OnDestroy");
					PlayerLoop.behaviours.Remove(mb);
					mb.StopAllCoroutines();
				}
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		public static Object Instantiate(Object original)
		{
			// Anything but a GameObject comes back as the same object; Unity clones a component's
			// whole game object and returns the copied component, and clones other objects too.
			if (!(original is GameObject source))
				return original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			foreach (Component c in source.components)
			{
				// The Transform is skipped, so the copy keeps a scale of one; Unity copies the
				// original's transform.
				if (c is Transform)
					continue;
				copy.AddComponent(c.GetType(), c);
			}
			return copy;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.all)
			{
				if (type.IsInstanceOfType(go))
					found.Add(go);
				found.AddRange(go.components.Where(c => type.IsInstanceOfType(c)));
			}
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = (Transform)AddComponent(typeof(Transform));
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		// A GameObject outside the scene, as an asset bundle's prefab is.
		internal static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			all.Remove(go);
			return go;
		}

		public static GameObject Find(string name)
		{
			return all.FirstOrDefault(g => g.name == name);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponent(type, null); }

		internal Component AddComponent(Type type, Component copyFrom)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			// Fields are set to the original's values as they are, so a list or array is shared by
			// both objects; Unity gives the copy its own copies of serialized fields.
			if (copyFrom != null)
				foreach (FieldInfo f in AllFields(type))
					f.SetValue(c, f.GetValue(copyFrom));
			Placeholders.FillInspectorFields(c);
			if (c is MonoBehaviour mb)
			{
				PlayerLoop.behaviours.Add(mb);
				mb.awoken = true;
				PlayerLoop.Call(mb, "Awake");
			}
			return c;
		}

		static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

		// Calls the named method on every behaviour of this object (public or not, no argument or one).
		public void SendMessage(string methodName) { SendMessage(methodName, null, true); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, false); }

		void SendMessage(string methodName, object value, bool noArg)
		{
			bool received = false;
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo m = PlayerLoop.FindMethod(mb.GetType(), methodName);
				if (m == null)
					continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { noArg ? null : value };
				PlayerLoop.Guard(() => m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null));
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Transform : Component
	{
		public Vector3 localScale = Vector3.one;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(IEnumerator routine) { coroutines.RemoveAll(c => c.Runs(routine)); }
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines) c.done = true; coroutines.Clear(); }
	}

	public class Collider : Component { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}
