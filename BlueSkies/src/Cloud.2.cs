/*
 * Lists the cloud kinds and the contract for building a particle system from a cloud's points. The
 * values count up from 0, so NO_CLOUD_TYPE, the last one, is 7. The generator either fills an
 * ICloud or GameObject it is given, or returns a new object.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// Cloud types
	/// </summary>
	public enum CloudType : int
	{
		CUMULUS_CONGESTUS = 0,
		CUMULUS_MEDIOCRIS,
		CUMULONIMBUS,
		STRATOCUMULUS,
		STRATUS,
		CIRRUS,
		VOLUMETRIC_FOG,
		NO_CLOUD_TYPE
	}

	public interface ICloudParticleSystemGenerator
	{
		void initialize(string particlePrefab, bool randomizeRotation = true);
		void generateCloudParticleSystem(ref ICloud cloud, Vector3[] points);
		void generateCloudParticleSystem(ref GameObject obj, Vector3[] points, uint type, float particleSize);
		GameObject generateCloudParticleSystem(Vector3[] points, float particleSize);
		bool populateCloudParticleSystem(ref GameObject obj, Vector3[] points, uint type);
	}

} //End of namespace BlueSkies
