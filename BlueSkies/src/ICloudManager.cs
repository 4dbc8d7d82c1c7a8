/*
 * Manages clouds and layers by the ulong ids returned from the add methods. Those ids are later
 * used to get or remove items, which return false when they fail. It also answers whether a
 * position lies under a cloud, and gives the parent GameObjects for stratus, cumulus and cirrus
 * clouds.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// ICloudManager.cs - Defines the interface for the cloud manager
	/// </summary>
	public interface ICloudManager
	{
		#region Public Methods
		void initialize();

		ulong addCloud(ICloudDescriptor descriptor);

		/// <summary>
		/// Takes ready-made points, a texture atlas index and a start color, unlike the
		/// descriptor-only overload above.
		/// </summary>
		ulong addCloud(ICloudDescriptor descriptor, Vector3[] points, int textureAtlas, Color startingColor);

		ulong addCloudLayer(ICloudLayerDescriptor descriptor);

		bool removeCloud(ulong uid);

		bool removeCloudLayer(ulong uid);

		void update();

		ICloud getCloud(ulong uid);

		ICloudLayer getCloudLayer(ulong uid);

		uint getSizeOfManagedClouds();

		uint getSizeOfManagedLayers();

		bool isUnderPreciptitatingCloud(Vector3 position, ref ICloud _currentCloud);

		bool isUnderCloud(Vector3 position, ICloud cloud);

		GameObject getStratusParent();
		GameObject getCumulusParent();
		GameObject getCirrusParent();
		#endregion Public Methods
	}
}
