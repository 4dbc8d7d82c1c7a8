/*
 * The host: loads the scene with the name=value settings given after the number of frames, plays
 * the frames and prints a status line every StatusEvery frames.
 * Example: dotnet run --project start -- 300 _advanceTime=true _advanceTimeRate=3600
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Start
{
	public static class Program
	{
		private const int StatusEvery = 30;

		public static int Main(string[] args)
		{
			int frames = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 300;
			string[] settings = args.Length > 1 ? args[1..] : new string[0];

			Scene scene = Scene.Load(settings);
			for (int frame = 1; frame <= frames; ++frame)
			{
				scene.Step(1);
				if (frame % StatusEvery == 0 || frame == frames)
				{
					Console.WriteLine(status(scene, frame));
				}
			}
			return 0;
		}

		private static string status(Scene scene, int frame)
		{
			BlueSkies.BlueSkiesManager manager = scene.Manager;
			Vector3 sun = manager.SilverLining.getSunDirection();
			Color colour = manager.Atmosphere.SunColor;
			return string.Format(CultureInfo.InvariantCulture,
				"frame {0,5}  {1:D4}-{2:D2}-{3:D2} {4:D2}:{5:D2}:{6:00.0}  sun ({7:F3}, {8:F3}, {9:F3}) colour ({10:F3}, {11:F3}, {12:F3})  clouds {13}  voxels {14}",
				frame, manager._year, manager._month, manager._day, manager._hour, manager._minute, manager._seconds,
				sun.x, sun.y, sun.z, colour.r, colour.g, colour.b,
				manager.CloudManager.getSizeOfManagedClouds(), scene.VoxelCubeManager.getNumberOfVoxels());
		}
	}
}
