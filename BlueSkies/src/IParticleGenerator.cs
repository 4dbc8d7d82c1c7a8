/*
 * Declares three particle-generator contracts. IParticleSystemGenerator is public.
 */
using UnityEngine;

namespace BlueSkies
{
	public interface IParticleSystemGenerator
	{
		void initialize(string particlePrefab, bool randomizeRotation = true);
		void generateParticleSystem(ref ICloud cloud, Vector3[] points);
		void generateParticleSystem(ref GameObject obj, Vector3[] points, uint type, float particleSize);
		GameObject generateParticleSystem(Vector3[] points, float particleSize);
	}

	/// <summary>
	/// Same members as ICloudParticleSystemGenerator, but the first generate method takes the
	/// concrete Cloud by ref instead of ICloud.
	/// </summary>
	internal interface ICloudParticleGenerator
	{
		void initialize(string particlePrefab, bool randomizeRotation = true);
		void generateCloudParticleSystem(ref Cloud cloud, Vector3[] points);
		void generateCloudParticleSystem(ref GameObject obj, Vector3[] points, uint type, float particleSize);
		GameObject generateCloudParticleSystem(Vector3[] points, float particleSize);
		bool populateCloudParticleSystem(ref GameObject obj, Vector3[] points, uint type);
	}

	/// <summary>
	/// Same signatures as IParticleSystemGenerator, but visible only inside this assembly.
	/// </summary>
	internal interface IParticleGenerator
	{
		void initialize(string particlePrefab, bool randomizeRotation = true);
		void generateParticleSystem(ref ICloud cloud, Vector3[] points);
		void generateParticleSystem(ref GameObject obj, Vector3[] points, uint type, float particleSize);
		GameObject generateParticleSystem(Vector3[] points, float particleSize);
	}
}
