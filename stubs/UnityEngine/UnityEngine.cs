// A plain stand-in for the Unity engine, the host of the scripts in src/Assets: the members they call, and the
// host's part (levels, frames, a box physics step, input set by name) that lets the example play them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class SerializeField : Attribute {
	}

	public class Object {
		internal static List<Object> destroyed = new List<Object>();

		public virtual string name { get; set; }

		/// <summary>
		/// Unity copies the whole hierarchy, keeps the original's active state and wakes an active
		/// copy at once. This stub copies only the object's own components, shallowly, and leaves
		/// its children behind. The copy is always active and wakes on the next frame.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original, copy = new GameObject(source.name + "(Clone)");
			copy.layer = source.layer;
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component component in source.components) {
				Component clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				clone.awake = clone.started = false;
				copy.components.Add(clone);
			}
			return copy;
		}

		public static void Destroy(Object target) {
			destroyed.Add(target);
		}

		public static void DontDestroyOnLoad(Object target) {
			((GameObject)target).kept = true;
		}

		public static Object FindObjectOfType(Type type) {
			return FindSceneObjectsOfType(type).FirstOrDefault();
		}

		public static Object[] FindSceneObjectsOfType(Type type) {
			Component[] found = GameObject.all.Where(o => o.activeSelf).SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
			Array result = Array.CreateInstance(type, found.Length);
			found.CopyTo(result, 0);
			return (Object[])result;
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool kept;
		public readonly Transform transform = new Transform();
		public int layer;

		public GameObject(string name = "New Game Object") {
			this.name = name;
			activeSelf = true;
			transform.gameObject = this;
			all.Add(this);
		}

		public bool activeSelf { get; private set; }

		/// <summary>
		/// Only this object's flag changes here. Unity also takes the object's children out of the
		/// scene and calls OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value) {
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			return (T)components.Find(component => component is T);
		}

		internal void Send(string message, object argument) {
			foreach (Component component in components.ToArray())
				component.Send(message, argument);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool awake, started;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(string type) {
			return gameObject.components.Find(component => component.GetType().Name == type);
		}

		// Messages go by name, to private methods too, and only to active objects.
		internal void Send(string message, params object[] arguments) {
			// Behaviour.enabled is never checked, so a disabled script still gets Update and other
			// messages, unlike in Unity.
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null && gameObject.activeSelf)
				method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arguments, null);
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
	}

	// Rotation is only about z, the one axis the scripts turn about: an angle in radians.
	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale = Vector3.one;
		public Transform parent;

		internal float angle { get { return (parent == null ? 0 : parent.angle) + localRotation.angle; } }
		public Vector3 lossyScale { get { return parent == null ? localScale : Scale(parent.lossyScale, localScale, 1); } }

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + Rotate(Scale(localPosition, parent.lossyScale, 1), parent.angle); }
			set { localPosition = parent == null ? value : Scale(Rotate(value + parent.position * -1, -parent.angle), parent.lossyScale, -1); }
		}

		public void Translate(Vector3 translation) {
			position = position + Rotate(translation, angle);
		}

		public void RotateAround(Vector3 axis, float angle) {
			localRotation.angle += axis.z * angle;
		}

		public Vector3 InverseTransformDirection(Vector3 direction) {
			return Rotate(direction, -angle);
		}

		internal static Vector3 Rotate(Vector3 vector, float angle) {
			float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
			return new Vector3(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos, vector.z);
		}

		// Multiplies by the scale (power 1) or divides by it (power -1), axis by axis.
		internal static Vector3 Scale(Vector3 vector, Vector3 scale, int power) {
			return new Vector3(vector.x * (float)Math.Pow(scale.x, power), vector.y * (float)Math.Pow(scale.y, power), vector.z * (float)Math.Pow(scale.z, power));
		}
	}

	public class Renderer : Component {
		public Material material = new Material(null);
	}

	public class Material : Object {
		public Color color = Color.white;

		public Material(Material source) {
			if (source != null)
				color = source.color;
		}
	}

	/// <summary>
	/// Bodies get no gravity here, unlike in Unity, where useGravity is on by default.
	/// </summary>
	public class Rigidbody : Component {
		public Vector3 velocity;

		public void MovePosition(Vector3 position) {
			transform.position = position;
		}

		public void AddRelativeForce(Vector3 force) {
			velocity = velocity + Transform.Rotate(force, transform.angle) * Time.fixedDeltaTime;
		}
	}

	public class Collider : Component {
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
	}

	public class Collision {
		public Transform transform;
	}

	public class TextMesh : Component {
		public string text;
	}

	public class Camera : Behaviour {
		/// <summary>
		/// Any camera counts here; Unity's Camera.main takes the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main { get { return (Camera)FindObjectOfType(typeof(Camera)); } }
	}

	public class AudioSource : Behaviour {
		public bool mute;

		/// <summary>
		/// Prints the clip's name, where Unity plays the clip at the position.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			Console.WriteLine("play " + clip.name);
		}
	}

	public class AudioClip : Object {
	}

	public class GUISkin : Object {
	}

	public struct Vector3 {
		public static readonly Vector3 zero = new Vector3(0, 0), one = new Vector3(1, 1, 1), up = new Vector3(0, 1), forward = new Vector3(0, 0, 1);
		public float x, y, z;

		public Vector3(float x, float y) : this(x, y, 0) {
		}

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator *(Vector3 vector, float number) {
			return new Vector3(vector.x * number, vector.y * number, vector.z * number);
		}
	}

	public struct Quaternion {
		public static readonly Quaternion identity;
		public float angle;
	}

	public struct Color {
		public static readonly Color white = new Color(1, 1, 1);
		public float r, g, b, a;

		public Color(float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1;
		}
	}

	public static class Mathf {
		public static float Abs(float value) {
			return Math.Abs(value);
		}

		public static float Ceil(float value) {
			return (float)Math.Ceiling(value);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static int Range(int min, int max) {
			return random.Next(min, max);
		}

		public static Vector3 insideUnitCircle {
			get {
				double angle = random.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(random.NextDouble());
				return new Vector3((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
			}
		}
	}

	public static class Time {
		public static float timeScale = 1;
		public static readonly float fixedDeltaTime = 0.02f;
		public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
	}

	public enum KeyCode {
		Escape, M, JoystickButton7
	}

	// Input is set from outside by name; down and up mean changed since the last frame.
	public static class Input {
		static readonly string[] keyNames = { "escape", "m", "joystick button 7" };
		static Dictionary<string, float> values = new Dictionary<string, float>(), lastFrame = new Dictionary<string, float>();

		public static void Set(string name, float value) {
			values[name] = value;
		}

		internal static void EndFrame() {
			lastFrame = new Dictionary<string, float>(values);
		}

		static float Value(Dictionary<string, float> from, string name) {
			float value;
			from.TryGetValue(name, out value);
			return value;
		}

		public static bool GetKey(KeyCode key) {
			return Value(values, keyNames[(int)key]) != 0;
		}

		public static bool GetKeyDown(KeyCode key) {
			return GetKeyDown(keyNames[(int)key]);
		}

		public static bool GetKeyDown(string name) {
			return Value(values, name) != 0 && Value(lastFrame, name) == 0;
		}

		public static bool GetMouseButton(int button) {
			return Value(values, "mouse " + button) != 0;
		}

		public static bool GetButtonDown(string name) {
			return GetKeyDown(name);
		}

		public static bool GetButtonUp(string name) {
			return Value(values, name) == 0 && Value(lastFrame, name) != 0;
		}

		public static float GetAxisRaw(string name) {
			return Value(values, name);
		}
	}

	public static class Application {
		public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		public static string loadedLevelName;
		public static bool quitRequested;
		static string levelAsked;
		static HashSet<Tuple<BoxCollider, BoxCollider>> touching = new HashSet<Tuple<BoxCollider, BoxCollider>>();

		public static void LoadLevel(string name) {
			levelAsked = name;
		}

		public static void Quit() {
			quitRequested = true;
		}

		// Plays one frame of 0.02 s real time, waking only the components made before it.
		public static void PlayFrame() {
			Component[] live = GameObject.all.SelectMany(o => o.components).ToArray();
			foreach (Component component in live.Where(c => !c.awake && c.gameObject.activeSelf)) {
				component.awake = true;
				component.Send("Awake");
			}
			foreach (Component component in live.Where(c => c.awake && !c.started && c.gameObject.activeSelf)) {
				component.started = true;
				component.Send("Start");
			}
			if (Time.timeScale > 0) {
				foreach (Component component in live.Where(c => c.started))
					component.Send("FixedUpdate");
				PhysicsStep();
			}
			foreach (Component component in live.Where(c => c.started))
				component.Send("Update");
			foreach (Object target in Object.destroyed) {
				if (target is GameObject)
					GameObject.all.Remove((GameObject)target);
				else
					((Component)target).gameObject.components.Remove((Component)target);
			}
			Object.destroyed.Clear();
			Input.EndFrame();
			if (levelAsked != null) {
				GameObject.all.RemoveAll(o => !o.kept);
				loadedLevelName = levelAsked;
				levelAsked = null;
				levels[loadedLevelName]();
			}
		}

		// Velocities move their bodies; overlapping axis-aligned boxes send trigger or collision messages. No pushing.
		static void PhysicsStep() {
			GameObject[] active = GameObject.all.Where(o => o.activeSelf).ToArray();
			foreach (Rigidbody body in active.Select(o => o.GetComponent<Rigidbody>()).Where(body => body != null))
				body.transform.position = body.transform.position + body.velocity * Time.fixedDeltaTime;
			BoxCollider[] boxes = active.SelectMany(o => o.components.OfType<BoxCollider>()).ToArray();
			HashSet<Tuple<BoxCollider, BoxCollider>> now = new HashSet<Tuple<BoxCollider, BoxCollider>>();
			for (int i = 0; i < boxes.Length; i++) {
				for (int j = i + 1; j < boxes.Length; j++) {
					BoxCollider a = boxes[i], b = boxes[j];
					if (!Overlap(a, b))
						continue;
					Tuple<BoxCollider, BoxCollider> pair = Tuple.Create(a, b);
					now.Add(pair);
					bool entered = !touching.Contains(pair);
					// Triggers fire here even when neither side has a rigidbody, which Unity
					// requires. No exit or collision-stay messages are ever sent, though Unity
					// sends them.
					if (a.isTrigger || b.isTrigger) {
						a.gameObject.Send(entered ? "OnTriggerEnter" : "OnTriggerStay", b);
						b.gameObject.Send(entered ? "OnTriggerEnter" : "OnTriggerStay", a);
					}
					else if (entered && (a.rigidbody != null || b.rigidbody != null)) {
						a.gameObject.Send("OnCollisionEnter", new Collision { transform = b.transform });
						b.gameObject.Send("OnCollisionEnter", new Collision { transform = a.transform });
					}
				}
			}
			touching = now;
		}

		static bool Overlap(BoxCollider a, BoxCollider b) {
			Vector3 distance = a.transform.position + b.transform.position * -1;
			Vector3 sizes = Transform.Scale(a.size, a.transform.lossyScale, 1) + Transform.Scale(b.size, b.transform.lossyScale, 1);
			return Math.Abs(distance.x) * 2 < Math.Abs(sizes.x) && Math.Abs(distance.y) * 2 < Math.Abs(sizes.y) && Math.Abs(distance.z) * 2 < Math.Abs(sizes.z);
		}
	}
}
