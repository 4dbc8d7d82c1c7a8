using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// Implementation of the IPrecipitation interface for snow.
	/// </summary>
	public class Snow : Precipitation
	{
		public Snow () : base("Prefabs/PrecipitationSnow_OverCamera")
		{
			_lowParticleSize = 0.5f;
			_highParticleSize = 2f;
			_lowStartSpeed = -50f;
			_highStartSpeed = -700f;
			_lowEmissionRate = 2000;
			_highEmissionRate = 35000;
		}
	}
}
