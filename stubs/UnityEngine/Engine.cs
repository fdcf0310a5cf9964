// Stand-in for the Unity engine's objects, input and frame loop: only the members the project
// and the example (in the engine's place) call. Transforms hold world values; a parent only groups
// its children. The host sets Input, Screen.height and the pressed GUI label, and runs frames
// through PlayerLoop.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		/// <summary>
		/// False for null and for destroyed objects, as `if (!target)` expects.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		/// <summary>
		/// Copies the object with its components and children, placing the copy at the given pose.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components)
			{
				if (c is Transform)
					continue;
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			foreach (Transform child in original.transform.children)
			{
				GameObject childCopy = Instantiate(child.gameObject, child.position, child.rotation);
				childCopy.name = child.gameObject.name;
				childCopy.transform.parent = copy.transform;
			}
			return copy;
		}

		public static void DestroyImmediate(Object obj)
		{
			if (ReferenceEquals(obj, null))
				return;
			obj.destroyed = true;
			if (obj is GameObject)
				((GameObject)obj).transform.parent = null;
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T)
					return c as T;
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal List<Transform> children = new List<Transform>();
		Transform _parent;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (_parent != null)
					_parent.children.Remove(this);
				_parent = value;
				if (value != null)
					value.children.Add(this);
			}
		}

		/// <summary>
		/// Turns by Euler angles in the object's own space.
		/// </summary>
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers.x, eulers.y, eulers.z);
		}

		/// <summary>
		/// Moves along the object's own axes.
		/// </summary>
		public void Translate(float x, float y, float z)
		{
			position += rotation * new Vector3(x, y, z);
		}

		/// <summary>
		/// Turns the forward axis (+z) to the target, keeping +y up.
		/// </summary>
		public void LookAt(Transform target)
		{
			Vector3 forward = (target.position - position).normalized;
			Vector3 right = Vector3.Cross(new Vector3(0, 1, 0), forward).normalized;
			rotation = Quaternion.fromAxes(right, Vector3.Cross(forward, right), forward);
		}
	}

	public class MonoBehaviour : Component
	{
		List<IEnumerator> coroutines = new List<IEnumerator>();

		/// <summary>
		/// Runs the routine to its first yield now; PlayerLoop resumes it once a frame.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				coroutines.Add(routine);
		}

		public void StopAllCoroutines()
		{
			coroutines.Clear();
		}

		/// <summary>
		/// How many coroutines are still running, for the host.
		/// </summary>
		public int coroutineCount { get { return coroutines.Count; } }

		internal void stepCoroutines()
		{
			coroutines.RemoveAll(routine => !routine.MoveNext());
		}
	}

	/// <summary>
	/// The engine's frame: time moves on, then each behaviour's Update, its coroutines, LateUpdate
	/// and OnGUI run in Unity's order, and the input events of the frame are cleared.
	/// </summary>
	public static class PlayerLoop
	{
		public static void RunFrame(float deltaTime, params MonoBehaviour[] behaviours)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (MonoBehaviour b in behaviours)
				send(b, "Update");
			foreach (MonoBehaviour b in behaviours)
				b.stepCoroutines();
			foreach (MonoBehaviour b in behaviours)
				send(b, "LateUpdate");
			foreach (MonoBehaviour b in behaviours)
				send(b, "OnGUI");
			Input.buttonsDown.Clear();
			Input.buttonsUp.Clear();
			GUILayout.pressed = null;
		}

		static void send(MonoBehaviour behaviour, string message)
		{
			System.Reflection.MethodInfo method = behaviour.GetType().GetMethod(message, Type.EmptyTypes);
			if (method != null)
				method.Invoke(behaviour, null);
		}
	}

	public enum KeyCode { LeftAlt }

	public enum TouchPhase { Began, Moved }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	/// <summary>
	/// Input state the host sets: button presses and releases last one frame; axes, keys and
	/// touches stay until the host changes them.
	/// </summary>
	public static class Input
	{
		public static Vector3 mousePosition;
		public static readonly HashSet<int> buttonsDown = new HashSet<int>();
		public static readonly HashSet<int> buttonsUp = new HashSet<int>();
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static readonly List<Touch> touches = new List<Touch>();

		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
	}

	public static class Screen
	{
		public static int height;
	}

	public static class RenderSettings
	{
		public static float fogDensity;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class GUILayout
	{
		/// <summary>
		/// The label the host pressed for this frame's OnGUI call.
		/// </summary>
		public static string pressed;

		public static bool Button(string text)
		{
			return text == pressed;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];

		/// <summary>
		/// A copy, as in Unity; assign the array back to change the mesh.
		/// </summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = (Vector3[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])_normals.Clone(); }
			set { _normals = (Vector3[])value.Clone(); }
		}

		public Bounds bounds { get { return Bounds.enclosing(_vertices); } }
	}

	public class Material : Object
	{
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}
	}
}
