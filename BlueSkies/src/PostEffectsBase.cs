/*
 * Base of the image effects on a camera. It keeps whether the effect is supported, makes the
 * materials an effect needs from its shaders, turns the effect off when a shader is missing and
 * clears the border of a buffer so blurs do not pull in its edge pixels. A derived effect checks
 * its resources through checkResources, which initialize calls once.
 */
using UnityEngine;

namespace BlueSkies
{
	[RequireComponent(typeof(Camera))]
	public class PostEffectsBase : MonoBehaviour
	{
		#region Member Variables

		/// <summary>
		/// Set by checkSupport and cleared when a shader is missing; while false the effect
		/// passes the image through.
		/// </summary>
		protected bool isSupported = true;

		#endregion Member Variables

		/// <summary>
		/// Checks the resources once, after the shaders have been handed over.
		/// </summary>
		public virtual void initialize()
		{
			checkResources();
		}

		/// <summary>
		/// Overridden by each effect to check support and build its materials.
		/// </summary>
		public virtual bool checkResources()
		{
			Debug.LogWarning("checkResources () for " + ToString() + " should be overwritten.");
			return isSupported;
		}

		/// <summary>
		/// The effect is supported; an effect that needs depth turns on the camera's depth texture.
		/// </summary>
		protected bool checkSupport(bool needDepth)
		{
			isSupported = true;

			if (needDepth)
			{
				GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
			}
			return isSupported;
		}

		/// <summary>
		/// Returns the material when it was made from this shader, or a new one. A missing shader
		/// is logged, disables the effect and gives null.
		/// </summary>
		protected Material checkShaderAndCreateMaterial(Shader shader, Material material)
		{
			if (shader == null)
			{
				Debug.Log("Missing shader in " + ToString());
				enabled = false;
				isSupported = false;
				return null;
			}

			if (material != null && material.shader == shader)
			{
				return material;
			}
			return new Material(shader);
		}

		protected void reportAutoDisable()
		{
			Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
		}

		/// <summary>
		/// Draws the one-pixel frame of dest with the material.
		/// </summary>
		protected void drawBorder(RenderTexture dest, Material material)
		{
			float x = 1.0f / dest.width;
			float y = 1.0f / dest.height;

			RenderTexture.active = dest;
			material.SetPass(0);

			GL.PushMatrix();
			GL.LoadOrtho();
			GL.Begin(GL.QUADS);

			// left, right, bottom and top strips
			drawQuad(0.0f, 0.0f, x, 1.0f);
			drawQuad(1.0f - x, 0.0f, 1.0f, 1.0f);
			drawQuad(0.0f, 0.0f, 1.0f, y);
			drawQuad(0.0f, 1.0f - y, 1.0f, 1.0f);

			GL.End();
			GL.PopMatrix();
		}

		private void drawQuad(float x1, float y1, float x2, float y2)
		{
			GL.Vertex3(x1, y1, 0.1f);
			GL.Vertex3(x2, y1, 0.1f);
			GL.Vertex3(x2, y2, 0.1f);
			GL.Vertex3(x1, y2, 0.1f);
		}
	}
}
