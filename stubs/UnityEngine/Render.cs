// Stand-in for the game engine's API: rendering, camera, terrain, audio and animation. Nothing is
// drawn or heard: these keep their state (what is enabled, which clip plays, which colour is set)
// so that it can be read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; } = 64;
		public int height { get; set; } = 64;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out var shader)) shaders[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
	}

	public class Font : Object
	{
		public Material material = new Material(Shader.Find("GUI/Text Shader"));
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = { new Material(Shader.Find("Diffuse")) };
		[NonSerialized] bool ownMaterials;

		/// <summary>The renderer's own copies of its materials, made on first use.</summary>
		public Material[] materials
		{
			get
			{
				if (!ownMaterials)
				{
					sharedMaterials = sharedMaterials.Select(m => (Material)Instantiate(m)).ToArray();
					ownMaterials = true;
				}
				return sharedMaterials;
			}
		}
		public Material material { get => materials[0]; set => materials[0] = value; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
	}

	public class Mesh : Object
	{
		Vector3[] points = new Vector3[0];
		public Vector3[] vertices { get => (Vector3[])points.Clone(); set => points = (Vector3[])value.Clone(); }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] bool ownMesh;
		public Mesh mesh
		{
			get
			{
				// This stub returns null when no mesh is assigned; Unity creates a new mesh and
				// assigns it.
				if (!ownMesh && sharedMesh) sharedMesh = (Mesh)Instantiate(sharedMesh);
				ownMesh = true;
				return sharedMesh;
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
	}

	public class CharacterJoint : Component { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main =>
			Scene.objects.Where(g => g.active && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
		public float pixelWidth => Screen.width;
		public float pixelHeight => Screen.height;

		float TanHalf => Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = (2 * position.x / pixelWidth - 1) * TanHalf * pixelWidth / pixelHeight;
			float y = (2 * position.y / pixelHeight - 1) * TanHalf;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = local.z == 0 ? 1e-5f : local.z;
			return new Vector3((local.x / (z * TanHalf * pixelWidth / pixelHeight) + 1) * pixelWidth / 2,
				(local.y / (z * TanHalf) + 1) * pixelHeight / 2, local.z);
		}
	}

	/// <summary>A flat terrain at its object's height.</summary>
	public class Terrain : Component
	{
		public static Terrain activeTerrain =>
			Scene.objects.Where(g => g.active).Select(g => g.GetComponent<Terrain>()).FirstOrDefault(t => t);
		/// <summary>
		/// This stub returns the terrain object's world height; Unity samples the heightmap and
		/// gives the height relative to the terrain's position.
		/// </summary>
		public float SampleHeight(Vector3 worldPosition) => transform.position.y;
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1, rolloffFactor = 1;
		[NonSerialized] float playedAt = float.NaN;
		[NonSerialized] internal AudioClip played;
		[NonSerialized] internal List<AudioClip> oneShots = new List<AudioClip>();

		/// <summary>Play sounds the clip that the source holds then, until Stop or its end.</summary>
		public bool isPlaying => played && !float.IsNaN(playedAt) && (loop || Time.time < playedAt + played.length);

		public void Play() => (played, playedAt) = (clip, Time.time);
		public void Stop() => playedAt = float.NaN;
		public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
		internal void Awake()
		{
			if (playOnAwake && clip) Play();
		}
	}

	public enum WrapMode { Default, Once, Loop, PingPong, ClampForever }

	public class AnimationClip : Object { }

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public int layer;
		public WrapMode wrapMode;
		public float normalizedSpeed = 1, weight;
		public bool enabled;
		/// <summary>
		/// This stub's body is empty; Unity limits the state to animating that transform and its
		/// children.
		/// </summary>
		public void AddMixingTransform(Transform mix) { }
	}

	/// <summary>Keeps the animation states by name; the playing ones are enabled with their weight.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip[] clips = new AnimationClip[0];
		public WrapMode wrapMode;
		[NonSerialized] List<AnimationState> stateList;
		List<AnimationState> states => stateList ??= clips.Select(c => new AnimationState { name = c.name, clip = c }).ToList();

		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, clip = clip, wrapMode = wrapMode });
		}

		public bool IsPlaying(string name) => this[name]?.enabled == true;

		/// <summary>
		/// This stub's body is empty; Unity keeps the playback speed of the animations in that
		/// layer in step.
		/// </summary>
		public void SyncLayer(int layer) { }

		public void Play(string name)
		{
			foreach (var s in states.Where(s => s.layer == this[name].layer)) s.enabled = false;
			Blend(name, 1);
		}

		public void CrossFade(string name) => CrossFade(name, 0.3f);
		public void CrossFade(string name, float fadeLength)
		{
			foreach (var s in states.Where(s => s.layer == this[name].layer && s.name != name)) Blend(s.name, 0);
			Blend(name, 1);
		}

		public void Blend(string name, float targetWeight) => Blend(name, targetWeight, 0.3f);
		/// <summary>
		/// This stub ignores fadeLength, so the weights and enabled flags change at once; Unity
		/// fades the weight over that many seconds, and CrossFade does the same.
		/// </summary>
		public void Blend(string name, float targetWeight, float fadeLength)
		{
			var state = this[name];
			state.weight = targetWeight;
			state.enabled = targetWeight > 0;
		}

		public void Stop()
		{
			foreach (var s in states) s.enabled = false;
		}
	}
}
