using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// ISun
	/// </summary>
	public interface ISun
	{
		#region Interface

		/// <summary>
		/// Initializes the celestial.
		/// </summary>
		bool initialize(string prefab);

		/// <summary>
		/// Update the celestial.
		/// </summary>
		void update();

		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		/// <value>The color.</value>
		Color Color { get; set; }

		/// <summary>
		/// Gets the position.
		/// </summary>
		/// <value>The position.</value>
		Vector3 Position { get; }

		/// <summary>
		/// Gets or sets the sun direction vector.
		/// </summary>
		/// <value>The sun direction.</value>
		Vector3 SunDirection { get; set; }

		/// <summary>
		/// Gets or sets the sun angle.
		/// </summary>
		/// <value>The sun angle.</value>
		float SunAngle { get; set; }

		/// <summary>
		/// Gets or sets the start of the sun set angle.
		/// </summary>
		/// <value>The start of the sun set angle.</value>
		float SunSetStartAngle { get; set; }

		/// <summary>
		/// Gets or sets the end of the sun set angle.
		/// </summary>
		/// <value>The end of the sun set angle.</value>
		float SunSetStopAngle { get; set; }

		#endregion Interface
	}//end of class ISun
}
