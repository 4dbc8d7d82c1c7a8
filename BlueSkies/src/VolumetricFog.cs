using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// Represents a VolumetricFog in the Simulation
	/// </summary>
	public class VolumetricFog : Cloud
	{
		public VolumetricFog()
		{
			
		}
		
		public VolumetricFog(ICloudDescriptor descriptor, ulong uid) : base(descriptor, uid)
		{
			
		}
	}
}
