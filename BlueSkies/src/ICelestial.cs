/*
 * Common contract for a sky body that has a settable color and size, a read-only position,
 * initialization from a prefab, and a per-frame update.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// ICelestial
	/// </summary>
	public interface ICelestial
	{
		#region Interface

		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		/// <value>The color.</value>
		Color Color { get; set; }

		float Size { get; set; }

		Vector3 Position { get; }

		/// <summary>
		/// Initializes the celestial.
		/// </summary>
		/// <param name="prefab">Prefab.</param>
		bool initialize(string prefab);

		/// <summary>
		/// Update the celestial.
		/// </summary>
		void update();

		#endregion Interface
	}//end of class ICelestial
}
