// Stands in for the Unity engine (UnityEngine), which does not run here: the built-in components and assets that the
// project's scripts call (camera, GUI texture, rigidbody, physics, renderers, materials, textures, image effects).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		Matrix4x4? _projectionMatrix;

		/// <summary>The perspective of fieldOfView, or the matrix that was set.</summary>
		public Matrix4x4 projectionMatrix
		{
			get { return _projectionMatrix ?? Perspective(fieldOfView, (float)Screen.width / Screen.height, 0.3f, 1000f); }
			set { _projectionMatrix = value; }
		}

		static Matrix4x4 Perspective(float fov, float aspect, float near, float far)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad / 2f);
			return new Matrix4x4
			{
				m00 = f / aspect,
				m11 = f,
				m22 = (far + near) / (near - far),
				m23 = 2f * far * near / (near - far),
				m32 = -1f
			};
		}

		/// <summary>Pixels from the bottom left, and z the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var view = new[] { local.x, local.y, -local.z, 1f };
			Matrix4x4 p = projectionMatrix;
			var clip = new float[4];
			for (int row = 0; row < 4; row++)
			{
				for (int column = 0; column < 4; column++)
				{
					clip[row] += p[row, column] * view[column];
				}
			}
			return new Vector3((clip[0] / clip[3] + 1f) / 2f * Screen.width, (clip[1] / clip[3] + 1f) / 2f * Screen.height, local.z);
		}
	}

	/// <summary>A texture drawn at transform.position times the screen, plus pixelInset.</summary>
	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		internal Rect screenRect
		{
			get
			{
				Vector3 p = transform.position;
				return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
			}
		}

		public bool HitTest(Vector3 screenPosition)
		{
			return screenRect.Contains(screenPosition);
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool freezeRotation;

		public Vector3 position
		{
			get { return transform.position; }
		}

		/// <summary>
		/// Moves the transform at once here; Unity's Rigidbody.MovePosition applies the move in the
		/// next physics update.
		/// </summary>
		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}
	}

	public class BoxCollider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>The nearest box collider on the ray, from outside it, within the distance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			direction = direction.normalized;
			// Only BoxColliders are tested, as boxes aligned with the world axes: rotation is
			// ignored and center is added unscaled, while Unity tests every collider type through
			// its full transform.
			foreach (BoxCollider box in Host.Components(true).OfType<BoxCollider>())
			{
				Vector3 center = box.transform.position + box.center;
				Vector3 half = Vector3.Scale(box.size, box.transform.localScale) / 2f;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				var axes = new[] { Tuple.Create(origin.x, direction.x, center.x, half.x), Tuple.Create(origin.y, direction.y, center.y, half.y), Tuple.Create(origin.z, direction.z, center.z, half.z) };
				foreach (var a in axes)
				{
					if (Math.Abs(a.Item2) < 1e-8f)
					{
						if (Math.Abs(a.Item1 - a.Item3) > a.Item4)
						{
							far = float.NegativeInfinity;
						}
						continue;
					}
					float t1 = (a.Item3 - a.Item4 - a.Item1) / a.Item2, t2 = (a.Item3 + a.Item4 - a.Item1) / a.Item2;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near >= 0f && near <= distance && near < hitInfo.distance)
				{
					hitInfo = new RaycastHit { point = origin + direction * near, distance = near };
				}
			}
			return !float.IsPositiveInfinity(hitInfo.distance);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] shared = new Material[0];

		public Material material
		{
			get { return materials[0]; }
		}

		/// <summary>Reading gives this renderer's own instances, named "name (Instance)", as Unity does.</summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++)
				{
					if (shared[i].owner != this)
					{
						shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)", owner = this };
					}
				}
				return (Material[])shared.Clone();
			}
			set { shared = (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		internal Renderer owner;
		internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		/// <summary>
		/// The shader argument is ignored here, unlike Unity, where the material takes that shader.
		/// </summary>
		public Material(Shader shader)
		{
		}

		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Color color
		{
			get
			{
				Color c;
				return colors.TryGetValue("_Color", out c) ? c : Color.white;
			}
			set { colors["_Color"] = value; }
		}

		public void SetColor(string propertyName, Color value)
		{
			colors[propertyName] = value;
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
	}

	public static class Graphics
	{
		/// <summary>Nothing is drawn here: the material's values are what the screen shows.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}

	/// <summary>The engine's standard base of image effects: the material of the effect's shader.</summary>
	public class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;
		internal Material effectMaterial;

		protected Material material
		{
			get { return effectMaterial ?? (effectMaterial = new Material(shader)); }
		}
	}
}
