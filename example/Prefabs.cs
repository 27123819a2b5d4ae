// The game's prefabs, built in code as the engine would load them from its asset files, with
// blank placeholder art. Made once and kept across level loads.
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Each prefab property builds its object on first read through StandIn.Prefab and caches it in
	/// a static field that nothing here resets, so later reads return the same transform; reading
	/// Player also reads Lassos and DamageLabel, and Model reads DeathSound, NameLabel and Ragdoll.
	/// </summary>
	public static class Prefabs
	{
		/// <summary>The joints from the skeleton root to the right hand, as PlayerAnimation and
		/// LassoController look them up.</summary>
		public static readonly string[] Bones = {
			"neuroboy_Skeleton_grp", "neuroboy_spine_low_jnt", "neuroboy_spine_mid_jnt", "neuroboy_spine_hi_jnt",
			"neuroboy_spine_end_jnt", "neuroboy_rt_clavicle_jnt", "neuroboy_rt_upArm_jnt", "neuroboy_rt_upArmSplit1_jnt",
			"neuroboy_rt_upArmSplit2_jnt", "neuroboy_rt_elbow_jnt", "neuroboy_rt_foreArmSplit1_jnt",
			"neuroboy_rt_foreArmSplit2_jnt", "neuroboy_rt_wrist_jnt", "neuroboy_rt_hand_jnt", "neuroboy_rt_middle_a_jnt" };

		/// <summary>
		/// MakeModel gives the Animation one empty clip per name, in this order.
		/// </summary>
		public static readonly string[] AnimationClips = {
			"idle1", "walk", "run", "jump", "jumpfall", "ledgefall", "jumpland", "push", "pull", "float", "shoot" };

		/// <summary>
		/// Each field stays null until the first read of its property.
		/// </summary>
		static Transform player, model, ragdoll, damageLabel, nameLabel, deathSound;
		static Transform[] lassos, infoboxes;

		public static Transform Player => player ??= StandIn.Prefab(MakePlayer);
		public static Transform Model => model ??= StandIn.Prefab(MakeModel);
		public static Transform Ragdoll => ragdoll ??= StandIn.Prefab(MakeRagdoll);
		public static Transform DamageLabel => damageLabel ??= StandIn.Prefab(() => Label("Damage Label", true));
		public static Transform NameLabel => nameLabel ??= StandIn.Prefab(() => Label("Name Label", false));
		public static Transform DeathSound => deathSound ??= StandIn.Prefab(MakeDeathSound);
		/// <summary>Pull, push, punt, lift and burn.</summary>
		public static Transform[] Lassos => lassos ??= StandIn.Prefab(() => new[] {
			Lasso("Pull Lasso"), Lasso("Push Lasso"), Lasso("Punt Lasso"), Lasso("Lift Lasso"), Lasso("Burn Lasso") });
		/// <summary>The tutorial's infoboxes, in order.</summary>
		public static Transform[] Infoboxes => infoboxes ??= StandIn.Prefab(() => new[] {
			Infobox("move"), Infobox("burn"), Infobox("arena") });

		public static Texture2D Texture(string name, int width = 64, int height = 64) => new Texture2D(width, height) { name = name };
		public static AudioClip Clip(string name, float length = 1) => new AudioClip { name = name, length = length };
		public static T Add<T>(GameObject go) where T : Component => (T)go.AddComponent(typeof(T));

		public static GameObject Child(string name, Transform parent, Vector3 localPosition)
		{
			var go = new GameObject(name);
			// The parent is set before the local position so that the offset is measured from the
			// parent; in the other order, parenting would keep the world position and change the
			// offset.
			go.transform.parent = parent;
			go.transform.localPosition = localPosition;
			return go;
		}

		/// <summary>The bone chain under the given root; returns its transforms in order.</summary>
		static Transform[] Skeleton(Transform root, bool joints)
		{
			var bones = new Transform[Bones.Length];
			Transform parent = root;
			for (int i = 0; i < Bones.Length; i++)
			{
				// Bone 0 sits 0.9 above the root, and bones 1 to 4 each sit 0.1 above the one
				// before, so bone 4 is at 1.3; from bone 5 on, each bone also moves 0.1 along x.
				var bone = Child(Bones[i], parent, new Vector3(i > 4 ? 0.1f : 0, i == 0 ? 0.9f : 0.1f, 0));
				// Only the ragdoll asks for joints; the model's chain has none.
				if (joints) Add<CharacterJoint>(bone);
				// Each new bone becomes the parent of the next, so the chain nests in Bones order.
				parent = bones[i] = bone.transform;
			}
			// The skinned renderer sits on a sibling of the skeleton root and gets the same
			// ordered array that the method returns.
			var skin = Child("rootJoint", root, Vector3.zero);
			Add<SkinnedMeshRenderer>(skin).bones = bones;
			return bones;
		}

		static Transform MakePlayer()
		{
			var go = new GameObject("Player Prefab");
			Add<PlayerAttributes>(go);
			Add<AttributeController>(go);
			Add<PlayerStateController>(go);
			var status = Add<PlayerStatusDisplay>(go);
			status.skin = ScriptableObject.CreateInstance<GUISkin>();
			status.skinJp = ScriptableObject.CreateInstance<GUISkin>();
			var plane = Child("Selection Plane", go.transform, Vector3.zero);
			var mesh = new Mesh();
			// A flat 6 by 6 square in the x-z plane, centred on the plane object; only vertices
			// are set.
			mesh.vertices = new[] { new Vector3(-3, 0, -3), new Vector3(3, 0, -3), new Vector3(-3, 0, 3), new Vector3(3, 0, 3) };
			Add<MeshFilter>(plane).sharedMesh = mesh;
			Add<MeshRenderer>(plane).enabled = false;
			Add<DeformSelection>(plane);
			var highlight = Add<TargetHighlight>(go);
			highlight.selectionPlane = plane;
			highlight.highlightColor = Color.yellow;
			var lasso = Add<LassoController>(go);
			// The indices follow the Lassos array order: pull, push, punt, lift, burn.
			lasso.pullLasso = Lassos[0];
			lasso.pushLasso = Lassos[1];
			lasso.puntLasso = Lassos[2];
			lasso.liftLasso = Lassos[3];
			lasso.burnLasso = Lassos[4];
			Add<HealthChangeController>(go).damageDisplayPrefab = DamageLabel;
			Add<NetworkInitPlayer>(go);
			return go.transform;
		}

		static Transform MakeModel()
		{
			// The Player tag goes on the model, not on the "Player Prefab" object.
			var go = new GameObject("Model") { tag = "Player" };
			var controller = Add<CharacterController>(go);
			controller.height = 2;
			controller.radius = 0.5f;
			var rigidbody = Add<Rigidbody>(go);
			// Kinematic, so physics forces and gravity do not move the body.
			rigidbody.isKinematic = true;
			rigidbody.mass = 2;
			var animation = Add<Animation>(go);
			var clips = new AnimationClip[AnimationClips.Length];
			for (int i = 0; i < clips.Length; i++) clips[i] = new AnimationClip { name = AnimationClips[i] };
			animation.clips = clips;
			Add<AudioSource>(go).playOnAwake = false;
			Skeleton(go.transform, false);
			Add<ThirdPersonController>(go);
			Add<PlayerAnimation>(go);
			var sounds = Add<PlayerSounds>(go);
			sounds.walk = Clip("footsteps walk");
			sounds.run = Clip("footsteps run");
			sounds.jump = Clip("jump");
			sounds.damage = Clip("damage");
			sounds.die = Clip("die", 2);
			sounds.deathAudio = DeathSound;
			Add<KinematicsAttributes>(go);
			Add<NetworkKinematicController>(go);
			Add<NetworkInitModel>(go);
			Add<FindModelParent>(go);
			Add<ShowPlayerName>(go).playerNamePrefab = NameLabel;
			Add<SpawnRagdollOnDeath>(go).ragdoll = Ragdoll;
			Add<AnimationSync>(go);
			return go.transform;
		}

		static Transform MakeRagdoll()
		{
			var go = new GameObject("Ragdoll");
			Add<Rigidbody>(go).mass = 2;
			Add<BoxCollider>(go).center = new Vector3(0, 1, 0);
			// Unlike the model's skeleton, each ragdoll bone gets a CharacterJoint.
			Skeleton(go.transform, true);
			var remove = Add<NetworkRemoveAfterDelay>(go);
			remove.enableFade = true;
			remove.delay = 5;
			return go.transform;
		}

		static Transform Label(string name, bool damage)
		{
			var go = new GameObject(name);
			Add<TextMesh>(go).font = new Font { name = "label font" };
			Add<MeshRenderer>(go);
			// Only the damage label gets the DamageLabel component; the name label is the same
			// object without it.
			if (damage) Add<DamageLabel>(go);
			return go.transform;
		}

		static Transform MakeDeathSound()
		{
			var go = new GameObject("Death Sound");
			Add<AudioSource>(go);
			Add<OneShotAudioDestructor>(go);
			return go.transform;
		}

		static Transform Lasso(string name)
		{
			var go = new GameObject(name);
			Add<MeshRenderer>(go);
			Add<Lasso>(go);
			return go.transform;
		}

		static Transform Infobox(string key)
		{
			var go = new GameObject("Infobox " + key);
			var box = Add<BoxCollider>(go);
			box.isTrigger = true;
			// The trigger box is 40 wide, 10 high and 50 deep around the infobox's position.
			box.size = new Vector3(40, 10, 50);
			var infobox = Add<Infobox>(go);
			infobox.key = key;
			// The key also names the help image and the help clip, so "move" gives "help move" for
			// both.
			infobox.helpImage = Texture("help " + key);
			infobox.helpAudio = Clip("help " + key, 3);
			return go.transform;
		}

		/// <summary>A movable object: layer 9, physics, knock-back and its achievements.</summary>
		public static GameObject Movable(string name, Vector3 position, float mass, float size)
		{
			// Layer 9 is set on every movable object, including the crate and the tutorial's
			// tagged block.
			var go = new GameObject(name) { layer = 9 };
			go.transform.position = position;
			// The scale resizes the mesh and the default box collider together, so a size of 2
			// gives a 2-unit box.
			go.transform.localScale = Vector3.one * size;
			Add<MeshRenderer>(go);
			Add<BoxCollider>(go);
			Add<Rigidbody>(go).mass = mass;
			Add<KnockBack>(go);
			return go;
		}

		/// <summary>
		/// The crate is cached like the other prefabs but built at the origin; the tutorial's gate
		/// trigger is given the marker's transform for it.
		/// </summary>
		public static Transform Crate => crate ??= StandIn.Prefab(() =>
		{
			var go = Movable("Crate", Vector3.zero, 2, 1);
			Add<Burnable>(go);
			var trigger = Add<TutorialBurnTrigger>(go);
			trigger.skin = ScriptableObject.CreateInstance<GUISkin>();
			trigger.skinJp = ScriptableObject.CreateInstance<GUISkin>();
			// An empty array rather than null, so the trigger gets a list with nothing in it.
			trigger.destroyObjects = new GameObject[0];
			return go.transform;
		});
		static Transform crate;
	}
}
