using System;
using System.Drawing;
using System.Globalization;
using SilverLiningCLR;

namespace SilverLiningExample
{
	public static class Program
	{
		// e.g. dotnet run --project SilverLiningCLR/Example -- /tmp 47.6 -122.3 2024-06-21 12:00 PST dst
		public static int Main(string[] args)
		{
			if (args.Length < 6)
			{
				Console.WriteLine("usage: Example <resource folder> <latitude> <longitude> <yyyy-mm-dd> <hh:mm> <zone, e.g. PST or GMT> [dst]");
				return 2;
			}
			CultureInfo inv = CultureInfo.InvariantCulture;
			double lat = double.Parse(args[1], inv);
			double lon = double.Parse(args[2], inv);
			DateTime when = DateTime.ParseExact(args[3] + " " + args[4], "yyyy-MM-dd HH:mm", inv);
			AtmosphericConditionsCLR.TimeZones zone = Enum.Parse<AtmosphericConditionsCLR.TimeZones>(args[5], true);
			bool dst = args.Length > 6 && args[6] == "dst";

			AtmosphereCLR atm = new AtmosphereCLR("Example company", "no licence key");
			AtmosphereCLR.InitializeErrors err = atm.Initialize(AtmosphereCLR.Renderer.OPENGL, args[0], true, IntPtr.Zero);
			if (err != AtmosphereCLR.InitializeErrors.E_NOERROR)
			{
				Console.WriteLine("Initialize: " + err);
				atm.Free();
				return 1;
			}
			atm.Conditions.Location(lat, lon);
			atm.Conditions.LocalTime(when.Year, when.Month, when.Day, when.Hour, when.Minute, 0, dst, zone);
			atm.Conditions.SetFog(0.0002, Color.LightGray);
			int wind = atm.Conditions.SetWind(0, 3000, 12, 270);

			CloudLayerCLR layer = new CloudLayerCLR(CloudLayerCLR.CloudTypes.CUMULUS_CONGESTUS, true, atm.Atmosphere);
			layer.BaseAltitude = 1500;
			layer.Thickness = 2000;
			layer.BaseWidth = 10000;
			layer.BaseLength = 10000;
			layer.Density = 1.0;
			layer.SeedClouds(atm);
			atm.Conditions.AddCloudLayer(layer);
			atm.UpdateEphemeris();

			float x, y, z;
			atm.SunPosition(out x, out y, out z);
			Console.WriteLine(string.Format(inv, "sun direction  {0,7:F3} {1,7:F3} {2,7:F3}  colour {3}", x, y, z, Rgb(atm.SunColor)));
			atm.MoonPosition(out x, out y, out z);
			Console.WriteLine(string.Format(inv, "moon direction {0,7:F3} {1,7:F3} {2,7:F3}  colour {3}", x, y, z, Rgb(atm.MoonColor)));
			Console.WriteLine("ambient " + Rgb(atm.AmbientColor) + "  horizon (south) " + Rgb(atm.HorizonColor(180, 0)));
			float density;
			Color hue;
			atm.FogSettings(out density, out hue);
			Console.WriteLine(string.Format(inv, "fog {0} density {1} colour {2}", atm.FogEnabled, density, Rgb(hue)));
			double speed, heading;
			atm.Conditions.GetWind(out speed, out heading, 1000);
			Console.WriteLine(string.Format(inv, "wind at 1000 m: {0} m/s from {1} degrees", speed, heading));
			Console.WriteLine("inside a cloud at 2000 m over the layer: " + layer.IsInsideCloud(0, 2000, 0));
			Console.WriteLine("inside a cloud at 9000 m over the layer: " + layer.IsInsideCloud(0, 9000, 0));

			atm.DrawSky(true, false);
			atm.DrawObjects();
			Console.WriteLine(string.Format(inv, "frame drawn, sun occlusion {0:F2}", atm.SunOcclusion()));

			atm.Conditions.RemoveWind(wind);
			atm.Conditions.RemoveCloudLayer(layer);
			atm.Free();
			return 0;
		}

		private static string Rgb(Color c)
		{
			return "(" + c.R + ", " + c.G + ", " + c.B + ")";
		}
	}
}
