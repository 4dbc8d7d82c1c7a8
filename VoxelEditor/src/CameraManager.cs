using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraManager : MonoBehaviour {

	// degrees turned per unit of mouse movement
	private const float _ROTATION_SPEED = 5.0f;

	// the point the camera looks at and turns about
	public GameObject _target;

	private VoxelCubeManager _voxelCubeManager;

	public VoxelCubeManager VoxelCubeManager {
		get { return _voxelCubeManager; }
		set { _voxelCubeManager = value; }
	}

	// Update is called once per frame
	void Update () {
		// turn about the target while the right mouse button is held, unless the editor forbids it
		if (_voxelCubeManager.isAbleToUpdateCamera() && Input.GetMouseButton(1)) {
			Vector3 targetPosition = _target.transform.position;

			transform.RotateAround(targetPosition, Vector3.up, Input.GetAxis("Mouse X") * _ROTATION_SPEED);
			transform.RotateAround(targetPosition, transform.right, -Input.GetAxis("Mouse Y") * _ROTATION_SPEED);
		}
	}

	// put the target at the centre of a new grid and the camera far enough back to see all of it
	public void moveCameraOnNew(int length, int width, int depth, long puffSize) {
		// voxel centres run from 0 to (count - 1) * puffSize on each axis
		Vector3 centre = new Vector3((length - 1) * puffSize * 0.5f,
			(width - 1) * puffSize * 0.5f,
			(depth - 1) * puffSize * 0.5f);
		_target.transform.position = centre;

		// sphere around the whole grid, fitted into the field of view
		float radius = Mathf.Sqrt(length * length + width * width + depth * depth) * puffSize * 0.5f;
		float halfFieldOfView = GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad;
		float distance = radius / Mathf.Sin(halfFieldOfView);

		// keep the current view direction
		transform.position = centre - transform.forward * distance;
		transform.LookAt(_target.transform);
	}
}
