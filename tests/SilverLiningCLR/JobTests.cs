/*
 * Runs the SilverLiningCLR wrapper through jobs A1 to A12 and then the branches they rest on. Sky
 * builds an atmosphere at a fixed place and local daylight time and computes its ephemeris, and
 * Layer adds a seeded 10 km square layer from 1500 to 3500 up. Sun and moon positions change only
 * on UpdateEphemeris, and lighting only on ForceLightingRecompute, so tests set conditions first
 * and then call these. Each test frees every atmosphere it made at the end.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using SilverLiningCLR;
using Xunit;

namespace Tests.SilverLiningCLR
{
	/// <summary>
	/// One test per job A1 to A12, through the CLR wrapper on its native stand-in, then the branches they rest on.
	/// </summary>
	public class JobTests
	{
		// Seattle, 21 June 2024 (full moon), local daylight time
		internal static AtmosphereCLR Sky(int hour, int minute = 0)
		{
			AtmosphereCLR atm = new AtmosphereCLR("Tests", "no key");
			// Initialization against the output folder must succeed, or every test built on Sky
			// stops here.
			Assert.Equal(AtmosphereCLR.InitializeErrors.E_NOERROR, atm.Initialize(AtmosphereCLR.Renderer.OPENGL, AppContext.BaseDirectory, true, IntPtr.Zero));
			// Latitude 47.6 north and longitude 122.3 west.
			atm.Conditions.Location(47.6, -122.3);
			// The true argument marks daylight time, so local time is one hour ahead of standard
			// time.
			atm.Conditions.LocalTime(2024, 6, 21, hour, minute, 0, true, AtmosphericConditionsCLR.TimeZones.PST);
			// The positions read later come from this call, not from setting the time.
			atm.UpdateEphemeris();
			return atm;
		}

		// A seeded layer centred over the observer
		internal static CloudLayerCLR Layer(AtmosphereCLR atm, CloudLayerCLR.CloudTypes type, bool listen, double density = 1.0)
		{
			CloudLayerCLR layer = new CloudLayerCLR(type, listen, atm.Atmosphere);
			// With East and South left at 0 the layer is centred over the observer, and its top
			// sits at 1500 + 2000 = 3500, the value A10 uses.
			layer.BaseWidth = 10000;
			layer.BaseLength = 10000;
			layer.BaseAltitude = 1500;
			layer.Thickness = 2000;
			layer.Density = density;
			layer.SeedClouds(atm);
			return layer;
		}

		private static float[] Sun(AtmosphereCLR atm)
		{
			// The three output values are packed into an array so tests can compare whole
			// positions.
			float x, y, z;
			atm.SunPosition(out x, out y, out z);
			return new float[] { x, y, z };
		}

		[Theory]
		[InlineData(true, AtmosphereCLR.InitializeErrors.E_NOERROR)]
		[InlineData(false, AtmosphereCLR.InitializeErrors.E_RESOURCES_PATH_INVALID)]
		public void A1_InitializeChecksTheResourceFolder(bool exists, AtmosphereCLR.InitializeErrors expected)
		{
			AtmosphereCLR atm = new AtmosphereCLR("Tests", "no key");
			// A path that does not exist must give E_RESOURCES_PATH_INVALID rather than E_NOERROR.
			string folder = exists ? AppContext.BaseDirectory : Path.Combine(AppContext.BaseDirectory, "no such folder");
			Assert.Equal(expected, atm.Initialize(AtmosphereCLR.Renderer.OPENGL, folder, true, IntPtr.Zero));
			atm.Free();
		}

		[Fact]
		public void A2_ConditionsKeepWhatIsSetAndTheClockFollowsZoneAndDst()
		{
			AtmosphereCLR atm = Sky(12);
			atm.Conditions.Visibility = 5000;
			atm.Conditions.Turbidity = 3.5;
			atm.Conditions.LightPollution = 0.5;
			Assert.Equal(5000, atm.Conditions.Visibility);
			Assert.Equal(3.5, atm.Conditions.Turbidity);
			Assert.Equal(0.5, atm.Conditions.LightPollution);
			// The sun at 12:00 daylight time is kept for comparison with the same instant given in
			// other zones.
			float[] pdt = Sun(atm);
			// 12:00 daylight time in PST is 19:00 GMT
			atm.Conditions.LocalTime(2024, 6, 21, 19, 0, 0, false, AtmosphericConditionsCLR.TimeZones.GMT);
			atm.UpdateEphemeris();
			// The same instant given as GMT must reproduce the position within 1e-4 per axis.
			Assert.Equal(pdt, Sun(atm), (a, b) => Math.Abs(a - b) < 1e-4);
			// Without the daylight flag, 12:00 PST is 20:00 GMT, one hour later, so the sun's
			// height must differ at two decimals.
			atm.Conditions.LocalTime(2024, 6, 21, 12, 0, 0, false, AtmosphericConditionsCLR.TimeZones.PST);
			atm.UpdateEphemeris();
			Assert.NotEqual(pdt[1], Sun(atm)[1], 2);
			atm.Free();
		}

		[Fact]
		public void A3_SunAndMoonPositionsFollowTimeAndPlace()
		{
			AtmosphereCLR atm = Sky(12);
			float x, y, z, mx, my, mz;
			float[] noon = Sun(atm);
			Assert.True(noon[1] > 0.8f && noon[2] > 0.3f);	// high in the south (right-handed: +z is south)
			atm.SunPositionEquatorial(out x, out y, out z);
			Assert.Equal(Math.Sin(23.44 * Math.PI / 180), z, 0.01);	// solstice declination
			atm.SunPositionGeographic(out x, out y, out z);
			Assert.Equal(-104.6, Math.Atan2(y, x) * 180 / Math.PI, 1.5);	// under the sun at 19:00 GMT
			// Changing the time alone leaves the positions as they were.
			atm.Conditions.LocalTime(2024, 6, 21, 0, 0, 0, true, AtmosphericConditionsCLR.TimeZones.PST);
			Assert.Equal(noon, Sun(atm));	// until the ephemeris is updated
			atm.UpdateEphemeris();
			float[] night = Sun(atm);
			Assert.True(night[1] < 0);
			atm.MoonPosition(out mx, out my, out mz);
			// A dot product below -0.9 puts the moon within about 25.8 degrees (acos 0.9) of the
			// point opposite the sun.
			Assert.True(my > 0 && mx * night[0] + my * night[1] + mz * night[2] < -0.9);	// full moon up, opposite the sun
			// With the sun below the horizon, each SunOrMoon variant returns the moon's values in
			// its own frame.
			atm.SunOrMoonPosition(out x, out y, out z);
			Assert.Equal(new[] { mx, my, mz }, new[] { x, y, z });
			atm.MoonPositionEquatorial(out mx, out my, out mz);
			atm.SunOrMoonPositionEquatorial(out x, out y, out z);
			Assert.Equal(new[] { mx, my, mz }, new[] { x, y, z });
			atm.MoonPositionGeographic(out mx, out my, out mz);
			atm.SunOrMoonPositionGeographic(out x, out y, out z);
			Assert.Equal(new[] { mx, my, mz }, new[] { x, y, z });
			atm.Free();
		}

		[Fact]
		public void A4_LightColoursChangeWithTheSunsHeight()
		{
			// Three separate atmospheres hold noon, 21:00 and midnight, so their colours can be
			// compared side by side.
			AtmosphereCLR day = Sky(12), dusk = Sky(21), night = Sky(0);
			Assert.True(day.SunColor.R > 200 && day.SunColor.B > 150);
			Assert.Equal(day.SunColor, day.SunOrMoonColor);
			Assert.Equal(0f, day.MoonLuminanceLux);
			Assert.True(dusk.SunColor.R > 2 * dusk.SunColor.B);	// low sun reddens
			// With the sun below the horizon its colour is black.
			Assert.Equal(Color.Black.ToArgb(), night.SunColor.ToArgb());
			Assert.True(night.MoonColor.B > 50);
			Assert.Equal(night.MoonColor, night.SunOrMoonColor);
			Assert.InRange(night.MoonLuminanceLux, 0.05f, 0.5f);
			Assert.True(day.AmbientColor.B > 3 * night.AmbientColor.B);
			float x, y, z;
			dusk.SunPosition(out x, out y, out z);
			// The yaw is taken from atan2(x, -z), so 0 faces -z, which is north because +z is
			// south.
			float sunYaw = (float)(Math.Atan2(x, -z) * 180 / Math.PI);
			// At dusk the horizon toward the sun must be redder, meaning a larger red minus blue,
			// than the horizon opposite it.
			Color toward = dusk.HorizonColor(sunYaw, 0), away = dusk.HorizonColor(sunYaw + 180, 0);
			Assert.True(toward.R - toward.B > away.R - away.B);
			// With HDR on the sun is brighter than white: each channel stops at 255 and HDR stays on.
			day.HDR = true;
			Assert.Equal(Color.White.ToArgb(), day.SunColor.ToArgb());
			Assert.Equal(0f, day.MoonLuminanceLux);
			Assert.True(day.HDR);
			day.Free();
			dusk.Free();
			night.Free();
		}

		[Fact]
		public void A5_FogAndHaze()
		{
			AtmosphereCLR atm = Sky(12);
			float density;
			Color hue;
			// Fog density 0.01 with colour 200, 100, 50 must read back enabled, with each channel
			// allowed to round down by one.
			atm.Conditions.SetFog(0.01, Color.FromArgb(200, 100, 50));
			atm.FogSettings(out density, out hue);
			Assert.True(atm.FogEnabled);
			Assert.Equal(0.01f, density);
			Assert.InRange(hue.R, 199, 200);
			Assert.InRange(hue.B, 49, 50);
			// Clearing turns fog off and returns density 0.
			atm.Conditions.ClearFog();
			atm.FogSettings(out density, out hue);
			Assert.False(atm.FogEnabled);
			Assert.Equal(0f, density);
			// A haze given as 1, 0, 0 makes the horizon at yaw 0 pure red.
			atm.SetHaze(1, 0, 0, 1000, 1);
			Assert.Equal(Color.Red.ToArgb(), atm.HorizonColor(0, 0).ToArgb());
			atm.Free();
		}

		[Fact]
		public void A6_WindVolumesByAltitude()
		{
			AtmosphereCLR atm = Sky(12);
			double v, heading;
			// SetWind returns an id for each volume, and the ids must differ.
			int low = atm.Conditions.SetWind(0, 1000, 5, 90);
			int high = atm.Conditions.SetWind(1000, 5000, 20, 270);
			// At 3000 only the 1000 to 5000 volume applies.
			atm.Conditions.GetWind(out v, out heading, 3000);
			Assert.Equal((20.0, 270.0), (v, heading));
			// The first removal succeeds and the second reports the id as gone.
			Assert.True(atm.Conditions.RemoveWind(high));
			Assert.False(atm.Conditions.RemoveWind(high));
			atm.Conditions.GetWind(out v, out heading, 3000);
			Assert.Equal((0.0, 0.0), (v, heading));	// outside every volume: calm
			atm.Conditions.GetWind(out v, out heading, 500);
			Assert.Equal((5.0, 90.0), (v, heading));
			Assert.NotEqual(low, high);
			atm.Conditions.PrecipitationWindEast = 3;
			atm.Conditions.PrecipitationWindSouth = 4;
			Assert.Equal((3.0, 4.0), (atm.Conditions.PrecipitationWindEast, atm.Conditions.PrecipitationWindSouth));
			atm.Free();
		}

		[Fact]
		public void A7_SeededLayerHoldsCloudsByItsDensity()
		{
			AtmosphereCLR atm = Sky(12);
			// A 10000 by 8000 layer centred at east 2000 and south -1000 spans x -3000 to 7000 and
			// z -5000 to 3000.
			CloudLayerCLR layer = new CloudLayerCLR(CloudLayerCLR.CloudTypes.CUMULUS_CONGESTUS, false, atm.Atmosphere);
			layer.BaseWidth = 10000;
			layer.BaseLength = 8000;
			layer.BaseAltitude = 1500;
			layer.Thickness = 2000;
			layer.Density = 0.4;
			layer.East = 2000;
			layer.South = -1000;
			layer.WindEast = 1;
			layer.WindSouth = 2;
			layer.Alpha = 0.8;
			layer.FadeToEdgges = true;
			layer.Enabled = false;
			Assert.Equal((2000.0, -1000.0, 1.0, 2.0), (layer.East, layer.South, layer.WindEast, layer.WindSouth));
			// Enabled false is stored, and Infinite and Wrapping keep their off defaults.
			Assert.True(layer.FadeToEdgges && !layer.Enabled && !layer.Infinite && !layer.Wrapping);
			layer.SeedClouds(atm);
			atm.Conditions.AddCloudLayer(layer);
			// Adding the layer gives it a positive handle.
			Assert.True(layer.Handle > 0);
			int inside = 0;
			for (int i = 0; i < 10; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					// These are the centres of 1 km cells over the footprint: x runs from -2500 to
					// 6500 and z from -4500 to 2500, giving 80 points at height 1600, inside the
					// 1500 to 3500 band.
					double x = -3000 + 500 + 1000 * i, z = -5000 + 500 + 1000 * j;
					inside += layer.IsInsideCloud(x, 1600, z) ? 1 : 0;
					// At 9000 every point is above the layer.
					Assert.False(layer.IsInsideCloud(x, 9000, z));
				}
			}
			Assert.Equal(32, inside);	// 40% of the 80 clouds' places
			Assert.False(layer.IsInsideCloud(20000, 1600, 0));
			// As with wind volumes, a second removal of the same layer fails.
			Assert.True(atm.Conditions.RemoveCloudLayer(layer));
			Assert.False(atm.Conditions.RemoveCloudLayer(layer));
			atm.Free();
		}

		[Fact]
		public void A8_PrecipitationFallsUnderTheLayer()
		{
			AtmosphereCLR atm = Sky(12);
			CloudLayerCLR layer = Layer(atm, CloudLayerCLR.CloudTypes.CUMULUS_CONGESTUS, false);
			// Precipitation is found only below the layer and inside its footprint: 10 up at the
			// centre holds rain, 2000 up is inside the layer and 20000 east is outside it.
			layer.SetPrecipitation(CloudLayerCLR.Precipitation.RAIN, 5, 1, 100);
			Assert.True(layer.HasPrecipitationAtPosition(0, 10, 0));
			Assert.False(layer.HasPrecipitationAtPosition(0, 2000, 0));
			Assert.False(layer.HasPrecipitationAtPosition(20000, 10, 0));
			// Setting NONE removes precipitation where it was found before.
			layer.SetPrecipitation(CloudLayerCLR.Precipitation.NONE, 5, 1, 100);
			Assert.False(layer.HasPrecipitationAtPosition(0, 10, 0));
			atm.Free();
		}

		[Fact]
		public void A9_LightningReachesTheListenerOnce()
		{
			AtmosphereCLR atm = Sky(12);
			CloudLayerCLR layer = Layer(atm, CloudLayerCLR.CloudTypes.CUMULONIMBUS_CAPPILATUS, true);
			double x, y, z;
			// A listening layer reports nothing before a strike.
			Assert.False(layer.CheckLightning(out x, out y, out z));
			Assert.True(layer.ForceLightning());
			// A forced strike is reported once, at the base altitude 1500 and within the 5000 half
			// width, and the next check finds nothing.
			Assert.True(layer.CheckLightning(out x, out y, out z));
			Assert.Equal(1500, y);
			Assert.True(Math.Abs(x) < 5000 && Math.Abs(z) < 5000);
			Assert.False(layer.CheckLightning(out x, out y, out z));
			atm.Free();
		}

		[Fact]
		public void A10_ShadowMapFollowsTheSunThroughTheLayer()
		{
			AtmosphereCLR atm = Sky(12);
			CloudLayerCLR layer = Layer(atm, CloudLayerCLR.CloudTypes.CUMULUS_MEDIOCRIS, false);
			layer.ShadowMaps = true;
			Assert.True(layer.ShadowMaps);
			// The 16 values are read with translation in 12 to 14, the layout of a column-major
			// 4x4 matrix.
			double[] m = new double[16];
			Assert.True(layer.BindShadowMap(0, m));
			float[] s = Sun(atm);
			// the ground point whose sun ray meets the layer's centre maps to the map's centre
			double k = 1500 / s[1], gx = -s[0] * k, gz = -s[2] * k;
			Assert.Equal(0.5, m[0] * gx + m[8] * gz + m[12], 1e-6);
			Assert.Equal(0.5, m[1] * gx + m[9] * gz + m[13], 1e-6);
			// The map's third coordinate must be 1 at the layer's top, 1500 + 2000 = 3500.
			Assert.Equal(1.0, m[6] * 3500 + m[14], 1e-6);	// the layer's top
			atm.Free();
		}

		[Fact]
		public void A11_FramesAreCountedAndTheLayerHidesTheSun()
		{
			AtmosphereCLR atm = Sky(12);
			CloudLayerCLR layer = Layer(atm, CloudLayerCLR.CloudTypes.CUMULUS_CONGESTUS, false);
			layer.Alpha = 0.5;
			// A projection and depth range are set before SunOcclusion is asked for.
			atm.SetProjectionMatrix(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, -1, -1, 0, 0, -0.2, 0 });
			atm.SetDepthRange(0, 1);
			Assert.Equal(0f, atm.SunOcclusion());
			atm.Conditions.AddCloudLayer(layer);
			// Once the layer with alpha 0.5 is added, the sun seen through it is half covered.
			Assert.Equal(0.5f, atm.SunOcclusion());
			atm.SetCameraMatrix(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, -50000, 0, 0, 1 });
			Assert.Equal(0f, atm.SunOcclusion());	// the observer has moved 50 km east
			for (int i = 0; i < 3; i++)
			{
				// Each frame calls DrawSky and then DrawObjects, with a 20 ms pause between
				// frames.
				atm.DrawSky(true, false);
				atm.DrawObjects();
				Thread.Sleep(20);
			}
			double rate = atm.FrameRate;
			Assert.InRange(rate, 0.5, 55);	// two gaps of at least 20 ms: at most 50 frames a second
			// While the device is lost DrawSky leaves the frame rate unchanged. After reset it
			// counts frames again.
			atm.D3D9DeviceLost();
			atm.DrawSky(true, false);
			Assert.Equal(rate, atm.FrameRate);
			atm.D3D9DeviceReset();
			atm.DrawSky(true, false);
			Assert.NotEqual(rate, atm.FrameRate);
			float[] yUp = Sun(atm);
			// With z as up, the sun's former y component must now be its z component.
			atm.SetUpVector(0, 0, 1);
			atm.SetRightVector(1, 0, 0);
			Assert.Equal(yUp[1], Sun(atm)[2], 1e-5f);
			atm.Free();
		}

		[Fact]
		public void A12_RenderOptionsAndLightingRecompute()
		{
			AtmosphereCLR atm = Sky(12);
			Color clear = atm.SunColor;
			// A higher turbidity leaves the sun colour unchanged until a recompute, after which
			// the blue channel drops.
			atm.Conditions.Turbidity = 10;
			Assert.Equal(clear, atm.SunColor);
			atm.ForceLightingRecompute();
			Assert.True(atm.SunColor.B < clear.B);
			atm.Gamma = 2.2;
			atm.InfraRedMode = true;
			atm.FarCulling = false;
			atm.LensFlare = true;
			atm.HDR = true;
			atm.UnitScale = 0.3048;
			// Each render option reads back the value just set.
			Assert.Equal((2.2, true, false, true, true, 0.3048), (atm.Gamma, atm.InfraRedMode, atm.FarCulling, atm.LensFlare, atm.HDR, atm.UnitScale));
			atm.Free();
		}

		[Fact]
		public void ShadowMapsStayOffOnALayerTypeWithoutThem()
		{
			AtmosphereCLR atm = Sky(12);
			// A stratus layer refuses shadow maps, so the flag stays false and binding fails.
			CloudLayerCLR layer = Layer(atm, CloudLayerCLR.CloudTypes.STRATUS, false);
			layer.ShadowMaps = true;
			Assert.False(layer.ShadowMaps);
			Assert.False(layer.BindShadowMap(0, new double[16]));
			atm.Free();
		}

		/// <summary>
		/// Cumulonimbus without a listener strikes but reports nothing, and stratus with a listener
		/// never strikes.
		/// </summary>
		[Theory]
		[InlineData(CloudLayerCLR.CloudTypes.CUMULONIMBUS_CAPPILATUS, false, true)]
		[InlineData(CloudLayerCLR.CloudTypes.STRATUS, true, false)]
		public void LightningNeedsAListenerAndALayerTypeThatMakesIt(CloudLayerCLR.CloudTypes type, bool listen, bool strikes)
		{
			AtmosphereCLR atm = Sky(12);
			CloudLayerCLR layer = Layer(atm, type, listen);
			double x, y, z;
			Assert.Equal(strikes, layer.ForceLightning());
			Assert.False(layer.CheckLightning(out x, out y, out z));
			atm.Free();
		}
	}
}
