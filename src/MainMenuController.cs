/*
 * Drives the main menu scene. It switches panels and fills the level and campaign dropdowns and
 * level lists from the global data. It also edits, saves, imports and exports campaigns. Scene
 * changes and quitting take two steps: a public method starts a fade-out and stores the follow-up
 * in _actionMenu, and UpdatedFadeState runs it once the fade-out ends. Saving, exporting and
 * importing run as one coroutine at a time through RunBehaviour, and each of those coroutines ends
 * by calling StopBehaviour. MainMenuLevelObject rows call back into AddLevelToCampaign,
 * RemoveLevelFromCampaign and RemoveCampaign.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SFB;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class MainMenuController : UIController
{
    #region Fields
    [SerializeField] private LevelData _levelData;
    /// <summary>
    /// Built in Awake from the global data; it performs the campaign saves, file deletes, imports
    /// and share exports.
    /// </summary>
    private DataAdapter _dataAdapter;
    //Methods
    private UndefinedMethod _actionMenu;
    //UI
    readonly List<Dropdown.OptionData> _dropdownOptions = new List<Dropdown.OptionData>();
    [SerializeField] private Menu[] _menus;
    [SerializeField] private Dropdown _loadLevelDropdown;
    [SerializeField] private Dropdown _loadCampaignDropdown;
    private Dropdown.OptionData _templateDropdownOptionData;
    //Convertion
    private LevelSerialized _levelSelected;
    /// <summary>
    /// Campaign whose levels are listed in the editor panel. It is null when no campaign exists,
    /// and it is the target of AddLevelToCampaign and ExportCampaign.
    /// </summary>
    public CampaignSerialized _campaignSelected;
    private CampaignSerialized _newCampaign;
    private string _newCampaignName;
    private CampaignSerialized _campaignToErase;
    private ShareCampaignSerialized _newShareCampaign;
    public ShareCampaignSerialized _shareCampaignSelected;
    //Main Menu Objects
    [SerializeField] private GameObject _title;
    [SerializeField] private InputField _campaignNameInputField;
    [SerializeField] private Button _createCampaignButton;
    [SerializeField] private Button _importCampaignButton;
    [SerializeField] private Button _exportCampaignButton;
    [SerializeField] private Dropdown _campaignsDropdown;
    
    [SerializeField] private Transform _campaignLevelsParent;
    [SerializeField] private GameObject _campaignLevelObject;
    [SerializeField] private Transform _globalLevelsParent;
    [SerializeField] private GameObject _globalLevelObject;
    private GameObject _currentLevelObject;

    /// <summary>
    /// Empty while no save, import or export coroutine runs; RunBehaviour fills it and
    /// StopBehaviour empties it again.
    /// </summary>
    private Optional<IEnumerator> _menuBehaviour = new Optional<IEnumerator>();
    private CoroutineController _behaviourController;
    private string[] _pathImport;
    private string _pathExport;
    private string _levelShareCampaignName;
    Yielders _yielders = new Yielders();
    #endregion
    #region Methods

    protected override void Awake()
    {
        // base.Awake must run first, because it finds the fader that CallFadeIn and every scene
        // change use and subscribes UpdatedFadeState to its fade end.
        base.Awake();
        _dataAdapter = new DataAdapter(_globalData, GetComponent<UIController>());
        GetComponent<LocalizationController>().InitializeLocalization();
        // The main panel is shown first; RefreshUI then fills every dropdown and level list
        // from the global data.
        GoMenu((int)MenuType.Main);
        // The campaign dropdown fill sets its value without notify and calls SelectCampaign
        // itself, so selecting the first campaign does not depend on this listener.
        _campaignsDropdown.onValueChanged.AddListener(SelectCampaign);
        _createCampaignButton.onClick.AddListener(CreateCampaign);
        _importCampaignButton.onClick.AddListener(ImportCampaign);
        _exportCampaignButton.onClick.AddListener(ExportCampaign);
        RefreshUI();
        CallFadeIn();
    }
    
    
    /// <summary>
    /// Hides every menu and shows only those whose MenuType cast to int equals type. CampaignEditor
    /// also hides the title, and no menu matching means nothing but the title is shown.
    /// </summary>
    public void GoMenu(int type)
    {
        _title.SetActive(true);
        foreach (Menu menus in _menus)
        {
            menus.MenuObject.SetActive(false);
        }
        foreach (Menu menu in _menus)
        {
            // The title is hidden from inside the loop, so with an empty _menus array it stays
            // visible even for CampaignEditor.
            switch (type)
            {
                case (int)MenuType.CampaignEditor:
                    _title.SetActive(false);
                    break;
            }
            if ((int)menu.MenuType == type)
            {
                menu.MenuObject.SetActive(true);
            }
        }
    }
    
    
    public void LoadLevelOnGameScene()
    {
        // The level is looked up by the dropdown's shown text; Find returns the first level with
        // that name, or null if none matches.
        _levelSelected = _globalData.Levels.Find(x => x.Name == _loadLevelDropdown.options[_loadLevelDropdown.value].text);
        _levelData.AssingSerializeLevel(_levelSelected);
        // Starting the fade-out and storing the action are the two halves of a scene change; the
        // scene loads only when UpdatedFadeState sees the fade-out end.
        _fader.SetFade(false, 1);
        _actionMenu = new UndefinedMethod(ActionGoGameScene);
    }
    
    
    public void LoadCampaignOnSceneGame()
    {
        _campaignSelected = _globalData.Campaigns.Find(x => x.Name == _loadCampaignDropdown.options[_loadCampaignDropdown.value].text);
        // An empty campaign stops here, before any fade starts, so the menu stays usable.
        if (_campaignSelected.Levels.Count == 0)
        {
            Debug.Log("No levels in this campaign");
            return;
        }
        // The campaign name and a level index of 0 are written to the global data before the scene
        // is left.
        _globalData.CampaignToPlay = _campaignSelected.Name;
        _globalData.CampaignLevelIndex = 0;
        _fader.SetFade(false, 1);
        _actionMenu = new UndefinedMethod(ActionGoGameScene);
    }
    
    
    private void ActionGoGameScene()
    {
        SceneManager.LoadScene(2);
    }
    
    
    public void GoEditorScene()
    {
        _fader.SetFade(false, 1f);
        _actionMenu = new UndefinedMethod(ActionEditorScene);
    }
    
    
    private void ActionEditorScene()
    {
        SceneManager.LoadScene(1);
    }
    
    
    public void Exit()
    {
        _fader.SetFade(false, 1);
        _actionMenu = new UndefinedMethod(ActionExit);
    }
    
    
    private void ActionExit()
    {
        Application.Quit();
        Debug.Log("Exit game");
    }
    
    
    protected override void UpdatedFadeState(bool fadeIn, bool endFade)
    {
        base.UpdatedFadeState(fadeIn, endFade);
        // Only the end of a fade-out triggers the stored action; fade-ins and unfinished fades
        // leave it untouched.
        if (!fadeIn && endFade)
        {
            _actionMenu.CallMethod();
        }
    }
    
    
    public void AssingOptionToLoadLevelDropDown()
    {
        // Both the dropdown's options and the shared buffer are cleared, so a refill never keeps
        // stale names.
        _loadLevelDropdown.options.Clear();
        _dropdownOptions.Clear();
        foreach (LevelSerialized level in _globalData.Levels)
        {
            // Each level gets its own OptionData; reusing one object would make every option show
            // the last name.
            _templateDropdownOptionData = new Dropdown.OptionData();
            _templateDropdownOptionData.text = level.Name;
            _dropdownOptions.Add(_templateDropdownOptionData);
        }
        foreach (Dropdown.OptionData option in _dropdownOptions)
        {
            _loadLevelDropdown.options.Add(option);
        }
    }
    
    
    public void AssingOptionToLoadCampaignDropDown()
    {
        _loadCampaignDropdown.options.Clear();
        _dropdownOptions.Clear();
        foreach (CampaignSerialized campaign in _globalData.Campaigns)
        {
            _templateDropdownOptionData = new Dropdown.OptionData();
            _templateDropdownOptionData.text = campaign.Name;
            _dropdownOptions.Add(_templateDropdownOptionData);
        }
        foreach (Dropdown.OptionData option in _dropdownOptions)
        {
            _loadCampaignDropdown.options.Add(option);
        }
    }
    
    
    private void CreateCampaign()
    {
        Debug.Log("Create Campaign");
        // Blank or whitespace-only names are ignored, and the field keeps its text.
        if (string.IsNullOrWhiteSpace(_campaignNameInputField.text))
        {
            return;
        }
        _newCampaignName = string.Empty;
        _newCampaignName = _campaignNameInputField.text;
        // The field is cleared before the duplicate check, so a duplicate name also empties it.
        _campaignNameInputField.text = string.Empty;
        if (IsCampaignAlreadyCreated(_newCampaignName))
        {
            return;
        }
        _newCampaign = new CampaignSerialized();
        _newCampaign.Name = _newCampaignName;
        _newCampaign.DataType = DataType.Campaign;
        _globalData.Campaigns.Add(_newCampaign);
        GetComponent<UIController>().LogInGame("Create campaign: " + _newCampaignName);
        // This refill reselects index 0, so the campaign shown after creation is the first in the
        // list, not necessarily the new one.
        AssingOptionToCampaignDropDown();
        // Saving goes through RunBehaviour, so it is dropped if another save, import or export is
        // still running.
        SaveCampaign(_newCampaign);
        AssingOptionToLoadCampaignDropDown();
    }
    
    
    private void SaveCampaign(CampaignSerialized campaign)
    {
        RunBehaviour(SerializeCampaign(campaign));
    }
    
    
    private void SaveSelectedCampaign()
    {
        RunBehaviour(SerializeCampaign(_campaignSelected));
    }
    
    
    private IEnumerator SerializeCampaign(CampaignSerialized campaign)
    {
        yield return _dataAdapter.SaveCampaign(campaign);
        // StopBehaviour runs only after the save yields back, which frees the slot for the next
        // RunBehaviour.
        StopBehaviour();
    }
    
    
    private bool IsCampaignAlreadyCreated(string name)
    {
        foreach (CampaignSerialized _campaign in _globalData.Campaigns)
        {
            // The name match is exact and case-sensitive, so "Tour" and "tour" can both exist.
            if (name == _campaign.Name)
            {
                Debug.Log("One campaign exits with this name");
                return true;
            }
        }
        return false;
    }
    
    public void AssingOptionToCampaignDropDown()
    {
        _campaignsDropdown.options.Clear();
        _dropdownOptions.Clear();
        foreach (CampaignSerialized campaign in _globalData.Campaigns)
        {
            _templateDropdownOptionData = new Dropdown.OptionData();
            _templateDropdownOptionData.text = campaign.Name;
            _dropdownOptions.Add(_templateDropdownOptionData);
        }
        // SelectCampaign(0) runs only when options exist; with none left nothing stays selected.
        if (_dropdownOptions.Count > 0)
        {
            foreach (Dropdown.OptionData option in _dropdownOptions)
            {
                _campaignsDropdown.options.Add(option);
            }
            _campaignsDropdown.SetValueWithoutNotify(0);
            SelectCampaign(0);
        }
        else
        {
            EraseCampaignLevels();
            _campaignSelected = null;
        }
        // Closes the list if it was open and updates the caption to the new value.
        _campaignsDropdown.Hide();
        _campaignsDropdown.RefreshShownValue();
    }
    
    
    private void SelectCampaign(int value)
    {
        // Old rows are removed first, so switching campaigns doesn't stack the previous campaign's
        // levels.
        EraseCampaignLevels();
        // value indexes the current options; a name that isn't in the global list leaves the
        // selection null and shows no rows.
        _campaignSelected = _globalData.Campaigns.Find(x => x.Name == _campaignsDropdown.options[value].text);
        if (_campaignSelected == null)
        {
            return;
        }
        Debug.Log("Campaign " + _campaignSelected.Name + " selected");
        // One row is made per entry, in stored order, so a level added twice gets two rows.
        foreach (string levelName in _campaignSelected.Levels)
        {
            CreateCampaignLevelObject(levelName);
        }
    }
    
    
    private void EraseCampaignLevels()
    {
        // EraseLevelFromMenu either deactivates the first child or destroys the row. Destroy takes
        // effect at frame end, so childCount stays stable through this loop.
        for (var i = 0; i < _campaignLevelsParent.childCount; i++)
        {
            if (_campaignLevelsParent.GetChild(i).TryGetComponent(out MainMenuLevelObject level))
            {
                level.EraseLevelFromMenu();
            }
        }
    }
    
    
    private void RunBehaviour(IEnumerator newBehaviour)
    {
        // Only one coroutine runs at a time; a request made while another runs is dropped, not
        // queued.
        if (_menuBehaviour.IfPresent())
        {
            return;
        }
        _menuBehaviour = new Optional<IEnumerator>(newBehaviour);
        _behaviourController = new CoroutineController(_menuBehaviour, this);
        _behaviourController.StartCurrentCoroutine();
    }
    
    
    private void StopBehaviour()
    {
        if (_menuBehaviour.IfPresent())
        {
            // Called from the coroutine's own last step, so it also resets the slot for the next
            // request.
            _behaviourController.StopCurrentCoroutine();
            _menuBehaviour = new Optional<IEnumerator>();
        }
    }
    
    
    private void CreateCampaignGlobalLevelElements()
    {
        // Destroy is deferred to frame end, so the old rows still count as children during this
        // loop and every one is reached.
        for (int i = 0; i < _globalLevelsParent.childCount; i++)
        {
            Destroy(_globalLevelsParent.GetChild(i).gameObject);
        }
        for (int i = 0; i < _globalData.Levels.Count; i++)
        {
            _currentLevelObject = Instantiate(_globalLevelObject, _globalLevelsParent);
            _currentLevelObject.GetComponent<MainMenuLevelObject>().Initialize(MainMenuObjectType.GlobalLevelObject, _globalData.Levels[i].Name, this);
        }
    }
    
    
    public void RemoveCampaign(string campaignName)
    {
        // Find returns null when no campaign has that name, and then nothing is changed or
        // deleted.
        _campaignToErase = _globalData.Campaigns.Find(x => x.Name == campaignName);
        if (_campaignToErase == null)
        {
            return;
        }
        _globalData.Campaigns.Remove(_campaignToErase);
        // Both campaign dropdowns refill from the shortened list; the editor dropdown reselects
        // index 0, or clears the selection when none remain.
        AssingOptionToCampaignDropDown();
        AssingOptionToLoadCampaignDropDown();
        // The stored file is deleted only after the in-memory list and the UI are updated.
        _dataAdapter.DeleteFile(DataType.Campaign, campaignName);
        _campaignToErase = null;
    }
    
    public void AddLevelToCampaign(string text)
    {
        if (_campaignSelected == null)
        {
            return;
        }
        // The name is appended without a duplicate check, then saved, and gets a row at the end of
        // the list.
        _campaignSelected.Levels.Add(text);
        SaveCampaign(_campaignSelected);
        CreateCampaignLevelObject(text);
    }

    public void RemoveLevelFromCampaign(string text)
    {
        // List.Remove drops only the first matching entry, so a level added twice keeps one copy.
        if (_campaignSelected.Levels.Contains(text))
        {
            _campaignSelected.Levels.Remove(text);
        }
        SaveCampaign(_campaignSelected);
    }
    
    
    private void CreateCampaignLevelObject(string levelName)
    {
        Debug.Log("Create campaign level object " + levelName);
        _currentLevelObject = Instantiate(_campaignLevelObject, _campaignLevelsParent);
        _currentLevelObject.GetComponent<MainMenuLevelObject>().Initialize(MainMenuObjectType.CampaignLevelObject, levelName, this);
    }
    
    
    private void ExportCampaign()
    {
        if (_campaignSelected == null)
        {
            return;
        }
        _pathExport = StandaloneFileBrowser.SaveFilePanel("Save File", "", _campaignSelected.Name, "json");
        // An empty path ends the export before anything is built.
        if (_pathExport == string.Empty)
        {
            return;
        }
        _newShareCampaign = new ShareCampaignSerialized();
        _newShareCampaign.Name = _campaignSelected.Name;
        _newShareCampaign.DataType = DataType.ShareCampaign;
        _newShareCampaign.LevelsOrder.Clear();
        
        foreach (string level in _campaignSelected.Levels)
        {
            // Levels are stored under the campaign name plus the level name. For example, campaign
            // A with levels [L1, L2, L1] stores A_L1 and A_L2 once each, while LevelsOrder becomes
            // A_L1, A_L2, A_L1.
            _levelShareCampaignName = _newShareCampaign.Name + "_" + level;
            
            if (_newShareCampaign.Levels.Find(x => x.Name == _levelShareCampaignName) == null)
            {
                // The copy takes only the voxels of the global level with that name; every listed
                // name must exist globally, since a null from Find would throw here.
                _levelSelected = new LevelSerialized(_globalData.Levels.Find(x => x.Name == level).LevelVoxels);
                _levelSelected.Name = _levelShareCampaignName;
                _newShareCampaign.Levels.Add(_levelSelected);
                Debug.Log("Sasving level: " + _levelShareCampaignName);
            }
            _newShareCampaign.LevelsOrder.Add(_levelShareCampaignName);
        }
        Debug.Log("Export campaign: " + _newShareCampaign.Name);
        RunBehaviour(ExportingCampaign(_newShareCampaign));
        _pathExport = string.Empty;
    }
    
    
    private IEnumerator ExportingCampaign(ShareCampaignSerialized campaign)
    {
        yield return _dataAdapter.SaveShareCampaign(campaign, _pathExport);
        Debug.Log(campaign.Name + " exported");
        StopBehaviour();
    }
    
    
    private void ImportCampaign()
    {
        _pathImport = StandaloneFileBrowser.OpenFilePanel("Open File", "", "json", false);
        // An empty array ends the import, and only the first selected path is used.
        if (_pathImport.Length == 0)
        {
            return;
        }
        Debug.Log("Import campaign from: " + _pathImport[0]);
        RunBehaviour(ImportingShareCampaign(_pathImport[0]));
    }
    
    
    private IEnumerator ImportingShareCampaign(string path)
    {
        yield return _dataAdapter.ImportShareCampaign(path);
        // The UI is rebuilt after the import completes, so the dropdowns and lists match the
        // global data.
        RefreshUI();
        StopBehaviour();
    }
    
    public void RefreshUI()
    {
        // The editor campaign dropdown step also reselects the first campaign and rebuilds its
        // level rows before the global level rows are rebuilt.
        AssingOptionToLoadLevelDropDown();
        AssingOptionToLoadCampaignDropDown();
        AssingOptionToCampaignDropDown();
        CreateCampaignGlobalLevelElements();
    }
    #endregion
}
