/*
 * Contract for the star field: prefab initialize, an update that takes a refresh rate, and a
 * switch to turn it on or off.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// IStars
	/// </summary>
	public interface IStars
	{
		#region Interface

		/// <summary>
		/// Initialize the specified prefab.
		/// </summary>
		/// <param name="prefab">Prefab.</param>
		bool initialize(string prefab);

		/// <summary>
		/// Update the specified refreshRate.
		/// </summary>
		/// <param name="refreshRate">Refresh rate.</param>
		void update(float refreshRate);

		/// <summary>
		/// Takes the new state as a bool instead of having separate on and off methods.
		/// </summary>
		void enable(bool enabled);

		#endregion Interface
	}//end of class IStars
}
