using System;
using System.Collections.Generic;
using UnityEngine;
using BlueSkies;

public class PreviewManager : MonoBehaviour {

	// ids of the clouds shown by the running preview
	private IList<ulong> _previewClouds = new List<ulong>();
	private bool _isRunning = false;

	public bool IsRunning {
		get { return _isRunning; }
	}

	// show the voxels as static clouds: a static cloud draws its particles at its own position,
	// so every voxel becomes a cloud of one puff with the voxel's texture atlas index.
	// The clouds stay where the voxels are, around viewPosition, where the camera looks.
	public void startPreview(IDictionary<GameObject, int> voxels, Vector3 viewPosition) {
		stopPreview();

		ICloudManager cloudManager = BlueSkiesManager.Instance().CloudManager;

		foreach (KeyValuePair<GameObject, int> voxel in voxels) {
			Vector3 scale = voxel.Key.transform.localScale;
			uint puffSize = (uint) Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z));

			CloudDescriptor descriptor = new CloudDescriptor((uint) CloudType.CUMULUS_CONGESTUS, puffSize,
				scale, voxel.Key.transform.position, false);

			// one point at the cloud's own position, in white: the sky lights it later
			Vector3[] points = new Vector3[] { Vector3.zero };
			ulong uid = cloudManager.addCloud(descriptor, points, voxel.Value, Color.white);
			if (uid != 0) {
				_previewClouds.Add(uid);
			}
		}

		_isRunning = true;
	}

	public void stopPreview() {
		foreach (ulong uid in _previewClouds) {
			BlueSkiesManager.Instance().CloudManager.removeCloud(uid);
		}

		_previewClouds.Clear();
		_isRunning = false;
	}
}
