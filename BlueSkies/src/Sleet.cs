using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// Implementation of the interface for sleet.
	/// </summary>
	public class Sleet : Precipitation
	{
		public Sleet () : base("Prefabs/PrecipitationSleet_OverCamera")
		{
			_lowParticleSize = 1f;
			_highParticleSize = 2f;
			_lowStartSpeed = -75f;
			_highStartSpeed = -700f;
			_lowEmissionRate = 5000;
			_highEmissionRate = 35000;
		}		
	}
}
