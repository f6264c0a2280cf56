/*
 * Sets up the level editor scene and switches it between editing and playtesting. Awake caches
 * components, wires the gameplay and setting toggles and starts in editor mode, and Start then
 * builds the editor grid. Turning the gameplay toggle on hides editor elements, swaps to game
 * input and runs a coroutine that activates the level; turning it off runs the reverse. While one
 * switch coroutine is present in _gameBehaviour, StartBehaviour ignores new ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridController))]
[RequireComponent(typeof(LevelController))]
[RequireComponent(typeof(InputLevelEditor))]
[RequireComponent(typeof(NavmeshController))]
[RequireComponent(typeof(GameplayController))]
public class LevelEditorInstaller : Installer
{
    [SerializeField]
    private GridData _gridData;
    [SerializeField]
    private LevelData _levelData;
    [SerializeField]
    private InputData _inpuData;
    /// <summary>
    /// Objects shown only in editor mode; TurnEditor sets each one active to match IsEditorMode.
    /// </summary>
    public GameObject[] EditorElementsTunrOff;

    private GridController _gridController;
    private LevelController _levelController;
    private InputLevelEditor _inputLevelEditor;
    private InputGame _inputGame;
    private NavmeshController _navmeshController;
    private GameplayController _gameplayController;
    private DataAdapter _dataAdapter;
    private Yielders _yielders = new Yielders();
    private Spawner _spawner = new Spawner();
    private Toggle _gameModeToggle;
    private Toggle _settingToggle;
    /// <summary>
    /// Holds the running mode-switch coroutine, from StartBehaviour until that coroutine's own
    /// StopBehaviour call.
    /// </summary>
    private Optional<IEnumerator> _gameBehaviour = new Optional<IEnumerator>();
    private CoroutineController _behaviourController;
    private bool _isEditorMode;

    public DataAdapter DataAdapter => _dataAdapter;
    /// <summary>
    /// Every set, even to the same value, re-applies the input components through SetEditor.
    /// </summary>
    public bool IsEditorMode
    {
        get
        {
            return _isEditorMode;
        }

        set
        {
            _isEditorMode = value;
            SetEditor();
        }
    }

    private void SetEditor()
    {
        // Guards sets that happen before Awake has cached the input components.
        if (_inputLevelEditor == null)
        {
            return;
        }

        // Both are turned off first, so exactly one ends up enabled.
        _inputLevelEditor.enabled = false;
        _inputGame.enabled = false;

        if (IsEditorMode)
        {
            _inputLevelEditor.enabled = true;
            return;
        }

        _inputGame.enabled = true;
    }

    private void Awake()
    {
        SettingApplication();

        _levelData.ClearLevelVoxels();
        _gridController = GetComponent<GridController>();

        _levelController = GetComponent<LevelController>();

        _inputLevelEditor = GetComponent<InputLevelEditor>();
        _inputLevelEditor.SetInputData(_inpuData);

        _inputGame = GetComponent<InputGame>();
        _inputGame.SetInputData(_inpuData);

        // This is set after both input components are cached, so SetEditor enables editor input.
        IsEditorMode = true;

        _navmeshController = GetComponent<NavmeshController>();
        _gameplayController = GetComponent<GameplayController>();

        // GameObject.Find looks the toggles up by name, so active objects named "GameplayToggle"
        // and "SettingToggle" must exist, or GetComponent throws NullReferenceException.
        _gameModeToggle = GameObject.Find("GameplayToggle").GetComponent<Toggle>();
        _gameModeToggle.onValueChanged.AddListener(SetMode);

        _dataAdapter = new DataAdapter(_globalData, GetComponent<UIController>());

        GetComponent<UiLevelEditor>().AssignGlobalData(_globalData);
        GetComponent<UiLevelEditor>().AssingOptionToDropDown();

        _settingToggle = GameObject.Find("SettingToggle").GetComponent<Toggle>();
        // The lambda ignores the new value; SetInput reads toggle.isOn instead.
        _settingToggle.onValueChanged.AddListener((bool a) => { SetInput(_settingToggle); });
    }

    private void SettingApplication()
    {
        Application.targetFrameRate = 60;
    }
    
    private void Start()
    {
        _levelController.SetLevelController(_globalData, _levelData, true);
        _gridController.SetGridController(_gridData, _yielders);
        _gridController.GenerateEditorGrid();
    }

    public void SetMode(bool state)
    {
        if (state)
        {
            GameplayMode();
            return;
        }

        EditorMode();
    }

    public void GameplayMode()
    {
        Debug.Log("Enter Game Mode");
        IsEditorMode = false;
        TurnEditor(IsEditorMode);

        _gridController.SetGridState(false);
        // The grid is hidden at once, while level activation and the gameplay camera wait for the
        // coroutine.
        StartBehaviour(ActivateGame());
    }

    private void StartBehaviour(IEnumerator behaviour)
    {
        // If a switch is already running, this call does nothing and the requested coroutine is
        // not run.
        if (_gameBehaviour.IfPresent())
        {
            return;
        }

        _gameBehaviour = new Optional<IEnumerator>(behaviour);
        _behaviourController = new CoroutineController(_gameBehaviour, this);
        _behaviourController.StartCurrentCoroutine();
    }

    private void StopBehaviour()
    {
        if (_gameBehaviour.IfPresent())
        {
            _behaviourController.StopCurrentCoroutine();
            _gameBehaviour = new Optional<IEnumerator>();
        }
    }

    private IEnumerator ActivateGame()
    {
        yield return _levelController.ActivateLevel(true);
        GetComponent<CameraController>().SetGameplayMode(true);

        // Clearing _gameBehaviour from inside the coroutine lets the next mode switch start.
        StopBehaviour();
    }

    public void EditorMode()
    {
        IsEditorMode = true;
        TurnEditor(IsEditorMode);

        Debug.Log("Enter Editor Mode");

        StartBehaviour(DeactivateGame());
    }

    private IEnumerator DeactivateGame()
    {
        // Gameplay stops before the level is deactivated, and the grid and editor camera return
        // only after both finish.
        yield return _gameplayController.ActivateGameplay(false);
        yield return _levelController.ActivateLevel(false);
        _gridController.SetGridState(true);
        GetComponent<CameraController>().SetGameplayMode(false);

        StopBehaviour();
    }

    private void TurnEditor(bool state)
    {
        foreach (GameObject item in EditorElementsTunrOff)
        {
            item.SetActive(state);
        }
    }

    /// <summary>
    /// Setting isOn fires onValueChanged when the value changes, so this runs SetMode;
    /// EndLevelObject uses it to leave play mode.
    /// </summary>
    public void SetGameToggle(bool state)
    {
        _gameModeToggle.isOn = state;
    }

    /// <summary>
    /// Editor input is enabled only while the setting toggle is off.
    /// </summary>
    private void SetInput(Toggle toggle)
    {
        GetComponent<InputLevelEditor>().InputActive = !toggle.isOn;
    }
}
