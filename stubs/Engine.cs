// Stand-in for the Unity engine: the members src/ calls, and Engine, the host's part that the example
// drives: scenes and prefabs registered by name, the script life cycle, the frame and a physics step
// over box colliders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Component> _pending = new List<Component>();
		static int _building;

		/// <summary>
		/// A new start of the host: no objects, the clock at zero, the network and devices as new.
		/// </summary>
		public static void Reset() {
			foreach ( var go in objects.ToArray() )
				Object.Destroy(go);
			coroutines.Clear();
			_pending.Clear();
			_building = 0;
			Physics.touching.Clear();
			Time.time = 0;
			// One frame is exactly one fixed step here, and Time.deltaTime returns the same value.
			// Unity instead runs FixedUpdate zero or more times per frame, based on real time.
			Time.fixedDeltaTime = 0.02f;
			PhotonNetwork.Reset();
			SteamVR_Controller.devices.Clear();
		}

		/// <summary>
		/// Makes a scene or prefab whose scripts wake only once it is whole, as deserialized ones do.
		/// </summary>
		internal static T Build<T>( Func<T> make ) {
			_building++;
			T made = make();
			if ( --_building == 0 ) {
				var woken = _pending.ToArray();
				_pending.Clear();
				foreach ( var c in woken )
					if ( c && c.gameObject.activeInHierarchy )
						Activate(c);
			}
			return made;
		}

		internal static void Activate( Component c ) {
			if ( _building > 0 ) {
				if ( !_pending.Contains(c) )
					_pending.Add(c);
				return;
			}
			if ( !c.awoken ) {
				c.awoken = true;
				Call(c, "Awake");
			}
			Call(c, "OnEnable");
		}

		/// <summary>
		/// One frame, which is also one fixed step: Start where due, FixedUpdate, physics, Update,
		/// then coroutines.
		/// </summary>
		public static void Frame() {
			Time.time += Time.fixedDeltaTime;
			Each(null);
			Each("FixedUpdate");
			Physics.Step();
			Each("Update");
			foreach ( var co in coroutines.ToArray() )
				co.Step();
		}

		// Start runs once, before the first call that a script gets.
		static void Each( string method ) {
			foreach ( var c in Live<Component>() ) {
				if ( !c || !c.gameObject.activeInHierarchy )
					continue;
				if ( !c.started ) {
					c.started = true;
					if ( Call(c, "Start") is IEnumerator routine )
						((MonoBehaviour)c).StartCoroutine(routine);
				}
				if ( method != null )
					Call(c, method);
			}
		}

		internal static T[] Live<T>() {
			return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
		}

		internal static void Broadcast( string method, object value = null ) {
			foreach ( var go in objects.ToArray() )
				if ( go && go.activeInHierarchy )
					go.SendMessage(method, value);
		}

		/// <summary>
		/// Calls a script's method by name, whatever its access, with as many of the arguments as it takes.
		/// </summary>
		internal static object Call( Component c, string name, params object[] args ) {
			var method = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= args.Length);
			return method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args.Take(method.GetParameters().Length).ToArray(), null);
		}
	}

	public class Object {
		internal bool destroyed;

		public virtual string name { get; set; }

		public override string ToString() {
			return name;
		}

		// A destroyed object equals null, as the engine's own do.
		static bool Dead( Object o ) {
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==( Object a, Object b ) {
			return Dead(a) ? Dead(b) : ReferenceEquals(a, b);
		}

		public static bool operator !=( Object a, Object b ) {
			return !(a == b);
		}

		public static implicit operator bool( Object o ) {
			return !Dead(o);
		}

		public static void Destroy( Object o ) {
			if ( !o )
				return;
			o.destroyed = true;
			if ( o is Component c ) {
				// Destroy takes effect at once in this stub and calls neither OnDisable nor
				// OnDestroy. Unity destroys at the end of the frame and calls both.
				c.gameObject.components.Remove(c);
			} else if ( o is GameObject go ) {
				foreach ( var child in go.transform.children.ToArray() )
					Destroy(child.gameObject);
				foreach ( var part in go.components )
					part.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
				Engine.objects.Remove(go);
			}
		}

		public static void DestroyImmediate( Object o ) {
			// Since Destroy is already immediate here, the two calls behave the same.
			Destroy(o);
		}

		public static T FindObjectOfType<T>() where T : Object {
			return Engine.Live<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return Engine.Live<T>();
		}

		public static void DontDestroyOnLoad( GameObject go ) {
			go.kept = true;
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		public string tag = "Untagged";

		public GameObject( string name ) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			if ( activeInHierarchy )
				Engine.Activate(c);
			return c;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive( bool value ) {
			bool was = activeInHierarchy;
			activeSelf = value;
			if ( was != activeInHierarchy )
				Enable(value);
		}

		void Enable( bool on ) {
			foreach ( var c in components.ToArray() ) {
				if ( on )
					Engine.Activate(c);
				else if ( c.awoken )
					Engine.Call(c, "OnDisable");
			}
			foreach ( var child in transform.children.ToArray() )
				if ( child.gameObject.activeSelf )
					child.gameObject.Enable(on);
		}

		public bool CompareTag( string t ) {
			return tag == t;
		}

		public void SendMessage( string method, object value = null ) {
			foreach ( var c in components.ToArray() )
				Engine.Call(c, method, value);
		}
	}

	public class Component : Object {
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component {
		public Coroutine StartCoroutine( IEnumerator routine ) {
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine( Coroutine co ) {
			Engine.coroutines.Remove(co);
		}
	}

	public class Coroutine {
		readonly MonoBehaviour _owner;
		readonly IEnumerator _routine;
		float _resumeAt;

		internal Coroutine( MonoBehaviour owner, IEnumerator routine ) {
			_owner = owner;
			_routine = routine;
		}

		// Runs to the next yield; null and WaitForEndOfFrame resume at the next step.
		internal void Step() {
			// A coroutine here stops only when its owner is destroyed. Unity also stops it when
			// the owner's object is deactivated.
			if ( Time.time < _resumeAt )
				return;
			if ( !_owner || !_routine.MoveNext() ) {
				Engine.coroutines.Remove(this);
				return;
			}
			_resumeAt = _routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds( float seconds ) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame {
	}

	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get; private set; }

		// The world pose stays as it was.
		public void SetParent( Transform p ) {
			var pos = position;
			var rot = rotation;
			parent?.children.Remove(this);
			parent = p;
			p?.children.Add(this);
			position = pos;
			rotation = rot;
		}

		public Vector3 position {
			get { return parent ? parent.TransformVector(localPosition) + parent.position : localPosition; }
			set { localPosition = parent ? parent.InversePoint(value) : value; }
		}

		public Quaternion rotation {
			get { return parent ? parent.rotation * localRotation : localRotation; }
			set { localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value; }
		}

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformVector( Vector3 v ) {
			v = localRotation * Vector3.Scale(localScale, v);
			return parent ? parent.TransformVector(v) : v;
		}

		Vector3 InversePoint( Vector3 p ) {
			if ( parent )
				p = parent.InversePoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3( float x, float y, float z ) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt(sqrMagnitude);

		public void Normalize() {
			this = magnitude > 1e-5f ? this * (1 / magnitude) : zero;
		}

		public static Vector3 operator +( Vector3 a, Vector3 b ) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -( Vector3 a, Vector3 b ) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *( Vector3 a, float f ) {
			return new Vector3(a.x * f, a.y * f, a.z * f);
		}

		public static Vector3 Scale( Vector3 a, Vector3 b ) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Lerp( Vector3 a, Vector3 b, float t ) {
			return a + (b - a) * Math.Clamp(t, 0, 1);
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion( float x, float y, float z, float w ) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion operator *( Quaternion a, Quaternion b ) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *( Quaternion q, Vector3 v ) {
			var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}

		public static Quaternion Inverse( Quaternion q ) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion AngleAxis( float angle, Vector3 axis ) {
			axis.Normalize();
			float half = angle * Mathf.Deg2Rad / 2, s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public void ToAngleAxis( out float angle, out Vector3 axis ) {
			angle = 2 * (float)Math.Acos(Math.Clamp(w, -1, 1)) / Mathf.Deg2Rad;
			float s = (float)Math.Sqrt(1 - w * w);
			axis = s < 1e-6f ? new Vector3(1, 0, 0) : new Vector3(x / s, y / s, z / s);
		}

		// Takes the shorter way round and normalizes.
		public static Quaternion Lerp( Quaternion a, Quaternion b, float t ) {
			t = Math.Clamp(t, 0, 1);
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
			var q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t,
				a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}
	}

	public static class Mathf {
		public const float Deg2Rad = (float)Math.PI / 180;

		public static float Max( float a, float b ) {
			return Math.Max(a, b);
		}
	}

	public static class Debug {
		public static void Log( object message ) {
			Console.WriteLine(Convert.ToString(message, CultureInfo.InvariantCulture));
		}

		public static void LogWarning( object message ) {
			Log("Warning: " + message);
		}
	}

	public static class Time {
		public static float time;
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime => fixedDeltaTime;
	}

	public static class Application {
		public static int targetFrameRate = -1;
	}

	public class SerializeField : Attribute {
	}

	public class RequireComponent : Attribute {
		/// <summary>
		/// The type passed in is ignored, so AddComponent adds nothing more. Unity adds the
		/// required component along with the script.
		/// </summary>
		public RequireComponent( Type type ) {
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float maxAngularVelocity = 7;
		public bool isKinematic;
	}

	public class FixedJoint : Component {
		public Rigidbody connectedBody;
	}

	/// <summary>
	/// A box of the given size around its transform.
	/// </summary>
	public class Collider : Component {
		public bool isTrigger;
		public Vector3 size = Vector3.one;
	}

	public class Collision {
	}

	public struct RaycastHit {
		public float distance;
	}

	public class LineRenderer : Component {
		readonly Vector3[] _positions = new Vector3[2];

		public void SetPosition( int index, Vector3 position ) {
			_positions[index] = position;
		}

		public Vector3 GetPosition( int index ) {
			return _positions[index];
		}
	}

	public class MeshRenderer : Component {
	}

	/// <summary>
	/// A clip with no end: time counts up while it plays, and Play starts it from the beginning.
	/// </summary>
	public class AudioSource : Component {
		public float time;

		public bool isPlaying { get; private set; }

		public void Play() {
			time = 0;
			isPlaying = true;
		}

		public void Stop() {
			time = 0;
			isPlaying = false;
		}

		void Update() {
			if ( isPlaying )
				time += Time.deltaTime;
		}
	}

	public static class Physics {
		internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// Moves the bodies, then sends the trigger and collision messages of the boxes that touch.
		/// </summary>
		internal static void Step() {
			// Bodies move only by their velocity here: no gravity and no angular velocity, unlike
			// Unity's default bodies.
			foreach ( var body in Engine.Live<Rigidbody>() ) {
				var joint = body.GetComponent<FixedJoint>();
				if ( joint && joint.connectedBody ) {
					// The joint snaps the body onto the connected body's pose. Unity's FixedJoint
					// keeps the offset the two bodies had when joined.
					body.transform.position = joint.connectedBody.transform.position;
					body.transform.rotation = joint.connectedBody.transform.rotation;
				} else if ( !body.isKinematic ) {
					body.transform.position += body.velocity * Time.fixedDeltaTime;
				}
			}
			var colliders = Engine.Live<Collider>();
			var now = new HashSet<(Collider, Collider)>();
			for ( int i = 0; i < colliders.Length; i++ ) {
				for ( int j = i + 1; j < colliders.Length; j++ ) {
					Collider a = colliders[i], b = colliders[j];
					if ( !a || !b || !Overlap(a, b) )
						continue;
					now.Add((a, b));
					bool was = touching.Contains((a, b));
					// Triggers fire here even when neither object has a Rigidbody. Unity needs a
					// Rigidbody on at least one of them.
					if ( a.isTrigger || b.isTrigger )
						Send(a, b, was ? "OnTriggerStay" : "OnTriggerEnter");
					else if ( !was )
						Send(a, b, "OnCollisionEnter");
				}
			}
			foreach ( var (a, b) in touching )
				if ( !now.Contains((a, b)) && (a.isTrigger || b.isTrigger) && colliders.Contains(a) && colliders.Contains(b) )
					Send(a, b, "OnTriggerExit");
			touching = now;
		}

		static bool Overlap( Collider a, Collider b ) {
			Vector3 d = a.transform.position - b.transform.position, s = (a.size + b.size) * 0.5f;
			return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
		}

		static void Send( Collider a, Collider b, string message ) {
			bool collision = message == "OnCollisionEnter";
			if ( a && b )
				a.gameObject.SendMessage(message, collision ? new Collision() : b);
			if ( a && b )
				b.gameObject.SendMessage(message, collision ? new Collision() : a);
		}

		/// <summary>
		/// The nearest box along the ray; a box around the origin is not hit.
		/// </summary>
		public static bool Raycast( Vector3 origin, Vector3 direction, out RaycastHit hit ) {
			direction.Normalize();
			hit = new RaycastHit { distance = float.PositiveInfinity };
			foreach ( var box in Engine.Live<Collider>() ) {
				Vector3 min = box.transform.position - box.size * 0.5f, max = box.transform.position + box.size * 0.5f;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				void Slab( float o, float d, float lo, float hi ) {
					if ( d == 0 ) {
						if ( o < lo || o > hi )
							far = float.NegativeInfinity;
						return;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				Slab(origin.x, direction.x, min.x, max.x);
				Slab(origin.y, direction.y, min.y, max.y);
				Slab(origin.z, direction.z, min.z, max.z);
				if ( near >= 0 && near <= far && near < hit.distance )
					hit.distance = near;
			}
			return hit.distance < float.PositiveInfinity;
		}
	}
}

namespace UnityEngine.SceneManagement {

	public static class SceneManager {
		/// <summary>
		/// Destroys the last scene's objects, but those DontDestroyOnLoad keeps, and builds the named one.
		/// </summary>
		public static void LoadSceneAsync( string sceneName ) {
			foreach ( var go in Engine.objects.ToArray() )
				if ( !go.kept && !go.transform.parent )
					Object.Destroy(go);
			Engine.Build(() => {
				Engine.scenes[sceneName]();
				return true;
			});
		}
	}
}
