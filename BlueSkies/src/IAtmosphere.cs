/*
 * Gives the atmosphere's sun, moon and ambient colors, their positions, and the ISun it holds.
 * initialize and update each take an IBlueSkiesTime, and update also takes a refresh rate. The
 * query methods report where the sun and moon are against the horizon.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// IAtmosphere
	/// </summary>
	public interface IAtmosphere
	{
		#region Color Interface

		/// <summary>
		/// Gets the color of the sun.
		/// </summary>
		/// <value>The color of the sun.</value>
		Color SunColor { get; }

		/// <summary>
		/// Gets the color of the moon.
		/// </summary>
		/// <value>The color of the moon.</value>
		Color MoonColor { get; }

		/// <summary>
		/// Gets the color of the ambient.
		/// </summary>
		/// <value>The color of the ambient.</value>
		Color AmbientColor { get; }

		#endregion Color Interface

		#region Position Interface

		/// <summary>
		/// Returns the position of the sun
		/// </summary>
		/// <value>The sun position.</value>
		Vector3 SunPosition { get; }

		/// <summary>
		/// Returns the position of the moon
		/// </summary>
		/// <value>The moon position.</value>
		Vector3 MoonPosition { get; }

		#endregion Position Interface

		/// <summary>
		/// Returns the ISun interface.
		/// </summary>
		/// <value>The get sun.</value>
		ISun getSun { get; }

		#region Atmosphere Interface

		/// <summary>
		/// Initialize the atmosphere.
		/// </summary>
		/// <param name="time">Time.</param>
		void initialize(IBlueSkiesTime time);

		/// <summary>
		/// Update the atmosphere.
		/// </summary>
		/// <param name="time">Time.</param>
		/// <param name="refreshRate">Refresh rate.</param>
		void update(IBlueSkiesTime time, float refreshRate);

		bool isSunBelowHorizon();
		bool isMoonBelowHorizon();
		/// <summary>
		/// Sun relies on this: while rising its size shrinks back toward the base, and while not
		/// rising it grows and may take the fallback color.
		/// </summary>
		bool isSunRising();
		bool isMoonRising();

		Color getSunOrMoonColor();
		#endregion
	}//end of class IAtmosphere
}
