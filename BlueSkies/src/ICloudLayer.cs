/*
 * A cloud layer with its own GameObject, descriptor, position and ulong id. It holds a list of
 * clouds, supports adding clouds and destroying the layer, and updates per frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// ICloudLayer.cs - Defines the interface for a cloud layer
	/// </summary>
	public interface ICloudLayer
	{
		GameObject getLayerObject();

		ICloudLayerDescriptor getLayerDescriptor();

		Vector3 getLayerPosition();

		ulong getUID();

		List<ICloud> getCloudsInLayer();

		void destroyLayer();

		void addCloud(ICloud cloud);

		void update();

		bool IsWindMoving { get; set; }
	}
}
