/*
 * Checks the BlueSkies clock's range checks, roll-over, equality and epoch count, then how scene
 * settings decide licence reading, precipitation, cloud hiding, ageing, wind volumes, sun shafts
 * and the sun's look. Most tests load a Scene from "field=value" strings, add clouds through the
 * shared managers, step a number of frames and then compare public state or fields read by name.
 * The statically imported JobTests members supply the helpers used here, so each test starts from
 * a freshly loaded scene.
 */
using System;
using System.IO;
using BlueSkies;
using Start;
using UnityEngine;
using Xunit;
using static BlueSkiesTests.JobTests;

namespace BlueSkiesTests
{
	/// <summary>
	/// The rules and branches the B jobs rest on.
	/// </summary>
	public class RuleTests
	{
		/// <summary>
		/// Every false row breaks one range: month 0 or 13, day 0 or 32, a day past the month's
		/// end, or year 0. The leap-day row is the only one accepted.
		/// </summary>
		[Theory]
		[InlineData(2011, 0, 1, false)]
		[InlineData(2011, 13, 1, false)]
		[InlineData(2011, 1, 0, false)]
		[InlineData(2011, 1, 32, false)]
		[InlineData(2011, 2, 31, false)]
		[InlineData(0, 1, 1, false)]
		[InlineData(2012, 2, 29, true)]
		public void ClockDateRangeCheckKeepsTheOldDate(int year, int month, int day, bool valid)
		{
			BlueSkiesTime time = new BlueSkiesTime();
			// A known earlier date lets a rejected call be detected by all three fields staying at
			// 2000, 5, 5.
			time.setDate(2000, 5, 5);

			Assert.Equal(valid, time.setDate(year, month, day));
			Assert.Equal(valid ? (year, month, day) : (2000, 5, 5), (time.getYear(), time.getMonth(), time.getDay()));
		}

		/// <summary>
		/// Hour 24, minute 60, seconds 60 and any negative value are rejected, while 23:59:59.9 is
		/// the highest time accepted.
		/// </summary>
		[Theory]
		[InlineData(24, 0, 0.0, false)]
		[InlineData(-1, 0, 0.0, false)]
		[InlineData(0, 60, 0.0, false)]
		[InlineData(0, 0, 60.0, false)]
		[InlineData(0, 0, -0.5, false)]
		[InlineData(23, 59, 59.9, true)]
		public void ClockTimeRangeCheckKeepsZoneAndTime(int hour, int minute, double seconds, bool valid)
		{
			BlueSkiesTime time = new BlueSkiesTime();
			// The zone and daylight flag differ from the new call's 5 and false, so a rejected
			// call that still wrote either of them would show.
			time.setTime(1, 2, 3, -8, true);

			Assert.Equal(valid, time.setTime(hour, minute, seconds, 5, false));
			// On failure all five values, the zone and daylight flag included, must still be the
			// ones set before.
			Assert.Equal(valid ? (hour, minute, seconds, 5.0, false) : (1, 2, 3.0, -8.0, true),
				(time.getHour(), time.getMinute(), time.getSeconds(), time.getTimeZone(), time.isDaylightSavingsTime()));
		}

		[Fact]
		public void ClockRollsOverAndComparesEveryField()
		{
			BlueSkiesTime time = new BlueSkiesTime();
			time.setDate(2011, 12, 31);
			time.setTime(23, 59, 59.5, 0, false);
			// The copy must agree through ==, Equals and GetHashCode, so all three equality paths
			// cover the same fields.
			BlueSkiesTime copy = new BlueSkiesTime(time);
			Assert.True(copy == time && copy.Equals(time) && copy.GetHashCode() == time.GetHashCode());

			// One second from 23:59:59.5 on the year's last day carries through minute, hour, day,
			// month and year, landing on day 1 of month 1 of the next year at 00:00:00.5.
			time.addSeconds(1);

			Assert.Equal((2012, 1, 1, 0, 0), (time.getYear(), time.getMonth(), time.getDay(), time.getHour(), time.getMinute()));
			// Seconds are a double, so they are compared within 1e-6 rather than exactly.
			Assert.Equal(0.5, time.getSeconds(), 1e-6);
			Assert.True(copy != time);
			// Stepping back one second must undo the carry exactly, or the copy would stay
			// unequal.
			time.addSeconds(-1);
			Assert.True(copy == time);
			// Only the daylight flag now differs, so inequality here shows that equality also
			// compares that flag.
			copy.setTime(23, 59, 59.5, 0, true);
			Assert.False(copy == time);
		}

		[Fact]
		public void EpochCenturiesCountFromNoonOfTheFirstOf2000()
		{
			BlueSkiesTime time = new BlueSkiesTime();
			time.setDate(2000, 1, 1);
			// At 05:00 in zone -8 with daylight time, 5 + 8 - 1 gives 12:00 GMT, which with false
			// must count as zero centuries.
			time.setTime(5, 0, 0, -8, true);
			Assert.Equal(0.0, time.GetEpoch2000Centuries(false), 1e-12);
			// The true variant is 64 seconds later, expressed as 64 / 86400 days and then divided
			// by 36525 days per century.
			Assert.Equal(64.0 / 86400 / 36525, time.GetEpoch2000Centuries(true), 1e-12);

			time.setDate(2100, 1, 1);
			// The same clock time a hundred years on is 36525 days later, which is exactly 1.0
			// century.
			Assert.Equal(1.0, time.GetEpoch2000Centuries(false), 1e-12);
		}

		/// <summary>
		/// Each '|' becomes a line break in license.txt. A repeated Name keeps the last value, the
		/// colon-less row yields "ameAnn", the line holding both labels fills only the SilverLining
		/// key, and a null row writes no file, leaving every value empty.
		/// </summary>
		[Theory]
		[InlineData("Name: Ann|SilverLining: K1|LorvaRel: K2", "Ann", "K1", "K2")]
		[InlineData("Name: Ann|Name: Bob", "Bob", "", "")]
		[InlineData("NameAnn", "ameAnn", "", "")]
		[InlineData("SilverLining LorvaRel: K3", "", "K3", "")]
		[InlineData(null, "", "", "")]
		public void LicenceFileLines(string lines, string name, string key, string agileKey)
		{
			// A fresh GUID folder gives each row its own license.txt, so rows never read one
			// another's file.
			string folder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid());
			Directory.CreateDirectory(folder);
			if (lines != null)
			{
				File.WriteAllText(Path.Combine(folder, "license.txt"), lines.Replace('|', '\n'));
			}
			try
			{
				// Pointing the resource path at the folder makes the scene read this licence file.
				// Initialization is then expected to fail, with an error that quotes the name in
				// single quotes.
				Scene.Load("_resourcePath=" + folder);

				Assert.Equal((name, key, agileKey), (Field<string>(M.SilverLining, "_userName"), Field<string>(M.SilverLining, "_licenseKey"), Field<string>(M.SilverLining, "_agileLicenseKey")));
				Assert.Contains("'" + name + "'", M.SilverLining.getLastError());
				Assert.False(M.SilverLining.isInitialized());
			}
			finally
			{
				// The recursive delete runs in finally, so the folder also goes away when an
				// assertion fails.
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// A camera system emits only when precipitation is on and the type names it, and NONE
		/// emits nothing. Fog follows the on flag alone, and its density is 0.05 only for rain.
		/// </summary>
		[Theory]
		[InlineData(false, "RAIN", false, false, false)]
		[InlineData(true, "NONE", false, false, false)]
		[InlineData(true, "RAIN", true, false, false)]
		[InlineData(true, "SNOW", false, true, false)]
		[InlineData(true, "SLEET", false, false, true)]
		public void PrecipitationTypeChoosesTheSystem(bool has, string type, bool rain, bool snow, bool sleet)
		{
			Scene scene = Scene.Load("_hasPrecipitation=" + has, "_precipitationType=" + type, "_intensity=15", "_allowPrecipitationFog=true");
			// A cumulus 1000 up at the origin puts the camera under a cloud, which the camera
			// systems need before they emit.
			Cumulus(new Vector3(0, 1000, 0));
			scene.Step(1);

			Assert.Equal((rain, snow, sleet), (Emitting("_cameraRain"), Emitting("_cameraSnow"), Emitting("_cameraSleet")));
			Assert.Equal(has, RenderSettings.fog);
			Assert.Equal(rain ? 0.05f : 0.0f, RenderSettings.fogDensity, 1e-4f);
		}

		private static bool Emitting(string system)
		{
			// The enabled flag of the named camera system's inner ParticleSystem is what the
			// assertions compare.
			return Field<ParticleSystem>(Field<object>(M.PrecipitationManager, system), "_particleSystem").emission.enabled;
		}

		/// <summary>
		/// At x 900 the camera is still under the cloud, so rain must fall at an effective
		/// intensity of 6. At x 1100 it is past the edge and rain stops.
		/// </summary>
		[Theory]
		[InlineData(900.0f, 6.0f)]
		[InlineData(1100.0f, 0.0f)]
		public void RainFadesTowardTheCloudsEdge(float x, float intensity)
		{
			Scene scene = Scene.Load("_hasPrecipitation=true", "_precipitationType=RAIN", "_intensity=15");
			ICloud cloud = M.CloudManager.getCloud(Cumulus(new Vector3(0, 1000, 0)));
			cloud.Position = new Vector3(x, 1000, -10);
			scene.Step(1);

			bool under = M.CloudManager.isUnderCloud(scene.MainCamera.transform.position, cloud);
			Assert.Equal(x <= 1000, under);
			ParticleSystem rain = Field<ParticleSystem>(Field<object>(M.PrecipitationManager, "_cameraRain"), "_particleSystem");
			Assert.Equal(under, rain.emission.enabled);
			if (under)
			{
				// With intensity 6 the rate is Lerp(5000, 30000, 6 / 30) = 5000 + 25000 * 0.2 =
				// 10000, allowed to be off by 1.
				Assert.Equal(Mathf.Lerp(5000, 30000, intensity / 30), rain.emission.rate.constantMax, 1.0f);
			}
		}

		/// <summary>
		/// A cloud below ground (y -500) or far beyond the camera (z 200000) must end up hidden,
		/// while one at z 3000 stays drawn.
		/// </summary>
		[Theory]
		[InlineData(0, 1000, 3000, true)]
		[InlineData(0, -500, 3000, false)]
		[InlineData(0, 1000, 200000, false)]
		public void CloudsBelowGroundOrPastTheFarClipAreHidden(float x, float y, float z, bool visible)
		{
			Scene scene = Scene.Load();
			ICloud cloud = M.CloudManager.getCloud(Cumulus(new Vector3(x, y, z)));
			scene.Step(20);
			// After the first 20 frames every renderer is still on, so the check after 10 more
			// frames shows only the hiding decision.
			Assert.True(cloud.GameObject.GetComponent<Renderer>().enabled);

			scene.Step(10);

			Assert.Equal(visible, cloud.GameObject.GetComponent<Renderer>().enabled);
		}

		[Fact]
		public void CloudStretchedToTheHorizonSinksWithDistance()
		{
			Scene scene = Scene.Load();
			// The final true marks the cloud as stretched to the horizon. Placed 8000 up and 25000
			// away, it must be pulled down to within 300 of the ground after one frame.
			ulong uid = M.CloudManager.addCloud(new CloudDescriptor(1, 100, new Vector3(1000, 200, 1000), new Vector3(0, 8000, 25000), true));
			scene.Step(1);

			ICloud cloud = M.CloudManager.getCloud(uid);
			Assert.InRange(cloud.Position.y, -300.0f, 300.0f);
		}

		[Fact]
		public void AgingCloudShrinksItsPuffs()
		{
			// Time runs 300 times fast and the cloud lives 600 seconds. Its first puff is expected
			// at size 50 after 50 frames and at 0 after 110 frames, against a descriptor size of
			// 100.
			Scene scene = Scene.Load("_advanceTime=true", "_advanceTimeRate=300", "_lightingRefreshRate=0.001");
			CloudDescriptor descriptor = new CloudDescriptor(0, 100, new Vector3(2000, 400, 2000), new Vector3(0, 1000, 3000), false);
			descriptor.IsAging = true;
			descriptor.Lifetime = 600;
			ICloud cloud = M.CloudManager.getCloud(M.CloudManager.addCloud(descriptor));

			scene.Step(50);
			Assert.Equal(50.0f, Particles(cloud.GameObject)[0].startSize, 0.1f);
			scene.Step(60);
			Assert.Equal(0.0f, Particles(cloud.GameObject)[0].startSize);
		}

		/// <summary>
		/// Height 3000 in 0..3000 is held, so the top bound is inclusive. 3001 lies above it and
		/// 1000 lies below a volume starting at 1500.
		/// </summary>
		[Theory]
		[InlineData(0, 3000, 3000, true)]
		[InlineData(0, 3000, 3001, false)]
		[InlineData(1500, 3000, 1000, false)]
		public void WindVolumeHoldsCloudsByHeight(float min, float max, float height, bool holds)
		{
			Scene.Load();
			ICloud cloud = M.CloudManager.getCloud(Cumulus(new Vector3(0, height, 0)));

			Assert.Equal(holds, new WindVolume(min, max, 10, 0).contains(cloud));
		}

		[Fact]
		public void WindVolumeHoldsALayerThatReachesIntoIt()
		{
			Scene.Load();
			// Each contains call on the layer's child also sets the layer's IsWindMoving to that
			// call's answer, so the flag follows the last volume tested: 0..2000 misses, 0..3000
			// holds and 0..100 misses.
			ICloudLayer layer = M.CloudManager.getCloudLayer(M.CloudManager.addCloudLayer(new CloudLayerDescriptor(1, 100, 0.5f, false, false, new Vector3(4000, 500, 4000), new Vector3(0, 3300, 0))));
			ICloud child = layer.getCloudsInLayer()[0];

			Assert.False(new WindVolume(0, 2000, 10, 0).contains(child));
			Assert.False(layer.IsWindMoving);
			Assert.True(new WindVolume(0, 3000, 10, 0).contains(child));
			Assert.True(layer.IsWindMoving);
			Assert.False(new WindVolume(0, 100, 10, 0).contains(child));
			Assert.False(layer.IsWindMoving);
		}

		[Fact]
		public void SunShaftsWithAMissingShaderPassTheImageThrough()
		{
			Scene scene = Scene.Load("_hasSunShafts=true");
			// A null second shader leaves the effect without its material.
			M.SunShafts.initializeShaders(M._simpleClearShader, null);
			scene.Step(1);

			// The component turns itself off and keeps no material, so frames pass through
			// unchanged.
			Assert.False(M.SunShafts.enabled);
			Assert.Null(Field<Material>(M.SunShafts, "_sunShaftsMaterial"));
		}

		[Fact]
		public void SunBehindTheCameraGivesNoShafts()
		{
			Scene scene = Scene.Load("_hasSunShafts=true", "_month=6", "_day=21", "_hour=12");
			// The camera looks along +z while the sun is at its high noon position, so the sun's
			// screen position ends up behind the view (z below 0) and its shaft colour is zero.
			scene.MainCamera.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1), Vector3.up);
			scene.Step(2);

			Material material = Field<Material>(M.SunShafts, "_sunShaftsMaterial");
			Assert.True(material.GetVector("_SunPosition").z < 0);
			Assert.Equal(Vector4.zero, material.GetVector("_SunColor"));
		}

		[Theory]
		[InlineData(12, true)]
		[InlineData(0, false)]
		public void SunFallsBackToAFixedColourWhenTheModelsIsClipped(int hour, bool lit)
		{
			Scene scene = Scene.Load("_hour=" + hour);
			scene.Step(1);

			Color colour;
			M.SilverLining.getSunColor(out colour);
			// At noon the sun sprite takes the model's sun colour converted to Color32. At
			// midnight it falls back to a fixed colour and the sunlight is switched off.
			Color32 expected = lit ? (Color32)colour : new Color32(0x68, 0x42, 0x1a, 0xff);
			Assert.Equal(expected, Particles(GameObject.Find("Sun"))[0].startColor);
			Assert.Equal(lit, scene.Sunlight.GetComponent<Light>().enabled);
		}

		[Theory]
		[InlineData("1000", 220.0f)]
		[InlineData("2000", 210.0f)]
		public void SunLowInTheWestGrowsWithTheIllusion(string rate, float size)
		{
			// From 15:00, 45 frames at either rate leave the sun setting. The illusion size
			// depends on the rate: 220 at 1000 and 210 at 2000, each within 0.01.
			Scene scene = Scene.Load("_moonIllusion=true", "_advanceTimeRate=" + rate, "_hour=15");
			scene.Step(45);

			Assert.False(M.Atmosphere.isSunRising());
			Assert.Equal(size, Particles(GameObject.Find("Sun"))[0].startSize, 0.01f);
		}

		[Fact]
		public void NonPositiveLightingRefreshRateBecomesOneSecond()
		{
			// A refresh rate of 0 is replaced by 1 second after the first frame.
			Scene scene = Scene.Load("_lightingRefreshRate=0");
			scene.Step(1);

			Assert.Equal(1.0f, M._lightingRefreshRate);
		}

		[Fact]
		public void SkyModelRefusesADescriptorWithoutAPuffSize()
		{
			Scene.Load();
			Vector3 size = new Vector3(1000, 300, 1000);
			// The licence error left by loading is kept, so a changed message shows that the bad
			// descriptor set its own error.
			string licenceError = M.SilverLining.getLastError();

			// A puff size of 0 makes both adds return uid 0 and leaves both managed counts at
			// zero.
			Assert.Equal(0ul, M.CloudManager.addCloud(new CloudDescriptor(1, 0, size, Vector3.zero, false)));
			Assert.NotEqual(licenceError, M.SilverLining.getLastError());
			Assert.Equal(0ul, M.CloudManager.addCloudLayer(new CloudLayerDescriptor(1, 0, 0.5f, false, false, size, Vector3.zero)));
			Assert.Equal((0u, 0u), (M.CloudManager.getSizeOfManagedClouds(), M.CloudManager.getSizeOfManagedLayers()));
		}
	}
}
