/*
 * Holds one cloud's data: position, parent layer, descriptor, a ulong id, and the GameObject that
 * draws it. It also stores point and voxel data, the texture atlas index and the start color.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// ICloud.cs - Holds information about a cloud
	/// </summary>
	public interface ICloud
	{
		Vector3 Position { get; set; }
		ICloudLayer ParentCloudLayer { get; set; }
		ICloudDescriptor CloudDescriptor { get; }
		ulong UID { get; }
		GameObject GameObject { get; set; }

		bool IsPrecipitating { get; set; }
		bool IsStatic { get; set; }
		float[] Points { get; set; }
		Vector3[] VoxelPoints { get; set; }
		int TextureAtlas { get; set; }
		Color StartingColor { get; set; }

		void initialize();
		/// <summary>
		/// The generator is passed by ref, as in
		/// ICloudParticleSystemGenerator.generateCloudParticleSystem.
		/// </summary>
		void update(ref ICloudParticleSystemGenerator generator);

		void destroyCloud();
		void setParentage();
	}
}
