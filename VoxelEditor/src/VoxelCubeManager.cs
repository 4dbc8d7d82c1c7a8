using System;
using System.Collections.Generic;
using UnityEngine;

public class VoxelCubeManager : MonoBehaviour {

    public GameObject _uiManagerObject;

    private enum BrushEditSettings { ADD, ERASE, SELECT, SELECT_ALL };
    private enum BrushSelectSettings { POINT, FACE, DRAG };

    private BrushEditSettings _editSettings;
    private BrushSelectSettings _selectSettings;

    private IDictionary<GameObject, int> _voxelCubes = new Dictionary<GameObject, int>();
    private IList<GameObject> _addedVoxels = new List<GameObject>();
    private IList<GameObject> _removedVoxels = new List<GameObject>();
    private IList<GameObject> _editableVoxels = new List<GameObject>();
    private IList<GameObject> _selectedVoxels = new List<GameObject>();
    private IDictionary<GameObject, int> _culledVoxels = new Dictionary<GameObject, int>();
    private GameObject _voxelAtMousePoint;
    private VoxelFileParser _voxelFileParser;
    private HilightManager _hiLightManager;
    private CameraManager _cameraManager;
    private PreviewManager _previewManager;
    private UIManager _uiManager;

    private long _globalPuffSize = 400L;
    private Vector3 _mouseDirection = Vector3.zero;

    private bool _isAllowEdit = false;
    private bool _isInitialized = false;
    private int _textureAtlasIndex = 0;

    // Use this for initialization
    void Start () {
        _voxelFileParser = new VoxelFileParser();
        _hiLightManager = new HilightManager();

        // initialize CameraManager
        _cameraManager = Camera.main.GetComponent<CameraManager>();
        _previewManager = this.GetComponent<PreviewManager>();

        if (_uiManagerObject != null) {
            _uiManager = _uiManagerObject.GetComponent<UIManager>();
        }

        // make sure camera manager has VoxelCubeManager set
        if (_cameraManager != null) {
            _cameraManager.VoxelCubeManager = this;
        }

        // make sure everything's properly initialized
        _isInitialized = _voxelFileParser != null && _hiLightManager != null &&
            _cameraManager != null && _previewManager != null && _uiManager != null;
    }
	
	// Update is called once per frame
	void Update () {
        if (_isInitialized && _isAllowEdit) {
            // get info about mouse point
            getVoxelInfoAtMousePoint(out _voxelAtMousePoint, out _mouseDirection);

            // check edit settings to call correct member function
            switch (_editSettings) {
                case BrushEditSettings.ADD:
                case BrushEditSettings.ERASE:
                    // check if there's a voxel under the mouse
                    if (_voxelAtMousePoint != null) {
                        updateOnLeftMouseButtonHeldDown();
                    }
                    // check voxel clean up regardless of actions on the mouse point
                    updateOnLeftMouseButtonUp();

                    break;
                case BrushEditSettings.SELECT:
                case BrushEditSettings.SELECT_ALL:
                    if (_voxelAtMousePoint != null) {
                        updateOnLeftMouseButtonDown();
                    }

                    updateOnLeftMouseButtonUp();
                    updateTextureAtlasSelection();

                    break;
                default:
                    break;
            }

            // finally, update hilight manager
            updateHilightManager();
        }
    }

    public bool IsAllowEdit {
        get { return _isAllowEdit; }
        set { _isAllowEdit = value; }
    }

    public long GlobalPuffSize {
        get { return _globalPuffSize; }
        set { _globalPuffSize = value; }
    }

    public int TextureAtlasIndex {
        get { return _textureAtlasIndex; }
        set { _textureAtlasIndex = value; }
    }

    public int getNumberOfVoxels() {
        return _voxelCubes.Count;
    }
    
    public bool isAbleToUpdateCamera() {
        bool canUpdate = false;

        if (_isInitialized) {
            // should not update camera if any window is open for UNITY Canvas
            canUpdate = _uiManager.isNoWindowOpen() && (_isAllowEdit || _previewManager.IsRunning);
        }

        return canUpdate;
    }

    public void getCurrentLWD(out int length, out int width, out int depth) {
        length = 0;
        width = 0;
        depth = 0;

        // initial core dimension will be the opposite bounds
        float leftBound = 99999;
        float bottomBound = 99999;
        float backBound = 99999;
        float rightBound = -99999;
        float topBound = -99999;
        float frontBound = -99999;

        bool isThereAtLeastOneVoxel = false;

        foreach (GameObject voxel in _voxelCubes.Keys) {
            Vector3 voxelPosition = voxel.transform.position;

            // find axis bounds
            if (voxelPosition.x < leftBound) {
                leftBound = voxelPosition.x;
                isThereAtLeastOneVoxel = true;
            }

            if (voxelPosition.y < bottomBound) {
                bottomBound = voxelPosition.y;
                isThereAtLeastOneVoxel = true;
            }

            if (voxelPosition.z < backBound) {
                backBound = voxelPosition.z;
                isThereAtLeastOneVoxel = true;
            }

            if (voxelPosition.x > rightBound) {
                rightBound = voxelPosition.x;
                isThereAtLeastOneVoxel = true;
            }

            if (voxelPosition.y > topBound) {
                topBound = voxelPosition.y;
                isThereAtLeastOneVoxel = true;
            }

            if (voxelPosition.z > frontBound) {
                frontBound = voxelPosition.z;
                isThereAtLeastOneVoxel = true;
            }
        }

        if (isThereAtLeastOneVoxel) {
            // calculate L W D for export file
            length = (int) Mathf.Ceil((rightBound - leftBound + 1) / _globalPuffSize);
            width = (int) Mathf.Ceil((topBound - bottomBound + 1) / _globalPuffSize);
            depth = (int) Mathf.Ceil((frontBound - backBound + 1) / _globalPuffSize);
        } 
    }

    public void cullInteriorVoxels() {
        IList<GameObject> removedVoxels = new List<GameObject>();

        foreach (GameObject voxel in _voxelCubes.Keys) {
            Vector3 voxelPosition = voxel.transform.position;

            // find bounds using spheres
            Collider[] hitColliders = Physics.OverlapSphere(voxelPosition, _globalPuffSize);
            int numberOfColliders = hitColliders == null ? 0 : hitColliders.Length;
            if (numberOfColliders >= 27) {
                // this voxel is not needed
                removedVoxels.Add(voxel);
            }
        }

        foreach (GameObject voxel in removedVoxels) {
            _culledVoxels.Add(voxel, _voxelCubes[voxel]);
            _voxelCubes.Remove(voxel);
        }
    }

    public void regenerateVoxelsWithNewPuffSize(long puffSize) {
        if (_isInitialized && puffSize != 0) {
            foreach (GameObject voxel in _voxelCubes.Keys) {
                // new position = current position * ratio
                Vector3 currentPosition = voxel.transform.position;
                Vector3 newPosition = new Vector3(currentPosition.x / GlobalPuffSize * puffSize,
                    currentPosition.y / GlobalPuffSize * puffSize,
                    currentPosition.z / GlobalPuffSize * puffSize);

                voxel.isStatic = false;
                voxel.transform.position = newPosition;
                voxel.transform.localScale = new Vector3(puffSize, puffSize, puffSize);
                voxel.isStatic = true;
            }

            // set global puff size
            _globalPuffSize = puffSize;

            // move camera as needed
            int length = 0;
            int width = 0;
            int depth = 0;
            getCurrentLWD(out length, out width, out depth);
            _cameraManager.moveCameraOnNew(length, width, depth, _globalPuffSize);
        }
    }

    // on file menu: new
    public bool onNew(int length, int width, int depth) {
        bool new_success = false;

        reset();

        // create dimensions
        for (int l = 0; l < length; ++l) {
            for (int w = 0; w < width; ++w) {
                for (int d = 0; d < depth; ++d) {
                    Vector3 position = new Vector3(l * _globalPuffSize,
                        w * _globalPuffSize,
                        d * _globalPuffSize);

                    GameObject newVoxel = createVoxel(position, _globalPuffSize);
                    if (newVoxel != null) {
                        _voxelCubes.Add(newVoxel, _textureAtlasIndex);
                    }
                }
            }
        }

        new_success = _voxelCubes.Count == length * width * depth;

        // extra checks for when called from Initialize()
        if (_isInitialized && new_success) {
            // make sure camera distance and location are updated
            _cameraManager.moveCameraOnNew(length, width, depth, _globalPuffSize);

            // clear selected voxel(s)
            _selectedVoxels.Clear();

            // reset texture atlas selection
            _uiManager.resetTextureSelection();
        }

        return new_success;
    }
    
    // on file menu: import
    public bool onImport(string importFile) {
        bool import_success = false;

        if (_isInitialized) {
            IList<Vector3> voxelCubesByPosition = null;
            IList<Vector3> voxelCubesByScale = null;
            IList<int> textureAtlasIndices = null;
            long puffSizeInFile = 0;

            import_success = _voxelFileParser.importFromFile(importFile, 
                out voxelCubesByPosition, out voxelCubesByScale, out textureAtlasIndices, out puffSizeInFile);

            if (import_success) {
                resetVoxelCubeList();
                _globalPuffSize = puffSizeInFile;

                // set to all Vector3
                for (int i = 0; i < voxelCubesByPosition.Count; ++i) {
                    GameObject newVoxel = createVoxel(voxelCubesByPosition[i], voxelCubesByScale[i]);
                    if (newVoxel != null) {
                        _voxelCubes.Add(newVoxel, textureAtlasIndices[i]);
                    }
                }

                // calculate L, W, D for FOV
                int length = 0;
                int width = 0;
                int depth = 0;
                getCurrentLWD(out length, out width, out depth);

                import_success = _voxelCubes.Count > 0;

                // extra check when this is called from user interface
                if (_isInitialized && import_success) {
                    // make sure camera distance and location are updated
                    _cameraManager.moveCameraOnNew(length, width, depth, _globalPuffSize);

                    // clear selected voxel(s)
                    _selectedVoxels.Clear();

                    // reset texture atlas selection
                    _uiManager.resetTextureSelection();
                }
            }
        }

        return import_success;
    }

    // on file menu: export
    public bool onExport(string outputFile) {
        bool export_success = false;

        if (_isInitialized) {
            export_success = _voxelFileParser.exportToFile(outputFile, _voxelCubes, _globalPuffSize);
        }

        return export_success;
    }

    // toolbar: callback for when user clicks ADD in EDIT
    public void onAddEdit() {
        _selectedVoxels.Clear();
        _uiManager.resetTextureSelection();
        _editSettings = BrushEditSettings.ADD;
    }

    // toolbar: callback for when user clicks ERASE in EDIT
    public void onEraseEdit() {
        _selectedVoxels.Clear();
        _uiManager.resetTextureSelection();
        _editSettings = BrushEditSettings.ERASE;
    }

    // toolbar: callback for when user clicks SELECT in EDIT
    public void onSelectEdit() {
        _selectedVoxels.Clear();
        _uiManager.resetTextureSelection();
        _editSettings = BrushEditSettings.SELECT;
    }

    // toolbar: callback for when user clicks SELECT ALL in EDIT
    public void onSelectAllEdit() {
        _selectedVoxels.Clear();
        _uiManager.resetTextureSelection();
        _editSettings = BrushEditSettings.SELECT_ALL;
    }

    // toolbar: callback for when user clicks POINT brush in BRUSH
    public void onPointBrush() {
        _selectSettings = BrushSelectSettings.POINT;
    }

    // toolbar: callback for when user clicks FACE brush in BRUSH
    public void onFaceBrush() {
        _selectSettings = BrushSelectSettings.FACE;
    }

    // toolbar: callback for when user clicks DRAG brush in BRUSH
    public void onDragBrush() {
        _selectSettings = BrushSelectSettings.DRAG;
    }

    // toolbar: callback for when user clicks play in PREIVEW
    public void onPreview(bool previewActive) {
        if (_isInitialized) {
            // hide all voxels in edit mode
            foreach (GameObject voxel in _voxelCubes.Keys) {
                voxel.GetComponent<Renderer>().enabled = !previewActive;
            }

            // onPreview runs as a toggle, so:
            // activate preview manager if previewActive is true
            if (previewActive) {
                // cull interior voxels for better performance
                cullInteriorVoxels();

                Vector3 viewPosition = _cameraManager._target.transform.position;
                _previewManager.startPreview(_voxelCubes, viewPosition);
            } else {
                _previewManager.stopPreview();

                // bring back the interior voxels culled for the preview
                foreach (KeyValuePair<GameObject, int> voxel in _culledVoxels) {
                    voxel.Key.GetComponent<Renderer>().enabled = true;
                    _voxelCubes.Add(voxel);
                }
                _culledVoxels.Clear();
            }
        }
    }

    public void updateTextureAtlasIndices(int index) {
        foreach (GameObject voxel in _selectedVoxels) {
            // ignore voxel if not in list
            if (_voxelCubes.ContainsKey(voxel)) {
                int current_index = 0;
                _voxelCubes.TryGetValue(voxel, out current_index);

                // ignore voxel if the new index is already set
                if (current_index != index) {
                    _voxelCubes[voxel] = index;
                }
            }
        }
    }

    private void reset() {
        _voxelAtMousePoint = null;
        _mouseDirection = Vector3.zero;
        _removedVoxels.Clear();
        _addedVoxels.Clear();
        _editableVoxels.Clear();
        _selectedVoxels.Clear();

        // the interior voxels culled for a running preview go with the old model
        foreach (GameObject voxel in _culledVoxels.Keys) {
            Destroy(voxel);
        }
        _culledVoxels.Clear();

        resetVoxelCubeList();
    }

    private GameObject createVoxel(Vector3 position, float globalScale) {
        return createVoxel(position, new Vector3(globalScale, globalScale, globalScale));
    }

    private GameObject createVoxel(Vector3 position, Vector3 scale) {
        GameObject newVoxel = GameObject.CreatePrimitive(PrimitiveType.Cube);
        newVoxel.transform.position = position;
        newVoxel.transform.localScale = scale;
        newVoxel.transform.parent = this.gameObject.transform;
        newVoxel.isStatic = true;

        // change material
        Material texturedMat = Resources.Load("VoxelCube", typeof(Material)) as Material;
        newVoxel.GetComponent<Renderer>().material = texturedMat;

        return newVoxel;
    }

    private void resetVoxelCubeList() {
        foreach (GameObject voxel in _voxelCubes.Keys) {
            Destroy(voxel);
        }

        _voxelCubes.Clear();
    }

    private void updateOnLeftMouseButtonUp() {
        if (Input.GetMouseButtonUp(0)) {
            // for drag brush (the only one that needs a mouse button up)
            if (_selectSettings == BrushSelectSettings.DRAG) {
                runDragBrush();
            }

            // remove voxels from _voxelCubes first
            for (int r = 0; r < _removedVoxels.Count; ++r) {
                GameObject removedGameObject = _removedVoxels[r];
                _voxelCubes.Remove(removedGameObject);
                Destroy(removedGameObject);
            }
                
            _removedVoxels.Clear();
            _addedVoxels.Clear();
            _editableVoxels.Clear();
        }
    }

    private void updateOnLeftMouseButtonHeldDown() {
        if (Input.GetMouseButton(0)) {
            switch (_selectSettings) {
                case BrushSelectSettings.POINT:
                    runPointBrush();
                    break;
                case BrushSelectSettings.FACE:
                    runFaceBrush();
                    break;
                default:
                    break;
            }
        }
    }

    private void updateOnLeftMouseButtonDown() {
        if (Input.GetMouseButtonDown(0)) {
            _selectedVoxels.Clear();

            if (_editSettings != BrushEditSettings.SELECT_ALL &&
                _selectSettings == BrushSelectSettings.POINT) {
                _selectedVoxels.Add(_voxelAtMousePoint);
            } else {
                _selectedVoxels = _editableVoxels;
            }
        }
    }

    private void updateHilightManager() {
        if (_editSettings == BrushEditSettings.SELECT_ALL) {
            updateHilightManagerWithAll();
        } else {
            switch (_selectSettings) {
                case BrushSelectSettings.POINT:
                    updateHilightManagerWithPointBrush();
                    break;
                case BrushSelectSettings.FACE:
                    updateHilightManagerWithFaceBrush();
                    break;
                case BrushSelectSettings.DRAG:
                    updateHilightManagerWithDragBrush();
                    break;
                default:
                    break;
            }
        }

        // last check: if SELECT or SELECT ALL is the current edit setting
        // then hilight all currently selected and editable voxels
        if (_editSettings == BrushEditSettings.SELECT || _editSettings == BrushEditSettings.SELECT_ALL) {
            updateHilightWithSelectedAndEditable();
        }

        // send updated voxels to hilight manager
        _hiLightManager.update();
    }

    private void updateHilightManagerWithAll() {
        _editableVoxels = new List<GameObject>();

        // only check the mouse point to see if any voxel is available
        if (_voxelAtMousePoint != null) {
            foreach (GameObject voxel in _voxelCubes.Keys) {
                _editableVoxels.Add(voxel);
            }
        }

        _hiLightManager.EditableVoxels = _editableVoxels;
    }

    private void updateHilightManagerWithPointBrush() {
        _editableVoxels = new List<GameObject>();

        // single cube selection
        if (_voxelAtMousePoint != null) {
            // don't add the voxel to the list and update the hilight manager if
            // user is trying to erase the last one
            if (_editSettings != BrushEditSettings.ERASE || _voxelCubes.Count > 1) {
                _editableVoxels.Add(_voxelAtMousePoint);
            }
        }

        _hiLightManager.EditableVoxels = _editableVoxels;
    }

    private void updateHilightManagerWithFaceBrush() {
        _editableVoxels = getAllVoxelsInSameFaceLayer(_voxelAtMousePoint);

        // don't add the voxel to the list and update the hilight manager if 
        // user is trying to erase the last one
        if (_editSettings != BrushEditSettings.ERASE ||
            // only hide view if there is array bound exception with list
            (_editableVoxels.Count < _voxelCubes.Count && _removedVoxels.Count == 0)) {

            _hiLightManager.EditableVoxels = _editableVoxels;
        } else {
            _hiLightManager.EditableVoxels = new List<GameObject>();
        }
    }

    private void updateHilightManagerWithDragBrush() {
        _editableVoxels = getEditableVoxelsFromDragBrush();

        // don't add the voxel to the list and update the hilight manager if 
        // user is trying to erase the last one
        if (_editSettings != BrushEditSettings.ERASE ||
            // only hide view if there is array bound exception with list
            (_editableVoxels.Count < _voxelCubes.Count && _removedVoxels.Count == 0)) {

            _hiLightManager.EditableVoxels = _editableVoxels;
        } else {
            _hiLightManager.EditableVoxels = new List<GameObject>();
        }
    }

    private void updateHilightWithSelectedAndEditable() {
        IList<GameObject> editableAndSelectedList = new List<GameObject>();

        foreach (GameObject editableVoxel in _editableVoxels) {
            editableAndSelectedList.Add(editableVoxel);
        }

        foreach (GameObject selectedVoxel in _selectedVoxels) {
            // _editableVoxels won't need duplicates
            if (!editableAndSelectedList.Contains(selectedVoxel)) {
                editableAndSelectedList.Add(selectedVoxel);
            }
        }

        _hiLightManager.EditableVoxels = editableAndSelectedList;
    }

    private void updateTextureAtlasSelection() {
        IList<int> selectedIndices = new List<int>();

        foreach (GameObject voxel in _selectedVoxels) {
            // ignore voxel if not in list
            if (_voxelCubes.ContainsKey(voxel)) {
                int index = -1;
                
                if (_voxelCubes.TryGetValue(voxel, out index) && !selectedIndices.Contains(index)) {
                    selectedIndices.Add(index);
                }
            }
        }

        if (selectedIndices.Count > 0) {
            _uiManager.updateTextureSelection(selectedIndices);
        }
    }

    private void runPointBrush() {
        if (_editSettings == BrushEditSettings.ADD) {
            addVoxel(_voxelAtMousePoint);
        } else if (_editSettings == BrushEditSettings.ERASE) {
            // HACK: do not delete the last voxel, it's an edge case
            if (!_removedVoxels.Contains(_voxelAtMousePoint) && _voxelCubes.Count - _removedVoxels.Count > 1) {
                _voxelAtMousePoint.GetComponent<Renderer>().enabled = false;
                _removedVoxels.Add(_voxelAtMousePoint);
            }
        }
    }

    private void runFaceBrush() {
        if (_editSettings == BrushEditSettings.ADD) {
            foreach (GameObject voxel in _editableVoxels) {
                addVoxel(voxel);
            }
        } else if (_editSettings == BrushEditSettings.ERASE) {
            // HACK: do not erase all voxels by face
            if (_editableVoxels.Count < _voxelCubes.Count && _removedVoxels.Count == 0) {
                foreach (GameObject voxel in _editableVoxels) {
                    voxel.GetComponent<Renderer>().enabled = false;
                    _removedVoxels.Add(voxel);
                }
            }
        }
    }

    private void runDragBrush() {
        if (_editSettings == BrushEditSettings.ADD) {
            if (_editableVoxels.Count > 0) {
                foreach (GameObject voxel in _editableVoxels) {
                    addVoxel(voxel);
                }
            }
        } else if (_editSettings == BrushEditSettings.ERASE) {
            // HACK: do not erase all voxels by drag
            if (_editableVoxels.Count < _voxelCubes.Count) {
                foreach (GameObject voxel in _editableVoxels) {
                    _removedVoxels.Add(voxel);
                }
            }
        } else if (_editSettings == BrushEditSettings.SELECT) {
            // clear first, then add all
            _selectedVoxels.Clear();
            foreach (GameObject voxel in _editableVoxels) {
                _selectedVoxels.Add(voxel);
            }
        }
    }

    private void getVoxelInfoAtMousePoint(out GameObject voxelAtMousePoint, out Vector3 faceNormal) {
        RaycastHit hit = new RaycastHit();
        voxelAtMousePoint = null;
        faceNormal = Vector3.zero;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
            voxelAtMousePoint = hit.transform.gameObject;
            // make sure voxel exists in the voxel cube list
            if (!_voxelCubes.Keys.Contains(voxelAtMousePoint)) {
                voxelAtMousePoint = null;
            }

            faceNormal = hit.normal;
        }
    }

    private void addVoxel(GameObject adjacentVoxel) {
        // move in direction of mouse point face normal
        Vector3 adjacentVoxelPosition = adjacentVoxel.transform.position;
        Vector3 newVoxelPosition = new Vector3(adjacentVoxelPosition.x + 
            _mouseDirection.x * _globalPuffSize, adjacentVoxelPosition.y + 
            _mouseDirection.y * _globalPuffSize, adjacentVoxelPosition.z + 
            _mouseDirection.z * _globalPuffSize);

        // check if there's already a voxel occupying the space
        bool isSpaceOccupied = false;
        foreach (GameObject voxelCube in _voxelCubes.Keys) {
            if (newVoxelPosition == voxelCube.transform.position) {
                isSpaceOccupied = true;
                break;
            }
        }

        if (!isSpaceOccupied && !_addedVoxels.Contains(_voxelAtMousePoint)) {
            Vector3 scale = new Vector3(_globalPuffSize, _globalPuffSize, _globalPuffSize);
            GameObject newVoxelCube = createVoxel(newVoxelPosition, scale);
            if (newVoxelCube != null) {
                _voxelCubes.Add(newVoxelCube, _textureAtlasIndex);
                _addedVoxels.Add(newVoxelCube);
            }
        }
    }

    private IList<GameObject> getEditableVoxelsFromDragBrush() {
        IList<GameObject> draggedEditableGameObjects = new List<GameObject>();

        // only calculate if the left mouse is held down and the editable voxels are not empty
        if (Input.GetMouseButton(0) && _editableVoxels.Count > 0) {
            GameObject firstVoxel = _editableVoxels[0];
            draggedEditableGameObjects.Add(firstVoxel);

            // make sure they're voxels of a face layer
            if (firstVoxel != _voxelAtMousePoint) {
                IList<GameObject> faceLayer = getAllVoxelsInSameFaceLayer(firstVoxel);
                if (faceLayer.Contains(_voxelAtMousePoint) && faceLayer.Contains(firstVoxel)) {
                    // able to use Vector subtraction to get the distance
                    Vector3 mousePointVoxelPosition = _voxelAtMousePoint.transform.position;
                    Vector3 firstPosition = firstVoxel.transform.position;
                    Vector3 firstAndMousePointDiff = mousePointVoxelPosition - firstPosition;

                    foreach (GameObject voxelToCheck in faceLayer) {
                        if (!draggedEditableGameObjects.Contains(voxelToCheck)) {
                            // should get us the absolute distance (hopefully)
                            Vector3 voxelToCheckPosition = voxelToCheck.transform.position;
                            Vector3 voxelAndFirstDiff = voxelToCheckPosition - firstPosition;

                            if (isVoxelWithinDragArea(firstAndMousePointDiff, voxelAndFirstDiff)) {
                                draggedEditableGameObjects.Add(voxelToCheck);
                            }
                        }
                    }
                } else {
                    // drag started with an editable voxel that's invalid
                    draggedEditableGameObjects = _editableVoxels;
                }
            }
        } else if (_voxelAtMousePoint != null) {
            // add on for empty bounds
            draggedEditableGameObjects.Add(_voxelAtMousePoint);
        }

        return draggedEditableGameObjects;
    }

    private IList<GameObject> getAllVoxelsInSameFaceLayer(GameObject voxelToCompare) {
        IList<GameObject> currentFaceLayer = new List<GameObject>();

        if (voxelToCompare != null) {
            // get positions for comparison
            Vector3 voxelAxesPositions = voxelToCompare.transform.position;

            foreach (GameObject voxelCube in _voxelCubes.Keys) {
                Vector3 currentVoxelPosition = voxelCube.transform.position;
                bool xPositionMatch = currentVoxelPosition.x == voxelAxesPositions.x;
                bool yPositionMatch = currentVoxelPosition.y == voxelAxesPositions.y;
                bool zPositionMatch = currentVoxelPosition.z == voxelAxesPositions.z;

                if ((xPositionMatch && _mouseDirection.x != 0) ||
                    (yPositionMatch && _mouseDirection.y != 0) ||
                    (zPositionMatch && _mouseDirection.z != 0)) {
                    // add to list if it is currently not occupied
                    if (isVoxelNotAdjacentToNonEditableVoxel(voxelCube)) {
                        currentFaceLayer.Add(voxelCube);
                    }
                }
            }
        }

        return currentFaceLayer;
    }

    private bool isVoxelNotAdjacentToNonEditableVoxel(GameObject voxelCube) {
        bool isVoxelNotOccupied = true;

        Vector3 scale = voxelCube.transform.localScale;
        Vector3 futureVoxelPosition = new Vector3(voxelCube.transform.position.x + _mouseDirection.x * scale.x,
            voxelCube.transform.position.y + _mouseDirection.y * scale.y,
            voxelCube.transform.position.z + _mouseDirection.z * scale.z);

        // exhaustive checking of all voxels to add
        foreach (GameObject voxel in _voxelCubes.Keys) {
            isVoxelNotOccupied &= voxel.transform.position != futureVoxelPosition;

            if (!isVoxelNotOccupied) {
                break;
            }
        }

        return isVoxelNotOccupied;
    }

    private bool isVoxelWithinDragArea(Vector3 firstAndMousePointDiff, Vector3 voxelAndFirstDiff) {
        bool valid = false;

        // if criteria matches on x coordinates
        if (firstAndMousePointDiff.x >= 0 && voxelAndFirstDiff.x >= 0 &&
            voxelAndFirstDiff.x <= firstAndMousePointDiff.x) {

            valid = true;
        } else if (firstAndMousePointDiff.x < 0 && voxelAndFirstDiff.x <= 0 &&
            voxelAndFirstDiff.x >= firstAndMousePointDiff.x) {

            valid = true;
        }

        // check criteria on y coordinates
        if (valid) {
            if (firstAndMousePointDiff.y >= 0 && voxelAndFirstDiff.y >= 0 &&
                voxelAndFirstDiff.y <= firstAndMousePointDiff.y) {

                valid = true;
            } else if (firstAndMousePointDiff.y < 0 && voxelAndFirstDiff.y <= 0 &&
                voxelAndFirstDiff.y >= firstAndMousePointDiff.y) {

                valid = true;
            } else {
                valid = false;
            }
        }

        // check criteria on z coordinates
        if (valid) {
            if (firstAndMousePointDiff.z >= 0 && voxelAndFirstDiff.z >= 0 &&
                voxelAndFirstDiff.z <= firstAndMousePointDiff.z) {

                valid = true;
            } else if (firstAndMousePointDiff.z < 0 && voxelAndFirstDiff.z <= 0 &&
                voxelAndFirstDiff.z >= firstAndMousePointDiff.z) {

                valid = true;
            } else {
                valid = false;
            }
        }

        return valid;
    }
}
