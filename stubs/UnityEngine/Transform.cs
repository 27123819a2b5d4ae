// Stand-in for the game engine's API: the transform hierarchy.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => parentTransform;
			// World position and rotation are kept, but localScale is left as it was. Unity's
			// parent setter also adjusts the scale to keep the world scale.
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		internal void SetParentLocal(Transform p)
		{
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
		}

		public Transform root => parentTransform == null ? this : parentTransform.root;

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Divide(v.x, localScale.x), Divide(v.y, localScale.y), Divide(v.z, localScale.z));
		}
		static float Divide(float a, float b) => b == 0 ? 0 : a / b;

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition)
		{
			if (worldPosition != position) rotation = Quaternion.LookRotation(worldPosition - position);
		}

		/// <summary>Finds a descendant by a path of child names separated by '/'.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		internal IEnumerable<Transform> Hierarchy()
		{
			yield return this;
			foreach (var c in children.ToList())
				foreach (var t in c.Hierarchy())
					yield return t;
		}
	}
}
