using System;
using System.Collections.Generic;
using UnityEngine;

public class HilightManager {

	private IList<GameObject> _editableVoxels = new List<GameObject>();
	// colour each hilighted voxel had before it was hilighted
	private IDictionary<GameObject, Color> _hilightedVoxels = new Dictionary<GameObject, Color>();
	private Color _hilightColor = Color.cyan;

	public IList<GameObject> EditableVoxels {
		get { return _editableVoxels; }
		set { _editableVoxels = value; }
	}

	// colour the editable voxels and restore the ones that are no longer editable
	public void update() {
		IList<GameObject> restoredVoxels = new List<GameObject>();

		foreach (KeyValuePair<GameObject, Color> hilighted in _hilightedVoxels) {
			if (hilighted.Key == null) {
				// voxel was erased, nothing to restore
				restoredVoxels.Add(hilighted.Key);
			} else if (!_editableVoxels.Contains(hilighted.Key)) {
				hilighted.Key.GetComponent<Renderer>().material.color = hilighted.Value;
				restoredVoxels.Add(hilighted.Key);
			}
		}

		foreach (GameObject voxel in restoredVoxels) {
			_hilightedVoxels.Remove(voxel);
		}

		foreach (GameObject voxel in _editableVoxels) {
			// keep the voxel's own colour the first time it is hilighted
			if (voxel != null && !_hilightedVoxels.ContainsKey(voxel)) {
				Material material = voxel.GetComponent<Renderer>().material;
				_hilightedVoxels.Add(voxel, material.color);
				material.color = _hilightColor;
			}
		}
	}
}
