/*
 * Contract for the moon: prefab initialize, per-frame update, color and position.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// IMoon
	/// </summary>
	public interface IMoon
	{
		#region Interface

		bool initialize(string prefab);

		void update();

		Color Color { get; set; }

		Vector3 Position { get; }

		#endregion Interface
	}//end of class IMoon
}
