using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour {

	// canvas windows (dialogs, panels) that block editing while one is shown
	public GameObject[] _windows = new GameObject[0];

	// texture atlas indices the texture panel shows for the selection
	private IList<int> _textureSelection = new List<int>();

	public IList<int> TextureSelection {
		get { return _textureSelection; }
	}

	public bool isNoWindowOpen() {
		foreach (GameObject window in _windows) {
			if (window.activeSelf) {
				return false;
			}
		}

		return true;
	}

	// nothing selected: the texture panel shows no index
	public void resetTextureSelection() {
		_textureSelection = new List<int>();
	}

	// show the indices used by the selected voxels
	public void updateTextureSelection(IList<int> indices) {
		_textureSelection = new List<int>(indices);
	}
}
