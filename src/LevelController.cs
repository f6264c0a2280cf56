/*
 * Builds, edits, saves, loads and plays voxel levels for both the level editor and the game. Each
 * voxel is spawned through a per-type create strategy and parented under one container per voxel
 * type, and those containers drive activation. Loading, saving, deleting and the first game
 * activation run as coroutines through a single slot, which refuses a new request while one is
 * still held. Activation works in phases: it greedy-meshes static ground, bakes the navmesh, then
 * adds physics and triggers to interactive voxels and links circuits. Deactivation undoes those
 * runtime changes to return to editing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class LevelController : MonoBehaviour
{
    /// <summary>
    /// One container per voxel type, each named with the type's string. SetCurrentParent finds
    /// containers by that name, and ActivatingLevel parses the name back into a VoxelType, so a
    /// container's name must stay equal to its type's string.
    /// </summary>
    private List<Transform> _voxelParents = new List<Transform>();
    /// <summary>
    /// Every voxel GameObject spawned by AssingTemplateLevelCell, in either mode. Activation,
    /// deactivation and position lookup iterate this list.
    /// </summary>
    public List<GameObject> _levelObjects = new List<GameObject>();
    private GlobalData _globalData;
    private LevelSerialized _levelToLoad;
    private LevelData _levelData;
    public LevelData LevelData { get => _levelData; }     
    
    private bool _isInEditorLevels;
    public bool IsInEditorLevels { get => _isInEditorLevels; }
    
    private GridController _gridController;
    
    /// <summary>
    /// In editor mode, the grid cell at the position of the voxel being created. It is handed to
    /// the create strategy built in CastCreateVoxel.
    /// </summary>
    private CellObject _currentVoxelObject;    
    private Spawner _spawner = new Spawner();
    private GameObject _level;
    
    private LevelAction _levelAction;
    private CreateVoxel _createVoxel;
    /// <summary>
    /// Layer index given to each per-type container created in SetCurrentParent.
    /// </summary>
    [SerializeField] private const int _levelMask = 6;
    private Transform _grassEffectsParent;
    
    private Transform _currentParent;
    /// <summary>
    /// The GameObject spawned most recently by AssingTemplateLevelCell. The create strategy
    /// receives it as its template.
    /// </summary>
    private GameObject _templateLevelCell;

    /// <summary>
    /// Holds the running level coroutine. While it has a value, StartLevelBehaviour ignores new
    /// requests, and only StopBehaviour empties it.
    /// </summary>
    private Optional<IEnumerator> _levelBehaviour = new Optional<IEnumerator>();
    private CoroutineController _behaviourController;
    
    [SerializeField] private GameObject _clouds;
    
    private bool _isPlayerSpawnerActive;
    public bool IsPlayerSpawnerActive { get => _isPlayerSpawnerActive; set => _isPlayerSpawnerActive = value; }
    
    private bool _isEndLevelActive;
    public bool IsEndLevelActive { get => _isEndLevelActive; set => _isEndLevelActive = value; }
    private VoxelType _voxelType;

    #region Properties


    [SerializeField] private GameObject _additionalMesh;
    private GameObject _currentAdditionalMesh;

    [SerializeField] private Vector3 _minPosition;
    [SerializeField] private Vector3 _maxPosition;
    /// <summary>
    /// x is the minimum and y the maximum of the uniform scale rolled for each grass mesh.
    /// </summary>
    [SerializeField] private Vector2 _scaleMinMax;

    private float _scaleFactor;
    
    /// <summary>
    /// Number of grass meshes scattered around each position passed to GenerateRandomPositions.
    /// </summary>
    private int _amountMeshes = 5;
    private List<Vector3> _spawnPositions = new List<Vector3>();

    /// <summary>
    /// Scratch values for the random offsets rolled in GenerateRandomPositions.
    /// </summary>
    private float _newX;
    private float _newY;
    private float _newZ;

    #endregion

    /// <summary>
    /// Resets per-level state and spawns the level root. The lists are cleared but their old
    /// GameObjects are not destroyed here. In the editor the grid controller is fetched before
    /// spawning, so later cell lookups work. In the game, the root is spawned first, then
    /// ActivatingLevel builds every saved voxel and starts play.
    /// </summary>
    public void SetLevelController(GlobalData globalData, LevelData levelData, bool isInEditorLevel)
    {
        _globalData = globalData;
        _levelData = levelData;
        _isInEditorLevels = isInEditorLevel;
        _levelObjects.Clear();
        _isPlayerSpawnerActive = false;
        _voxelParents.Clear();
        if(isInEditorLevel)
        {
            _gridController = GetComponent<GridController>();
            InitializeLevelObjects();
        }
        else
        {
            InitializeLevelObjects();
            StartLevelBehaviour(ActivatingLevel());
        }
    }
    
    private void InitializeLevelObjects()
    {
        // The level prefab is spawned at the origin with no parent. Every per-type container is
        // then parented under it.
        _level = _spawner.SpawnWithReturn(_levelData.LevelPrefab, Vector3.zero, null, null, "Level");
    }

    public void DeleteLevelVoxel(CellObject voxelObject)
    {
        // Each edit becomes a level action object. Only the most recent one is kept in
        // _levelAction.
        _levelAction = new DeleteVoxelLevelAction(voxelObject, _levelData, _levelObjects, _gridController);
        _levelAction.Do();
    }
    
    public void SetVoxelDirection(GameObject voxelObject, VoxelDirection direction)
    {
        _levelAction = new RotateVoxelLevelAction(voxelObject, direction);
        _levelAction.Do();
    }

    public void CreateVoxel(VoxelInfo info)
    {
        // The object must be spawned and the grid cell chosen before the strategy is built,
        // because CastCreateVoxel passes _templateLevelCell and _currentVoxelObject to its
        // constructor.
        AssingTemplateLevelCell(info);
        _createVoxel = CastCreateVoxel(info);
        _createVoxel.Create();
    }

    /// <summary>
    /// Maps a voxel type to its create strategy. Rock, Stone, Grass, Metal and Bricks share
    /// CreateGroundVoxel, and each other listed type has its own class. Any type not listed returns
    /// null.
    /// </summary>
    private CreateVoxel CastCreateVoxel(VoxelInfo info)
    {
        switch (info.Type)
        {
            case VoxelType.Rock:
                return new CreateGroundVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Stone:
                return new CreateGroundVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Grass:
                return new CreateGroundVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Metal:
                return new CreateGroundVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Bricks:
                return new CreateGroundVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Movable:
                return new CreateMovableVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Ramp:
                return new CreateRampVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Water:
                return new CreateWaterVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.PlayerSpawner:
                return new CreatePlayerSpawnerVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Detector:
                return new CreateDetectorVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Circuit:
                return new CreateCircuitVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Listener:
                return new CreateListenerVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.EndLevel:
                return new CreateEndLevelVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.Bridge:
                return new CreateBridgeVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            case VoxelType.SignPost:
                return new CreateSignPostVoxel(info, this, _levelData, _templateLevelCell, _currentVoxelObject, _isInEditorLevels);
            default:
                return null;
        }
    }

    /// <summary>
    /// Spawns the voxel's model under its type container and registers it. In the editor, whatever
    /// occupies the target cell is deleted first. The new object is then bound to every grid cell
    /// it covers.
    /// </summary>
    private void AssingTemplateLevelCell(VoxelInfo info)
    {
        Debug.Log("Assigning cell: " + info.Type.ToString());
        SetCurrentParent(info);
        if(_isInEditorLevels)
        {
            _currentVoxelObject = _gridController.GetVoxelObjectByPosition(info.Position);
            DeleteLevelVoxel(_currentVoxelObject);

            // In the editor the model is spawned at the origin, not at info.Position. Only the
            // game branch below spawns it directly at the voxel position.
            _templateLevelCell = _spawner.SpawnWithReturn(_levelData.GetVoxelData(info.Type).VoxelModel, Vector3.zero, null, _currentParent, info.Type.ToString() + "_Voxel");

          
            
           _currentVoxelObject.AssingLevelObject(_templateLevelCell.GetComponent<LevelObject>());

            // Marks every cell in the voxel's footprint with its type and object. For example,
            // dimensions (2,1,1) at position (3,0,5) mark cells (3,0,5) and (4,0,5).
            for (int i = 0; i < info.VoxelDimensions.x; i++)
            {
                for (int j = 0; j < info.VoxelDimensions.y; j++)
                {
                    for (int k = 0; k < info.VoxelDimensions.z; k++)
                    {
                        _gridController.GetVoxelObjectByPosition(info.Position + new Vector3(i, j, k)).SetVoxelType(info.Type);
                        _gridController.GetVoxelObjectByPosition(info.Position + new Vector3(i, j, k)).AssingLevelObject(_templateLevelCell.GetComponent<LevelObject>());
                      
                    }
                }
            }
            

            // InitializeLevelObject and SetVoxelInfo come after activation here, while the game
            // branch calls them before SetActive.
            _templateLevelCell.SetActive(true);
            _levelObjects.Add(_templateLevelCell);
            _templateLevelCell.GetComponent<LevelObject>().InitializeLevelObject(this);
            _templateLevelCell.GetComponent<LevelObject>().SetVoxelInfo(info);
        }
        else
        {
            _templateLevelCell = _spawner.SpawnWithReturn(_levelData.GetVoxelData(info.Type).VoxelModel, info.Position, null, _currentParent, info.Type.ToString() + "_Voxel");
            _templateLevelCell.GetComponent<LevelObject>().InitializeLevelObject(this);
            _templateLevelCell.GetComponent<LevelObject>().SetVoxelInfo(info);
            _templateLevelCell.SetActive(true);

            _levelObjects.Add(_templateLevelCell);

        }
    }

    /// <summary>
    /// Points _currentParent at the container for info.Type, creating one when none matches. A new
    /// container gets a Level component, the level layer and the level root as parent, so it
    /// requires _level to be spawned already. The empty-list branch does the same as the
    /// fallthrough at the end, because the loop finds nothing in an empty list.
    /// </summary>
    private void SetCurrentParent(VoxelInfo info)
    {
        if (_voxelParents.Count == 0)
        {
            _currentParent = new GameObject(info.Type.ToString()).transform;
            _currentParent.gameObject.AddComponent<Level>();
            _currentParent.gameObject.layer = _levelMask;
            _currentParent.parent = _level.transform;
            _voxelParents.Add(_currentParent);
            
            return;
        }
        for (int i = 0; i < _voxelParents.Count; i++)
        {
            if (_voxelParents[i].name == info.Type.ToString()) {
                _currentParent = _voxelParents[i];
                return;
            }
        }

        _currentParent = new GameObject(info.Type.ToString()).transform;
        _currentParent.gameObject.AddComponent<Level>();
        _currentParent.gameObject.layer = _levelMask;
        _currentParent.parent = _level.transform;
        _voxelParents.Add(_currentParent);
    }

    /// <summary>
    /// Checks every cell in the voxel's footprint and returns false at the first one that is not
    /// Empty. On the way it may open the sign post text editor. It returns true only when the whole
    /// box is free.
    /// </summary>
    public bool CanCreateVoxel(VoxelInfo info)
    {
        
        for (int i = 0; i < info.VoxelDimensions.x; i++)
        {
            for (int j = 0; j < info.VoxelDimensions.y; j++)
            {
                for (int k = 0; k < info.VoxelDimensions.z; k++)
                {
                    if (_gridController.GetVoxelObjectByPosition(info.Position + new Vector3(i, j, k)).VoxelType != VoxelType.Empty)
                    {
                       
                        // Only a sign post already on the cell opens its text entry; its voxel
                        // was saved with it. Any other voxel refuses the sign post.
                        if(info.Type == VoxelType.SignPost && _gridController.GetVoxelObjectByPosition(info.Position).VoxelType == VoxelType.SignPost)
                        {
                            Debug.LogWarning("Enter text");
                            // The saved voxel is matched by exact position in the serialized
                            // level. If it already carries text, the text dialog opens with that
                            // saved entry; otherwise it opens with the incoming info.
                            var voxel = _levelData.LevelSerialized.LevelVoxels.Find(x => x.Position == info.Position);
                            if(voxel.Info != String.Empty)
                            {
                                GetComponent<UiLevelEditor>().OpenInsertText(voxel);
                            }
                            else
                            {
                                GetComponent<UiLevelEditor>().OpenInsertText(info);
                            }
                        }
                        else
                        {
                             Debug.LogWarning("Imposible create voxel at position: " + info.Position);
                        }
                        

                        return false;
                        
                       

                    }
                }
            }
        }
        Debug.LogWarning("Can create voxel at position: " + info.Position);
        return true;
    }

    /// <summary>
    /// Copies type, position, direction and floor index into a new VoxelInfo with the given text,
    /// then saves it over the voxel's entry.
    /// </summary>
    public void InsertTextOnVoxelInfo(VoxelInfo info, string text)
    {
        var newVoxelInfo = new VoxelInfo(info.Type, info.Position, info.Direction, info.FloorIndex, text);

        _levelData.SaveVoxel(newVoxelInfo);
    }
    
    public void SetPlayerSpawnerState(bool state)
    {
        _isPlayerSpawnerActive = state;
    }
    
    public void SetEndLevelState(bool state)
    {
        _isEndLevelActive = state;
    }

    public void LoadLevel(string levelName)
    {
        StartLevelBehaviour(LoadingLevel(levelName));
    }
    
    /// <summary>
    /// Looks up the level by name. If none is found, it logs, frees the coroutine slot and ends.
    /// Otherwise it erases the current level, loads the serialized data and recreates each voxel on
    /// its matching grid cell. Every grid cell is compared with every saved voxel, so the work
    /// grows with cells times voxels.
    /// </summary>
    public IEnumerator LoadingLevel(string levelName)
    {
        _levelToLoad = _globalData.Levels.Find(x => x.Name == levelName);

        if (_levelToLoad == null)
        {   
            GetComponent<UIController>().LogInGame("Not level to load with name "+levelName);
            Debug.Log("Not level to load with name "+levelName);
            StopBehaviour();
            yield break;
        }

        yield return EraseLevel();
        // Must follow EraseLevel, so the grid is reset before cells receive the new types.
        _levelData.AssingSerializeLevel(_levelToLoad);
        
        for (int i = 0; i < GetComponent<GridController>().CellObjects.Count; i++)
        {
            for (int j = 0; j < _levelData.GetLevelVoxelsCount(); j++)
            {
                if (GetComponent<GridController>().CellObjects[i].VoxelGridData.Position == _levelData.GetVoxelInfoByIndex(j).Position)
                {
                    // The cell's type and direction are set before CreateVoxel runs, so the
                    // voxel's footprint is recorded on the grid.
                    GetComponent<GridController>().CellObjects[i].SetVoxelType(_levelData.GetVoxelInfoByIndex(j).Type);
                    GetComponent<GridController>().CellObjects[i].VoxelDirection = _levelData.GetVoxelInfoByIndex(j).Direction;
                    CreateVoxel(_levelData.GetVoxelInfoByIndex(j));
                }
            }
        }

        // Frees the coroutine slot so the next load, save or delete can start.
        StopBehaviour();
    }

    public void SaveLevel(string levelName)
    {
        StartLevelBehaviour(SavingLevel(levelName));
    }
    
    private IEnumerator SavingLevel(string levelName)
    {
        // Waits for the data adapter's save coroutine to finish before refreshing the editor's
        // level list.
        yield return GetComponent<LevelEditorInstaller>().DataAdapter.SaveLevelFromEditor(levelName, _levelData);
        GetComponent<UiLevelEditor>().RefreshLevels();
        StopBehaviour();
    }

    public void DeleteLevel(string levelName)
    {
        StartLevelBehaviour(DeletingLevel(levelName));
    }

    /// <summary>
    /// Runs synchronously. The trailing yield break only makes it an iterator so it fits the
    /// coroutine slot. The level is removed from the in-memory list first, then its file is
    /// deleted.
    /// </summary>
    private IEnumerator DeletingLevel(string levelName)
    {
        _globalData.Levels.Remove(_globalData.Levels.Find(x => x.Name == levelName));

        GetComponent<LevelEditorInstaller>().DataAdapter.DeleteFile(DataType.Level, levelName);
        GetComponent<UiLevelEditor>().RefreshLevels();
        StopBehaviour();
        yield break;
    }

    /// <summary>
    /// Entry point for switching between play and edit. Unlike load, save and delete, it does not
    /// go through the coroutine slot, so callers yield on it directly.
    /// </summary>
    public IEnumerator ActivateLevel(bool state)
    {
        if(state) { yield return ActivatingLevel(); }
        else { yield return DeactivateLevel(); }
    }

    /// <summary>
    /// Turns the built level into a playable one in ordered phases. Static ground is merged into
    /// one mesh per type, ramps, circuits and bridges become solid, and the navmesh is baked. After
    /// the bake, interactive voxels get physics, triggers or colliders, and circuits and listeners
    /// are linked. Gameplay starts last.
    /// </summary>
    private IEnumerator ActivatingLevel()
    {
                if(!_isInEditorLevels)
                {
                    // Only the game builds voxels here. In the editor they already exist from
                    // editing or LoadingLevel.
                    for (int i = 0; i < _levelData.GetLevelVoxelsCount(); i++)
                    {
                        CreateVoxel(_levelData.GetVoxelInfoByIndex(i));
                    }
                }  

      
        // Everything starts hidden, and each phase below enables only the types it handles.
        foreach (var levelObject in _levelObjects)
        {
            levelObject.SetActive(false);
        }
        
        for (int i = 0; i < _voxelParents.Count; i++)
        {
            _voxelType = (VoxelType)Enum.Parse(typeof(VoxelType), _voxelParents[i].name, true);

            switch (_voxelType)
            {

                 case VoxelType.Rock:
                 case VoxelType.Stone:
                 case VoxelType.Grass:
                 case VoxelType.Metal:
                 case VoxelType.Bricks:
                 case VoxelType.Water:
                    // Children are shown only while GreedyMeshLevel runs and hidden again
                    // afterwards, leaving the container's merged mesh to stand in for them.
                    for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);
                        }
                  
                    if(_isInEditorLevels)
                    {
                        // The editor reads grid data from GridController and the game from
                        // GameInstaller. Both use material index 1 of the type's voxel data.
                        yield return _voxelParents[i].GetComponent<Level>().GreedyMeshLevel(this,
                                                                                            _voxelType,
                                                                                            _gridController.GridData,
                                                                                            _levelData.GetVoxelData(_voxelType).VoxelMaterials[1],
                                                                                            _levelData.LevelPhysicMaterial);
                    }
                    else
                    {
                        yield return _voxelParents[i].GetComponent<Level>().GreedyMeshLevel(this,
                                                                                            _voxelType,
                                                                                            GetComponent<GameInstaller>().GridData,
                                                                                            _levelData.GetVoxelData(_voxelType).VoxelMaterials[1],
                                                                                            _levelData.LevelPhysicMaterial);
                    }

                    // Water keeps its merged mesh but loses the mesh collider, if one was added.
                    if(_voxelType == VoxelType.Water 
                        && _voxelParents[i].TryGetComponent<MeshCollider>(out var waterCollider))
                    {
                        waterCollider.enabled = false;
                    }
                    
                     for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(false);
                        }  
                    break;
            }

            
        }

        // extra actions for voxels that aren't static geometry
        for (int i = 0; i < _voxelParents.Count; i++)
        {
            _voxelType = (VoxelType)Enum.Parse(typeof(VoxelType), _voxelParents[i].name, true);
            switch (_voxelType)
            {
                case VoxelType.Ramp:
                case VoxelType.Circuit:
                case VoxelType.Bridge:
                    Debug.Log("Activating " + _voxelType.ToString());

                        // These types are active with colliders on before UpdateNavmeshData runs,
                        // and bridges have their path denier switched off at this point.
                        for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);
                            _voxelParents[i].GetChild(j).GetComponent<LevelObject>().Collider.enabled = true;

                            if(_voxelType == VoxelType.Bridge)
                            {
                                (_voxelParents[i].GetChild(j).GetComponent<LevelObject>() as BridgeObject).SetPathDenier(false);
                            }
                        }

                   
                    break;
            }
        }

        // Movable, detector, listener, end-level and sign post voxels are still inactive when the
        // navmesh update runs, because they are enabled only in the phase after it.
        yield return GetComponent<NavmeshController>().UpdateNavmeshData();

         for (int i = 0; i < _voxelParents.Count; i++)
        {
            _voxelType = (VoxelType)Enum.Parse(typeof(VoxelType), _voxelParents[i].name, true);
            switch (_voxelType)
            {
                
                case VoxelType.Movable:
                    for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);
                            // A new Rigidbody is added on each activation; DeactivateLevel
                            // destroys it again. It is non-kinematic with mass 1 so the block
                            // reacts to physics.
                            _voxelParents[i].GetChild(j).gameObject.AddComponent<Rigidbody>();
                            _voxelParents[i].GetChild(j).GetComponent<Rigidbody>().isKinematic = false;
                            _voxelParents[i].GetChild(j).GetComponent<Rigidbody>().mass = 1;
                            _voxelParents[i].GetChild(j).GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
                        }   
                    break;

                 case VoxelType.PlayerSpawner:
                    for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            // Spawner markers stay hidden during play.
                            _voxelParents[i].GetChild(j).gameObject.SetActive(false);
                        }   
                    break;

                 case VoxelType.Detector:
                    for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);
                             // Detectors become kinematic, gravity-free triggers. A Rigidbody is
                             // added only if one is missing. A Detector component is initialised
                             // with the voxel's saved info.
                             _voxelParents[i].GetChild(j).GetComponent<Collider>().isTrigger = true;

                            if (_voxelParents[i].GetChild(j).GetComponent<Rigidbody>() == null) {
                                _voxelParents[i].GetChild(j).gameObject.AddComponent<Rigidbody>();                                
                            }

                            _voxelParents[i].GetChild(j).GetComponent<Rigidbody>().isKinematic = true;
                            _voxelParents[i].GetChild(j).GetComponent<Rigidbody>().useGravity = false;
                            _voxelParents[i].GetChild(j).gameObject.AddComponent<Detector>().InitializeDetector(this, _voxelParents[i].GetChild(j).GetComponent<LevelObject>().VoxelInfo);
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);
                        }   
                    break;

                    case VoxelType.Listener:
                    for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);
                            _voxelParents[i].GetChild(j).GetComponent<LevelObject>().Collider.enabled = true;
                        }   
                    break;

                 case VoxelType.EndLevel:
                    for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);

                            // End-level voxels get a kinematic, gravity-free Rigidbody, reused if
                            // one already exists.
                            if (_voxelParents[i].GetChild(j).GetComponent<Rigidbody>() == null) {
                                _voxelParents[i].GetChild(j).gameObject.AddComponent<Rigidbody>();                                
                            }

                            _voxelParents[i].GetChild(j).GetComponent<Rigidbody>().isKinematic = true;
                            _voxelParents[i].GetChild(j).GetComponent<Rigidbody>().useGravity = false;
                        
                        }   
                    break;

                    // Bridges appear in both phases: they are made solid before the bake and
                    // activated after it.
                    case VoxelType.Bridge:
                        for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);
                            (_voxelParents[i].GetChild(j).GetComponent<LevelObject>() as BridgeObject).ActivateBridgeObject();
                            
                        }   
                    break;
            
            case VoxelType.SignPost:
                    for (int j = 0; j < _voxelParents[i].childCount; j++)
                        {
                            _voxelParents[i].GetChild(j).gameObject.SetActive(true);
                            _voxelParents[i].GetChild(j).GetComponent<LevelObject>().Collider.enabled = true;
                        }   
                    break;
            }
        }

        // Circuit links are resolved last, once every voxel type has been enabled.
        for (int i = 0; i < _voxelParents.Count; i++)
        {
            _voxelType = (VoxelType)Enum.Parse(typeof(VoxelType), _voxelParents[i].name, true);

            switch (_voxelType)
            {
                case VoxelType.Circuit:
                case VoxelType.Listener:
                    for (int j = 0; j < _voxelParents[i].childCount; j++)
                    {
                        _levelData.FindCircuitElements(_voxelParents[i].GetChild(j).GetComponent<LevelObject>());
                    }
                    break;
            }
        }

        _clouds.SetActive(true);
        yield return GetComponent<GameplayController>().ActivateGameplay(true);
        // Only the game fades in. The editor stays in view as it is.
        if(!_isInEditorLevels) { GetComponent<GameInstaller>().CallFadeIn(); }
    }

    /// <summary>
    /// Returns a played level to its editable state. Containers are switched to editor mode, and
    /// the navmesh is reset. Every level object is restored to its saved position and circuit
    /// state, with runtime physics and detectors removed. Clouds and grass effects are cleared
    /// before the editor UI takes over.
    /// </summary>
    private IEnumerator DeactivateLevel()
    {
        for (int i = 0; i < _voxelParents.Count; i++)
        {
            _voxelParents[i].GetComponent<Level>().SetAsEditorLevel();
        }

        GetComponent<NavmeshController>().ResetNavmesh();

        foreach (var levelObject in _levelObjects)
        {   
            // Objects hidden during play, such as merged ground and spawners, are only
            // reactivated. The position and component resets below apply only to objects active in
            // the hierarchy.
            if(!levelObject.activeInHierarchy)
            {
                levelObject.GetComponent<LevelObject>().ActivateLevelObject();   
                continue;
            }

            // Moves the object back to its saved voxel position, undoing any movement during play,
            // for example of a movable block.
            levelObject.transform.localPosition = levelObject.GetComponent<LevelObject>().VoxelInfo.Position;
            levelObject.GetComponent<LevelObject>().NearCircuitElementsPositions.Clear();
            levelObject.GetComponent<LevelObject>().IsOn = false;

            Destroy(levelObject.GetComponent<Rigidbody>());
            if(levelObject.TryGetComponent<Detector>(out var detector))
            {
                Destroy(detector);
            }

            if (levelObject.GetComponent<LevelObject>().VoxelInfo.Type == VoxelType.Circuit)
            {
                // Circuits and listeners go back to material index 0, while activation uses index
                // 1 for merged ground.
                levelObject.GetComponent<LevelObject>().SetLevelObjectMaterial(_levelData.GetVoxelData(VoxelType.Circuit).VoxelMaterials[0]);
            }

            if (levelObject.GetComponent<LevelObject>().VoxelInfo.Type == VoxelType.Listener)
            {
                levelObject.GetComponent<LevelObject>().SetLevelObjectMaterial(_levelData.GetVoxelData(VoxelType.Listener).VoxelMaterials[0]);
            }

            if(levelObject.GetComponent<LevelObject>().VoxelInfo.Type == VoxelType.Bridge)
            {
                levelObject.GetComponent<BridgeObject>().ResetBridge();
            }
           
        }



        _clouds.SetActive(false);

        // The grass root is found by name and destroyed. The stored _grassEffectsParent then
        // compares equal to null under Unity's object check, so the grass methods create a fresh
        // root on next use.
        Destroy(GameObject.Find("GrassEffects"));
        GetComponent<UiLevelEditor>().EnterOnEditorMode();
        
        yield break;
    }

    /// <summary>
    /// Creates the grass root only once. Later calls keep the existing one.
    /// </summary>
    public void CreateGrassParent()
    {
        if(_grassEffectsParent == null)
        {
            _grassEffectsParent = new GameObject("GrassEffects").transform;
        }
    }

    /// <summary>
    /// Ensures the grass root exists, then scatters grass meshes around the position.
    /// </summary>
    public void GenerateGrassAtPosition(Vector3 position)
        {
            if(_grassEffectsParent == null)
            {
                _grassEffectsParent = new GameObject("GrassEffects").transform;
            }

            GenerateRandomPositions(position);
        }

        /// <summary>
        /// Rolls _amountMeshes offsets inside the box from _minPosition to _maxPosition and adds
        /// each to the position. For example, with min (-0.5,0,-0.5), max (0.5,0.2,0.5) and
        /// position (3,1,4), every mesh lands between (2.5,1,3.5) and (3.5,1.2,4.5).
        /// </summary>
        public void GenerateRandomPositions(Vector3 position)
        {
            for (int i = 0; i < _amountMeshes; i++)
            {
                _newX = UnityEngine.Random.Range(_minPosition.x, _maxPosition.x);
                _newY = UnityEngine.Random.Range(_minPosition.y, _maxPosition.y); 
                _newZ = UnityEngine.Random.Range(_minPosition.z, _maxPosition.z);

                _spawnPositions.Add(position + new Vector3(_newX, _newY, _newZ));
            }

            SpawnAdditionalMesh();
        }

        /// <summary>
        /// Spawns one grass mesh per collected position under the grass root, each with a random
        /// uniform scale. The list is then cleared so the next call starts empty.
        /// </summary>
        private void SpawnAdditionalMesh()
        {
            foreach (var position in _spawnPositions)
            {
                _currentAdditionalMesh = Instantiate(_additionalMesh, position, Quaternion.identity, _grassEffectsParent);
                _scaleFactor = UnityEngine.Random.Range(_scaleMinMax.x, _scaleMinMax.y);
                _currentAdditionalMesh.transform.localScale = new Vector3(_scaleFactor, _scaleFactor, _scaleFactor);
            }
            
            _spawnPositions.Clear();
        }
    

    /// <summary>
    /// Returns the saved player spawner position. Without a spawner it logs in-game and falls back
    /// to Vector3.up, which is (0,1,0).
    /// </summary>
    public Vector3 GetSpawnPlayerPosition()
    {
        if (_levelData.IsPlayerSpawnerCreated())
        {
            Debug.Log("Player Spawner Exist at " + _levelData.GetVoxelInfoByType(VoxelType.PlayerSpawner).Position);
            return _levelData.GetVoxelInfoByType(VoxelType.PlayerSpawner).Position;
        }
        else 
        {
            GetComponent<UIController>().LogInGame("Not Player Spawner");
            Debug.Log("Not Player Spawner");
            return Vector3.up;
        }
    }

    public void SetNewVoxelInfo(VoxelInfo info)
    {
        _levelData.SaveVoxel(info);
    }

    /// <summary>
    /// Linear scan that returns the first level object whose saved position equals the given one,
    /// or null if none does. Destroyed entries compare equal to null and are skipped.
    /// </summary>
    public LevelObject GetLevelObjectByPosition(Vector3 position)
    {
        for (int i = 0; i < _levelObjects.Count; i++)
        {
            if(_levelObjects[i] != null && _levelObjects[i].GetComponent<LevelObject>().VoxelInfo.Position == position)
            {
                return _levelObjects[i].GetComponent<LevelObject>();
            }
        }

        return null;
    }

    public LevelData GetLevelData()
    {
        return _levelData;
    }

     /// <summary>
     /// Clears the play flags and the object list, then destroys the children of every type
     /// container, while the containers themselves are kept. Grass meshes are removed and the grid
     /// is reset. Unity's Destroy is deferred, so childCount stays stable during the loop.
     /// </summary>
     public IEnumerator EraseLevel()
    {
        _isPlayerSpawnerActive = false;
        _isEndLevelActive = false;

        _levelObjects.Clear();
        foreach (var parent in _voxelParents)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
        if (_grassEffectsParent != null)
        {
            DestroyAdditionalMeshes(_grassEffectsParent);
        }

        _gridController.ResetGrid();
        
        yield break;
    }

    public void DestroyAdditionalMeshes(Transform parent)
        {
            // Walks the children from the last index down to 0, reading childCount once before the
            // loop.
            for (int i = parent.transform.childCount - 1; i >= 0; i--)
            {
                
                Destroy(parent.transform.GetChild(i).gameObject);
            }
        }

    /// <summary>
    /// Starts the behaviour only when the slot is empty; otherwise the request is silently dropped.
    /// The slot stays held until StopBehaviour runs.
    /// </summary>
    private void StartLevelBehaviour(IEnumerator behaviour)
    {
        if(_levelBehaviour.IfPresent()) { return; }
        _levelBehaviour = new Optional<IEnumerator>(behaviour);
        _behaviourController = new CoroutineController(_levelBehaviour, this);
        _behaviourController.StartCurrentCoroutine();
    }

    /// <summary>
    /// Stops the running coroutine and empties the slot, which lets StartLevelBehaviour accept the
    /// next request.
    /// </summary>
    private void StopBehaviour()
    {
        if(_levelBehaviour.IfPresent())
        {
            _behaviourController.StopCurrentCoroutine();
            _levelBehaviour = new Optional<IEnumerator>();
        }
    }

    /// <summary>
    /// Clears the level data's voxel list when the application quits.
    /// </summary>
    private void OnApplicationQuit() {
        _levelData.ClearLevelVoxels();
    }
}
