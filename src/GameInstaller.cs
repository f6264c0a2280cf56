/*
 * Sets up the play scene: Awake caps the frame rate, caches the sibling components and passes the
 * input data on, and Start picks the level. With no campaign chosen, the first saved level is used
 * unless one is already loaded. With a campaign, the level at the stored campaign index is loaded
 * by name. Finishing a level either advances that index and loads scene 2, or clears the campaign
 * choice and loads scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(LevelController))]
[RequireComponent(typeof(InputGame))]
[RequireComponent(typeof(NavmeshController))]
[RequireComponent(typeof(GameplayController))]
[RequireComponent(typeof(GameUIController))]
public class GameInstaller : Installer
{
    [SerializeField]
    private LevelData _levelData;
    [SerializeField]
    private InputData _inpuData;
    [SerializeField]
    private GridData _gridData;
    public GridData GridData => _gridData;

    private LevelController _levelController;
    private InputGame _inputGame;
    private NavmeshController _navmeshController;
    private GameplayController _gameplayController;
    private GameUIController _gameUIController;
    private DataAdapter _dataAdapter;
    private Yielders _yielders = new Yielders();
    private Spawner _spawner = new Spawner();
    private CampaignSerialized _currentCampaign;
    private int _currentCampaignLevelIndex;
    private LevelSerialized _currentLevel;

    private void Awake()
    {
        SettingApplication();
        _levelController = GetComponent<LevelController>();
        _inputGame = GetComponent<InputGame>();
        _inputGame.SetInputData(_inpuData);

        _navmeshController = GetComponent<NavmeshController>();
        _gameplayController = GetComponent<GameplayController>();
        _gameUIController = GetComponent<GameUIController>();
        GetComponent<CameraController>().SetGameplayMode(true);

        _dataAdapter = new DataAdapter(_globalData, GetComponent<UIController>());
    }

    private void SettingApplication()
    {
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        InitializeInstaller();
    }

    public void InitializeInstaller()
    {
        // An empty campaign name means a single level is played, outside any campaign.
        if (string.IsNullOrEmpty(_globalData.CampaignToPlay))
        {
            // A level already held in _levelData is kept; the first saved level is used only when
            // nothing is loaded.
            if (!_levelData.IsLevelLoad())
            {
                LoadFirstLevelInList();
            }
        }
        else
        {
            // A non-null _currentCampaign is what makes CheckNextLevel step through the campaign
            // instead of just loading scene 2.
            _currentCampaign = _globalData.Campaigns.Find(x => x.Name == _globalData.CampaignToPlay);
            LoadLevelByIndex(_globalData.CampaignLevelIndex);
        }

        // This runs after the level is assigned. Passing false marks gameplay use, while the
        // editor installer passes true.
        _levelController.SetLevelController(_globalData, _levelData, false);
    }

    public void LoadFirstLevelInList()
    {
        // With no saved levels there is nothing to play, so the player leaves for the menu.
        if (_globalData.Levels.Count > 0)
        {
            _levelData.AssingSerializeLevel(_globalData.Levels[0]);
        }
        else
        {
            GetComponent<GameUIController>().GoMainMenu();
        }
    }

    /// <summary>
    /// An index past the end of the campaign, or a level no longer saved, sends the player to the
    /// main menu instead of loading anything.
    /// </summary>
    public void LoadLevelByIndex(int index)
    {
        // Campaigns store level names, so the level is looked up by name.
        _currentLevel = _currentCampaign.Levels.Count > index ? _globalData.Levels.Find(x => x.Name == _currentCampaign.Levels[index]) : null;
        if (_currentLevel != null)
        {
            Debug.Log("loading Level: " + _currentLevel.Name);
            _levelData.AssingSerializeLevel(_currentLevel);
        }
        else
        {
            // At once: the screen is still black from the scene load, and a fade-out would be
            // undone by the level's fade-in.
            GoMainMenu();
        }
    }

    public void CheckNextLevel()
    {
        if (_currentCampaign != null)
        {
            // Example: in a campaign of 3 levels, index 1 moves to 2 and loads scene 2; at index
            // 2, the last level, the player goes to GoMainMenu.
            if (_globalData.CampaignLevelIndex < _currentCampaign.Levels.Count - 1)
            {
                _globalData.CampaignLevelIndex++;
                // InitializeInstaller in the loaded scene reads CampaignLevelIndex to pick the
                // level.
                SceneManager.LoadScene(2);
            }
            else
            {
                GoMainMenu();
            }
        }
        else
        {
            // Without a campaign there is no index to advance; the scene is loaded again as is.
            SceneManager.LoadScene(2);
        }
    }

    private void ResetCampaignToPlay()
    {
        // Clearing both makes a later play start outside any campaign, at index 0.
        _globalData.CampaignToPlay = null;
        _globalData.CampaignLevelIndex = 0;
    }

    public void CallFadeIn()
    {
        _gameUIController.CallFadeIn();
    }

    public void GoMainMenu()
    {
        // The campaign is cleared before leaving, so a later session does not resume it.
        ResetCampaignToPlay();
        SceneManager.LoadScene(0);
    }
}
