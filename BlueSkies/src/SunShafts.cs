/*
 * Adds light shafts around the sun as an image effect on its camera. Settings arrive through
 * setSunShaftValues and shaders through initializeShaders, and Sun writes SunPosition and SunColor
 * as it updates. After the camera renders, OnRenderImage checks resources, then copies the bright
 * sky near the sun into a reduced-size buffer. It blurs that buffer outward from the sun's screen
 * point over several rounds that use ever-wider offsets. It then blends the result over the image.
 * Materials are built from the shader fields in checkResources, so the shaders must be set before
 * the first frame that needs them.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// Sun Shafts Effect
	/// 
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class SunShafts : PostEffectsBase
	{
		#region Member Variables

		/// <summary>
		/// Normal renders the shafts at half the source size, High at full size, and any other
		/// value at quarter size.
		/// </summary>
		private BlueSkiesManager.SunShaftsResolution _resolution = BlueSkiesManager.SunShaftsResolution.Normal;
		private BlueSkiesManager.ShaftsScreenBlendMode _screenBlendMode;

		/// <summary>
		/// Clamped to 1–4 each frame. Each round does two blur blits.
		/// </summary>
		private int _radialBlurIterations = 2;
		private Color _sunThreshold = new Color(0.87f, 0.74f, 0.65f);
		/// <summary>
		/// The first pass uses this value directly. The blur rounds scale it by 1/768 and by
		/// growing multiples of 6.
		/// </summary>
		private float _sunShaftBlurRadius = 2.5f;
		private float _sunShaftIntensity = 1.15f;
		/// <summary>
		/// Sent to the shader as the w component of _SunPosition.
		/// </summary>
		private float _maxRadius = 0.75f;
		/// <summary>
		/// When true, the camera's depth texture is turned on and pass 2 builds the mask. When
		/// false, a skybox clear feeds pass 3.
		/// </summary>
		private bool _useDepthTexture = true;

		public Shader _sunShaftsShader;
		/// <summary>
		/// Created or reused by checkShaderAndCreateMaterial in checkResources, not when the shader
		/// is assigned.
		/// </summary>
		private Material _sunShaftsMaterial = null;
		public Shader _simpleClearShader;
		private Material _simpleClearMaterial = null;
		Vector3 _sunPosition;
		Color _sunColor;

		#endregion Member Variables

		/// <summary>
		/// Copies the values without checking them. Only the iteration count is clamped later,
		/// during rendering.
		/// </summary>
		public void setSunShaftValues(BlueSkiesManager.SunShaftsResolution resolution, BlueSkiesManager.ShaftsScreenBlendMode screenBlendMode, int radialBlurIterations, Color sunThreshold, float sunShaftBlurRadius, float sunShaftIntensity, float maxRadius, bool useDepthTexture)
		{
			_resolution = resolution;
			_screenBlendMode = screenBlendMode;
			_radialBlurIterations = radialBlurIterations;
			_sunThreshold = sunThreshold;
			_sunShaftBlurRadius = sunShaftBlurRadius;
			_sunShaftIntensity = sunShaftIntensity;
			_maxRadius = maxRadius;
			_useDepthTexture = useDepthTexture;
		}

		public Vector3 SunPosition { get { return _sunPosition; } set { _sunPosition = value; } }
		public Color SunColor { get { return _sunColor; } set { _sunColor = value; } }

		/// <summary>
		/// Initializes the shaders.
		/// </summary>
		/// <param name="simpleClearShader">Simple clear shader.</param>
		/// <param name="sunShaftsShader">Sun shafts shader.</param>
		public void initializeShaders(Shader simpleClearShader, Shader sunShaftsShader)
		{
			// Only stores the shaders. The materials are built at the next checkResources call.
			_simpleClearShader = simpleClearShader;
			_sunShaftsShader = sunShaftsShader;
		}

		public override void initialize()
		{
			base.initialize();
		}

		/// <summary>
		/// Runs every frame from OnRenderImage. It reports support for the chosen depth mode,
		/// rebuilds or reuses both materials, and calls reportAutoDisable when the effect is
		/// unsupported.
		/// </summary>
		public override bool checkResources()
		{
			checkSupport(_useDepthTexture);

			_sunShaftsMaterial = checkShaderAndCreateMaterial(_sunShaftsShader, _sunShaftsMaterial);
			_simpleClearMaterial = checkShaderAndCreateMaterial(_simpleClearShader, _simpleClearMaterial);

			if (!isSupported)
			{
				reportAutoDisable();
			}
			return isSupported;
		}

		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// When resources are missing, the image passes through unchanged.
			if (checkResources() == false)
			{
				Graphics.Blit(source, destination);
				return;
			}

			if (_useDepthTexture)
			{
				// OR keeps any depth modes the camera already has.
				GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
			}
			int rtW;
			int rtH;

			// we actually need to check this every frame
			if (_resolution == BlueSkiesManager.SunShaftsResolution.Normal)
			{
				// Integer division. A 1920×1080 source gives 960×540 here, and the last branch
				// gives 480×270.
				rtW = source.width / 2;
				rtH = source.height / 2;
			}
			else if (_resolution == BlueSkiesManager.SunShaftsResolution.High)
			{
				rtW = source.width;
				rtH = source.height;
			}
			else
			{
				rtW = source.width / 4;
				rtH = source.height / 4;
			}

			// x and y fall between 0 and 1 across the screen. z is negative when the sun is behind
			// the camera.
			Vector3 v = GetComponent<Camera>().WorldToViewportPoint(_sunPosition);

			// calculate vertical sun ray source position
			RenderTexture lrColorB;
			// Owned by this method. The blur loop swaps it for new buffers, and the final one is
			// released at the end.
			lrColorB = RenderTexture.GetTemporary(rtW, rtH, 0);

			// The mask pass uses the unscaled radius. For example, 2.5 gives (2.5, 2.5, 0, 0).
			_sunShaftsMaterial.SetVector("_BlurRadius4", new Vector4(1.0f, 1.0f, 0.0f, 0.0f) * _sunShaftBlurRadius);
			_sunShaftsMaterial.SetVector("_SunPosition", new Vector4(v.x, v.y, v.z, _maxRadius));
			_sunShaftsMaterial.SetVector("_SunThreshold", _sunThreshold);

			// depth buffer or probably something similar, less issues with edges
			if (!_useDepthTexture)
			{
				// Matches the camera's HDR setting so the skybox copy keeps its range. This buffer
				// is full source size, unlike lrColorB.
				var format = GetComponent<Camera>().hdr
					? RenderTextureFormat.DefaultHDR
					: RenderTextureFormat.Default;
				RenderTexture tmpBuffer = RenderTexture.GetTemporary(source.width, source.height, 0, format);

				// ClearWithSkybox draws into the active target, so tmpBuffer must be active first.
				RenderTexture.active = tmpBuffer;
				GL.ClearWithSkybox(false, GetComponent<Camera>());

				_sunShaftsMaterial.SetTexture("_Skybox", tmpBuffer);

				Graphics.Blit(source, lrColorB, _sunShaftsMaterial, 3);
				// Released right after pass 3 has read it as _Skybox.
				RenderTexture.ReleaseTemporary(tmpBuffer);
			}
			else
			{
				Graphics.Blit(source, lrColorB, _sunShaftsMaterial, 2);
			}

			//draw borders
			drawBorder(lrColorB, _simpleClearMaterial);

			// Writes back into the field. For example, 0 becomes 1 and 7 becomes 4.
			_radialBlurIterations = Mathf.Clamp(_radialBlurIterations, 1, 4);

			// radial blur:

			float ofs = _sunShaftBlurRadius * (1.0f / 768.0f);

			// With a radius of 2.5 the first blur offset is 2.5/768 ≈ 0.0033.
			_sunShaftsMaterial.SetVector("_BlurRadius4", new Vector4(ofs, ofs, 0.0f, 0.0f));
			_sunShaftsMaterial.SetVector("_SunPosition", new Vector4(v.x, v.y, v.z, _maxRadius));

			// Each round ping-pongs B→C→B and releases each source as soon as it has been read.
			// The offset set after a blit applies to the next one. With a radius of 2.5, round 0
			// sets 15/768 and then 30/768, and round 1 sets 45/768 and then 60/768.
			for (int iteration = 0; iteration < _radialBlurIterations; iteration++)
			{
				// each iteration takes 2 * 6 samples
				// we update _BlurRadius each time to cheaply get a very smooth look

				RenderTexture lrColorC = RenderTexture.GetTemporary(rtW, rtH, 0);
				Graphics.Blit(lrColorB, lrColorC, _sunShaftsMaterial, 1);
				RenderTexture.ReleaseTemporary(lrColorB);
				ofs = _sunShaftBlurRadius * ((iteration * 2.0f + 1.0f) * 6.0f) / 768.0f;
				_sunShaftsMaterial.SetVector("_BlurRadius4", new Vector4(ofs, ofs, 0.0f, 0.0f));

				lrColorB = RenderTexture.GetTemporary(rtW, rtH, 0);
				Graphics.Blit(lrColorC, lrColorB, _sunShaftsMaterial, 1);
				RenderTexture.ReleaseTemporary(lrColorC);
				ofs = _sunShaftBlurRadius * ((iteration * 2.0f + 2.0f) * 6.0f) / 768.0f;
				_sunShaftsMaterial.SetVector("_BlurRadius4", new Vector4(ofs, ofs, 0.0f, 0.0f));
			}

			// put together:
			if (v.z >= 0.0)
			{
				// Tints by the color from Sun, scaled by intensity. For example, white at 1.15
				// gives 1.15 per channel.
				_sunShaftsMaterial.SetVector("_SunColor", new Vector4(_sunColor.r, _sunColor.g, _sunColor.b, _sunColor.a) * _sunShaftIntensity);
			}
			else
			{
				// A sun behind the camera would project to a false screen point, so it adds no
				// shafts.
				_sunShaftsMaterial.SetVector("_SunColor", Vector4.zero); // no backprojection !
			}

			// The final blurred buffer feeds the blend pass.
			_sunShaftsMaterial.SetTexture("_ColorBuffer", lrColorB);
			// Pass 0 blends in Screen mode and pass 4 handles every other mode.
			Graphics.Blit(source, destination, _sunShaftsMaterial, (_screenBlendMode == BlueSkiesManager.ShaftsScreenBlendMode.Screen) ? 0 : 4);
			RenderTexture.ReleaseTemporary(lrColorB);
		}
	}
}
