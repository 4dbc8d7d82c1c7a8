/*
 * Exposes a native sky and atmosphere renderer to .NET through two wrapper classes that pass
 * native handles to P/Invoke entry points in one DLL. AtmosphereCLR creates the native atmosphere,
 * keeps its pointer and builds an AtmosphericConditionsCLR from it. That conditions object fetches
 * its own native pointer once and uses it for weather, time, location and fog calls. Callers must
 * call Initialize before drawing and must call Free themselves, since nothing releases the
 * atmosphere automatically. Native float colour triples are packed into System.Drawing.Color at
 * full alpha, and .NET colours are split back into 0..1 doubles.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace SilverLiningCLR
{	
	public class AtmosphereCLR
	{
		/// <summary>
		/// Methods whose names start with Get and take float pointers write their results into
		/// caller storage. The wrappers below pass addresses of stack locals, so nothing needs
		/// pinning.
		/// </summary>
		[DllImport("SilverLiningInt.dll")]
		private static extern IntPtr CreateAtmosphere(string Company, string Licence);
		[DllImport("SilverLiningInt.dll")]
		private static extern void DeleteAtmosphere(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern int InitializeAtmosphere(IntPtr atm, int renderer, string resourceDirectoryPath, bool rightHanded, IntPtr env);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetSunOrMoonPosition(IntPtr atm, float* x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetSunOrMoonColor(IntPtr atm, float* r, float* g, float* b);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetAmbientColor(IntPtr atm, float* r, float* g, float* b);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetHorizonColor(IntPtr atm, float yaw, float pitch, float* r, float* g, float* b);
		[DllImport("SilverLiningInt.dll")]		
		private static extern unsafe void GetFogSettings(IntPtr atm, float *density, float* r, float* g, float* b);
		/// <summary>
		/// Marshalled as a one-byte value because the default bool marshalling is a four-byte
		/// integer.
		/// </summary>
		[DllImport("SilverLiningInt.dll")]	
		[return: MarshalAs(UnmanagedType.I1)]		
		private static extern bool GetFogEnabled(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void SetCameraMatrix(IntPtr atm, double* CamMat);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void SetProjectionMatrix(IntPtr atm, double* ProjMat);
		[DllImport("SilverLiningInt.dll")]
		private static extern void DrawSky(IntPtr atm, bool drawSky, bool clearDepth);
		[DllImport("SilverLiningInt.dll")]
		private static extern void DrawObjects(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetSunOrMoonPositionGeographic(IntPtr atm, float *x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetSunOrMoonPositionEquatorial(IntPtr atm, float *x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetSunPosition(IntPtr atm, float *x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetMoonPosition(IntPtr atm, float *x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetSunPositionGeographic(IntPtr atm, float *x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetMoonPositionGeographic(IntPtr atm, float *x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetSunPositionEquatorial(IntPtr atm, float *x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetMoonPositionEquatorial(IntPtr atm, float *x, float* y, float* z);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetSunColor(IntPtr atm, float* r, float* g, float* b);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void GetMoonColor(IntPtr atm, float* r, float* g, float* b);
		[DllImport("SilverLiningInt.dll")]
		private static extern void  SetHaze(IntPtr atm, float r, float g, float b, double depth, double density);
		[DllImport("SilverLiningInt.dll")]
		private static extern void SetGamma(IntPtr atm, double gamma);
		[DllImport("SilverLiningInt.dll")]
		private static extern double GetGamma(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void ForceLightingRecompute(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void SetUpVector(IntPtr atm, double x, double y, double z);
		[DllImport("SilverLiningInt.dll")]
		private static extern void SetRightVector(IntPtr atm, double x, double y, double z);
		[DllImport("SilverLiningInt.dll")]
		private static extern double GetFramerate(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void UpdateEphemeris(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void SetInfraRedMode(IntPtr atm, [MarshalAs(UnmanagedType.I1)] bool infra);
		[DllImport("SilverLiningInt.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		private static extern bool GetInfraRedMode(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void DisableFarCulling(IntPtr atm, [MarshalAs(UnmanagedType.I1)] bool disable);
		[DllImport("SilverLiningInt.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		private static extern bool GetFarCullingDisabled(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void EnableLensFlare(IntPtr atm, [MarshalAs(UnmanagedType.I1)] bool enable);
		[DllImport("SilverLiningInt.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		private static extern bool GetLensFlareEnabled(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern float GetSunOcclusion(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void D3D9DeviceLost(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void D3D9DeviceReset(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void SetDepthRange(IntPtr atm, float nearDepth, float farDepth);
		[DllImport("SilverLiningInt.dll")]
		private static extern void EnableHDR(IntPtr atm, [MarshalAs(UnmanagedType.I1)] bool enable);
		[DllImport("SilverLiningInt.dll")]
		[return: MarshalAs(UnmanagedType.I1)]
		private static extern bool GetHDREnabled(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern void SetWorldUnits(IntPtr atm, double meters);
		[DllImport("SilverLiningInt.dll")]
		private static extern double GetUnitScale(IntPtr atm);

		/// <summary>
		/// Values mirror the integer that InitializeAtmosphere returns. A code outside this list
		/// still casts to the enum and comes through as its raw number.
		/// </summary>
		public enum InitializeErrors
		{
			E_NOERROR = 0,
			E_RESOURCES_PATH_INVALID,
			E_CONFIGURATION_FILE_NOT_FOUND,
			E_CANT_LOAD_RENDERER_DLL,
			E_CANT_INITIALIZE_RENDERER_SUBSYSTEM,
			E_CANT_LOAD_METABALL_TEXTURE
		};		
		/// <summary>
		/// Passed to native code as its ordinal, so the declaration order decides the number sent.
		/// For example, DIRECTX11 is sent as 3.
		/// </summary>
		public enum Renderer
		{
			OPENGL,
			DIRECTX9,
			DIRECTX10,
			DIRECTX11,
			DIRECTX11_1,
			CUSTOM_RENDERER,
			OPENGL32CORE,
			OPENGLES2
		};

		/// <summary>
		/// The native atmosphere must exist before Conditions is built, because the conditions
		/// constructor reads Atmosphere to fetch its own native pointer.
		/// </summary>
		public AtmosphereCLR(string Company, string Licence)
		{
			Atmosphere = CreateAtmosphere( Company, Licence );
			Conditions = new AtmosphericConditionsCLR(this);
		}
		
		/// <summary>
		/// Zeroing the pointer after deletion makes a second call a no-op. Later wrapper calls pass
		/// a zero handle to native code.
		/// </summary>
		public void Free()
		{ 			
			if (Atmosphere != IntPtr.Zero) 
			{
				DeleteAtmosphere( Atmosphere );
				Atmosphere = IntPtr.Zero;
			}
		}
		
		/// <summary>
		/// Must run before the drawing and lighting calls. The returned int is reinterpreted as
		/// InitializeErrors, where E_NOERROR (0) means success.
		/// </summary>
		public InitializeErrors Initialize(Renderer renderer, string ResourceDirectoryPath, bool RightHanded, IntPtr env)
		{ 			
			return (InitializeErrors)InitializeAtmosphere(Atmosphere, (int)renderer, ResourceDirectoryPath, RightHanded, env); 
		}
		
		public Color SunOrMoonColor
		{
			get
			{
				// Each channel is clamped to at most 1.0 before scaling. Without the clamp, a
				// value like 1.3 gives 331, which spills past 8 bits into the neighbouring
				// channel. With it, r=1.3, g=0.5, b=0 packs as alpha 255, red 255, green 127 and
				// blue 0, because the cast truncates 127.5 to 127.
				float a = 1.0f;
				float b, g, r;
				unsafe { GetSunOrMoonColor( Atmosphere, &r, &g, &b ); }
				r = Math.Min(r, 1.0f); g = Math.Min(g, 1.0f); b = Math.Min(b, 1.0f);
				return Color.FromArgb(
					(int)(a * 255.0f) << 24 |
					(int)(r * 255.0f) << 16 |
					(int)(g * 255.0f) << 8 |
					(int)(b * 255.0f) );
			}
		}
		
		public void SunOrMoonPosition(out float x, out float y, out float z)
		{
			// Locals are needed because the address of an out parameter cannot be taken without
			// pinning. The values are copied out after the native call.
			float _x, _y, _z;
			unsafe { GetSunOrMoonPosition(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}
		
		public Color AmbientColor
		{
			get
			{
				float a = 1.0f;
				float b, g, r;
				unsafe { GetAmbientColor(Atmosphere, &r, &g, &b); }
				r = Math.Min(r, 1.0f); g = Math.Min(g, 1.0f); b = Math.Min(b, 1.0f);
				return Color.FromArgb(
					(int)(a * 255.0f) << 24 |
					(int)(r * 255.0f) << 16 |
					(int)(g * 255.0f) << 8 |
					(int)(b * 255.0f));
			}
		}
		
		/// <summary>
		/// Yaw and pitch are forwarded unchanged, and the result is clamped and packed like the
		/// other colour getters.
		/// </summary>
		public Color HorizonColor(float yaw, float pitch)
		{
			float a = 1.0f;
			float b, g, r;
			unsafe { GetHorizonColor(Atmosphere, yaw, pitch, &r, &g, &b); }
			r = Math.Min(r, 1.0f); g = Math.Min(g, 1.0f); b = Math.Min(b, 1.0f);
			return Color.FromArgb(
				(int)(a * 255.0f) << 24 |
				(int)(r * 255.0f) << 16 |
				(int)(g * 255.0f) << 8 |
				(int)(b * 255.0f));
		}

		public void FogSettings(out float density, out Color Hue )
		{
			// The components are not clamped here. The shifts are done in uint and the result is
			// reinterpreted as int, because FromArgb takes the ARGB bits as a signed int and alpha
			// 255 sets the top bit.
			float a = 1.0f;
			float r, g, b, den;
			unsafe { GetFogSettings( Atmosphere, &den, &r, &g, &b); }
			uint col = (uint)(a * 255.0f) << 24 |
					(uint)(r * 255.0f) << 16 |
					(uint)(g * 255.0f) << 8 |
					(uint)(b * 255.0f);
			Hue = Color.FromArgb((int)col);
			density = den;
		}

		public bool FogEnabled
		{
			// Only reports the native fog state. Fog itself is set through Conditions.SetFog and
			// ClearFog.
			get { return GetFogEnabled(Atmosphere); }
		}

		public void SetCameraMatrix(double[] mat)
		{
			// fixed pins the array for the duration of the native call, so the pointer stays valid
			// while native code reads it. The array length is not checked here.
			unsafe { fixed (double* p = mat) { SetCameraMatrix(Atmosphere, p); } }
		}

		public void SetProjectionMatrix(double[] mat)
		{
			// Pinned the same way as the camera matrix. The native side reads the projection from
			// the pointer during this call only.
			unsafe { fixed (double* p = mat) { SetProjectionMatrix(Atmosphere, p); } }
		}

		/// <summary>
		/// The draw flag and clearDepth are forwarded unchanged to the native sky pass.
		/// </summary>
		public void DrawSky(bool draw, bool clearDepth)
		{
			DrawSky(Atmosphere, draw, clearDepth);
		}

		public void DrawObjects()
		{
			DrawObjects(Atmosphere);
		}

		/// <summary>
		/// Same copy-out pattern as SunOrMoonPosition, but uses the geographic native entry point.
		/// </summary>
		public void SunOrMoonPositionGeographic(out float x, out float y, out float z)
		{
			float _x, _y, _z;
			unsafe { GetSunOrMoonPositionGeographic(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}

		/// <summary>
		/// Same copy-out pattern, using the equatorial native entry point.
		/// </summary>
		public void SunOrMoonPositionEquatorial(out float x, out float y, out float z)
		{
			float _x, _y, _z;
			unsafe { GetSunOrMoonPositionEquatorial(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}

		/// <summary>
		/// Queries the sun alone, rather than whichever of sun or moon the combined getter reports.
		/// </summary>
		public void SunPosition(out float x, out float y, out float z)
		{
			float _x, _y, _z;
			unsafe { GetSunPosition(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}

		/// <summary>
		/// Queries the moon alone, with the same local-then-copy pattern.
		/// </summary>
		public void MoonPosition(out float x, out float y, out float z)
		{
			float _x, _y, _z;
			unsafe { GetMoonPosition(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}

		public void SunPositionGeographic(out float x, out float y, out float z)
		{
			float _x, _y, _z;
			unsafe { GetSunPositionGeographic(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}

		public void MoonPositionGeographic(out float x, out float y, out float z)
		{
			float _x, _y, _z;
			unsafe { GetMoonPositionGeographic(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}

		public void SunPositionEquatorial(out float x, out float y, out float z)
		{
			float _x, _y, _z;
			unsafe { GetSunPositionEquatorial(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}

		public void MoonPositionEquatorial(out float x, out float y, out float z)
		{
			float _x, _y, _z;
			unsafe { GetMoonPositionEquatorial(Atmosphere, &_x, &_y, &_z); }
			x = _x; y = _y; z = _z;
		}

		/// <summary>
		/// Clamped and packed the same way as SunOrMoonColor.
		/// </summary>
		public Color SunColor
		{
			get
			{
				float a = 1.0f;
				float b, g, r;
				unsafe { GetSunColor(Atmosphere, &r, &g, &b); }
				r = Math.Min(r, 1.0f); g = Math.Min(g, 1.0f); b = Math.Min(b, 1.0f);
				return Color.FromArgb(
					(int)(a * 255.0f) << 24 |
					(int)(r * 255.0f) << 16 |
					(int)(g * 255.0f) << 8 |
					(int)(b * 255.0f));
			}
		}

		/// <summary>
		/// Because of the clamp, any channel at or above 1.0 reads as 255.
		/// </summary>
		public Color MoonColor
		{
			get
			{
				float a = 1.0f;
				float b, g, r;
				unsafe { GetMoonColor(Atmosphere, &r, &g, &b); }
				r = Math.Min(r, 1.0f); g = Math.Min(g, 1.0f); b = Math.Min(b, 1.0f);
				return Color.FromArgb(
					(int)(a * 255.0f) << 24 |
					(int)(r * 255.0f) << 16 |
					(int)(g * 255.0f) << 8 |
					(int)(b * 255.0f));
			}
		}

		public float MoonLuminanceLux {
	   		get {
			   // HDR is switched on only for this read, so the moon colour comes back unclamped,
			   // and the caller's previous HDR setting is then restored. A native call that throws
			   // between the two EnableHDR calls would leave HDR on.
			   bool hdr = GetHDREnabled(Atmosphere);
			   EnableHDR(Atmosphere, true);
			   float r, g, b;
			   unsafe { GetMoonColor(Atmosphere, &r, &g, &b); }
			   EnableHDR(Atmosphere, hdr);
			   // The weights add up to 1.0, so equal channels give channel times 1000. For
			   // example, r = g = b = 0.002 returns 2.0.
			   return (0.1762f * r + 0.8130f * g + 0.0108f * b) * 1000.0f;
		   	}
		}

		/// <summary>
		/// The haze colour components are passed as raw floats. Depth and density are forwarded
		/// unchanged.
		/// </summary>
		public void SetHaze(float r, float g, float b, double depth, double density)
		{
			SetHaze(Atmosphere, r, g, b, depth, density);
		}

		/// <summary>
		/// Reads and writes go straight to the native atmosphere, with no caching on the managed
		/// side.
		/// </summary>
		public double Gamma
		{
			get { return GetGamma(Atmosphere); }
			set { SetGamma(Atmosphere, value); }
		}

		/// <summary>
		/// Forwarded directly to native code; it takes no arguments other than the atmosphere
		/// handle.
		/// </summary>
		public void ForceLightingRecompute()
		{
			ForceLightingRecompute(Atmosphere);
		}

		/// <summary>
		/// Forwarded as three doubles. Any normalization is left to native code.
		/// </summary>
		public void SetUpVector(double x, double y, double z)
		{
			SetUpVector(Atmosphere, x, y, z);
		}

		public void SetRightVector(double x, double y, double z)
		{
			SetRightVector(Atmosphere, x, y, z);
		}

		public double FrameRate
		{
			// The value comes from native code rather than being measured by this wrapper.
			get { return GetFramerate(Atmosphere); }
		}

		/// <summary>
		/// Forwarded directly to native code; the wrapper keeps no state of its own for it.
		/// </summary>
		public void UpdateEphemeris()
		{
			UpdateEphemeris(Atmosphere);
		}

		/// <summary>
		/// Maps a one-byte native bool in both directions.
		/// </summary>
		public bool InfraRedMode
		{
			get { return GetInfraRedMode(Atmosphere); }
			set { SetInfraRedMode(Atmosphere, value); }
		}

		public bool FarCulling
		{
			// The native API stores the opposite flag, so both the getter and the setter negate
			// it. Setting FarCulling = true sends disable = false.
			get { return !GetFarCullingDisabled(Atmosphere); }
			set { DisableFarCulling(Atmosphere, !value); }
		}

		public bool LensFlare
		{
			// Reads and writes the native lens-flare flag directly.
			get { return GetLensFlareEnabled(Atmosphere); }
			set { EnableLensFlare(Atmosphere, value); }
		}

		public float SunOcclusion()
		{
			// Returns the native float unchanged.
			return GetSunOcclusion(Atmosphere);
		}

		/// <summary>
		/// Forwarded to native code for the Direct3D 9 device-loss case.
		/// </summary>
		public void D3D9DeviceLost()
		{
			D3D9DeviceLost(Atmosphere);
		}

		/// <summary>
		/// The counterpart of D3D9DeviceLost, forwarded for device reset.
		/// </summary>
		public void D3D9DeviceReset()
		{
			D3D9DeviceReset(Atmosphere);
		}

		public void SetDepthRange(float nearDepth, float farDepth)
		{
			// Both depth values are forwarded unchanged, with no ordering check here.
			SetDepthRange(Atmosphere, nearDepth, farDepth);
		}

		public bool HDR
		{
			// MoonLuminanceLux toggles this same native flag temporarily, and then puts it back.
			get { return GetHDREnabled(Atmosphere); }
			set { EnableHDR(Atmosphere, value); }
		}

		public double UnitScale
		{
			// The getter and the setter call different native functions: assigning a value sets
			// world units in meters, and reading returns the native unit scale.
			get { return GetUnitScale(Atmosphere); }
			set { SetWorldUnits(Atmosphere, value); }
		}

		/// <summary>
		/// Built once in the constructor. It holds its own native pointer, which Free does not
		/// change.
		/// </summary>
		public readonly AtmosphericConditionsCLR Conditions;
		/// <summary>
		/// Native atmosphere handle passed to every call. It is zero after Free, and it is read by
		/// the conditions constructor.
		/// </summary>
		public IntPtr Atmosphere;
	}

	public class AtmosphericConditionsCLR
	{
		[DllImport("SilverLiningInt.dll")]
		private static extern IntPtr GetAtmosphereConditions(IntPtr atm);
		[DllImport("SilverLiningInt.dll")]
		private static extern int AtmConditionsAddCloudLayer(IntPtr con, IntPtr lay);
		[DllImport("SilverLiningInt.dll")]
		[return: MarshalAs(UnmanagedType.I1) ] 
		private static extern bool AtmConditionsRemoveCloudLayer(IntPtr con, int handle);
		/// <summary>
		/// Returns a handle for the created wind volume, which RemoveWind takes back.
		/// </summary>
		[DllImport("SilverLiningInt.dll")]
		private static extern int AtmConditionsSetWindVolume(IntPtr con, double MinAlt, double MaxAlt, double Speed, double Direction);
		[DllImport("SilverLiningInt.dll")]
		[return: MarshalAs(UnmanagedType.I1) ] 
		private static extern bool AtmConditionsRemoveWindVolume(IntPtr con, int handle);
		[DllImport("SilverLiningInt.dll")]
		private static extern double AtmConditionsGetVisibility(IntPtr con);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsSetVisibility(IntPtr con, double vis);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsSetLocation(IntPtr con, double Lat, double Long);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsSetTime(IntPtr con, int Year, int Month, int Day, int Hour, int Minute, double seconds, bool DST, double Zone);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void AtmConditionsGetWind(IntPtr con, double* velocity, double* heading, double altitude);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsSetTurbidity(IntPtr con, double turb);
		[DllImport("SilverLiningInt.dll")]
		private static extern double AtmConditionsGetTurbidity(IntPtr con);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsSetFog(IntPtr con, double density, double r, double g, double b);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsClearFog(IntPtr con);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsSetLightPollution(IntPtr con, double Wm2);
		[DllImport("SilverLiningInt.dll")]
		private static extern double AtmConditionsGetLightPollution(IntPtr con);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsSetPrecipitation(IntPtr con, int type, double rate, double nearClip, double farClip);
		[DllImport("SilverLiningInt.dll")]
		private static extern void AtmConditionsSetPrecipWind(IntPtr con, double windX, double windZ);
		[DllImport("SilverLiningInt.dll")]
		private static extern unsafe void AtmConditionsGetPrecipWind(IntPtr con, double* windX, double* windZ);

		public enum TimeZones
		{
			/// <summary>
			/// The unassigned names count up from GMT = 0 to IDLE = 12, while the western zones
			/// carry explicit negative values. The integer becomes the native double zone, so EST
			/// passes -5.0 and JST passes 9.0.
			/// </summary>
			GMT, CET, EET, BT, GET, PKT, BST,THA, CCT, JST, GST, SBT, IDLE, 
			WAT = -1, AT = -2, BRT = -3, AST = -4, EST = -5, CST = -6, MST = -7, PST = -8, YST = -9, AHST = -10, NT = -11, IDLW = -12
		};

		public AtmosphericConditionsCLR(AtmosphereCLR atm)
		{ 
			// The atmosphere's native pointer must already be set. This pointer is fetched once
			// and reused for every later call.
			Conditions = GetAtmosphereConditions(atm.Atmosphere);
		}

		public void AddCloudLayer(CloudLayerCLR cloud) 
		{ 
			// The native handle is stored on the layer so that RemoveCloudLayer can find it.
			cloud.Handle = AtmConditionsAddCloudLayer(Conditions, cloud.Layer);
		}

		public bool RemoveCloudLayer(CloudLayerCLR cloud)
		{
			// The layer's pointer and handle are cleared whatever the native result was. The bool
			// only tells the caller whether removal succeeded.
			bool ret = AtmConditionsRemoveCloudLayer(Conditions, cloud.Handle);   
			cloud.Layer = System.IntPtr.Zero;
			cloud.Handle = 0;
			return ret;
		}

		public int SetWind(double Min, double Max, double Speed, double Direction)
		{
			// The returned handle is what RemoveWind expects. Min and Max are altitudes and are
			// forwarded unchanged.
			return AtmConditionsSetWindVolume(Conditions, Min, Max, Speed, Direction);
		}

		public bool RemoveWind(int Handle)
		{
			// Returns the native result for the given handle unchanged.
			return AtmConditionsRemoveWindVolume(Conditions, Handle);
		}

		public double Visibility
		{
			// Reads and writes go straight to the native conditions.
			get { return AtmConditionsGetVisibility(Conditions); }
			set { AtmConditionsSetVisibility(Conditions, value); }
		}

		public void Location(double Lat, double Long)
		{
			// Latitude and longitude are forwarded unchanged.
			AtmConditionsSetLocation(Conditions, Lat, Long);
		}

		public void LocalTime(int Y, int M, int D, int H, int Mn, double S, bool DST, TimeZones Z)
		{
			// The time-zone enum is cast to int and then widened to the native double. Seconds may
			// be fractional.
			AtmConditionsSetTime(Conditions, Y, M, D, H, Mn, S, DST, (int)Z );
		}

		public void GetWind(out double velocity, out double heading, double altitude)
		{
			double _v, _h;
			// The altitude goes in by value, while velocity and heading come back through local
			// addresses.
			unsafe { AtmConditionsGetWind(Conditions, &_v, &_h, altitude); }
			velocity = _v; heading = _h;
		}

		public double Turbidity
		{
			// Reads and writes go straight to the native conditions, with no range check here.
			get { return AtmConditionsGetTurbidity(Conditions); }
			set { AtmConditionsSetTurbidity(Conditions, value); }
		}

		public void SetFog(double density, Color col)
		{
			// Byte channels are scaled to 0..1, so R = 128 becomes about 0.502. Alpha is ignored.
			double r = col.R / 255.0f;
			double g = col.G / 255.0f;
			double b = col.B / 255.0f;
			AtmConditionsSetFog( Conditions, density, r, g, b );
		}

		public void ClearFog()
		{
			// Forwarded directly to native code to turn fog off.
			AtmConditionsClearFog( Conditions );
		}

		public double LightPollution
		{
			get { return AtmConditionsGetLightPollution(Conditions); }
			// Forwarded unchanged in both directions.
			set { AtmConditionsSetLightPollution(Conditions, value);}
		}

		public double PrecipitationWindEast
		{
			// Each read asks native code for both wind components and keeps only the east one.
			get { double _e, _s; unsafe { AtmConditionsGetPrecipWind(Conditions, &_e, &_s); } return _e; }
			// The current south component is read back first, so that setting east leaves south
			// unchanged.
			set { AtmConditionsSetPrecipWind(Conditions, value, PrecipitationWindSouth); }
		}

		public double PrecipitationWindSouth
		{
			get { double _e, _s; unsafe { AtmConditionsGetPrecipWind(Conditions, &_e, &_s); } return _s; }
			// Mirrors the east setter: it reads the current east value so that only the south
			// component changes.
			set { AtmConditionsSetPrecipWind(Conditions, PrecipitationWindEast, value); }
		}

		/// <summary>
		/// Obtained from the atmosphere in the constructor and passed to every native call in this
		/// class.
		/// </summary>
		public IntPtr Conditions;
	}

}
