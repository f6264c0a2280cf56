/*
 * Level editor UI that fills the load dropdown with saved level names and loads or saves levels by
 * name through the LevelController on this object. It fades out before returning to the first
 * scene. It also opens a text panel for a chosen voxel, pausing this object's game and editor
 * input components while the panel is open. On save, it hands the typed text to the
 * LevelController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiLevelEditor : UIController
{
    [SerializeField] private Dropdown _loadDropdown;
    private Dropdown.OptionData _templateDropdownOptionData;
    [SerializeField] private InputField _saveInputField;
    [SerializeField] private InputField _insertTextInputField;
    [SerializeField] private Toggle _settingsToggle;
    [SerializeField] private Toggle _loadToggle;
    [SerializeField] private Toggle _saveToggle;
    private EventToggleGroup _eventToggleGroup;
    private GameObject _insertTextParent;
    private List<Dropdown.OptionData> _dropdownOptions = new List<Dropdown.OptionData>();

    private UndefinedMethod _actionMenu;
    private VoxelInfo _selectedVoxelInfo;

    protected override void Awake()
    {
        base.Awake();
        _eventToggleGroup = FindObjectOfType<EventToggleGroup>();
        // The panel that is hidden and shown is the input field's parent, so its sibling controls
        // go with it.
        _insertTextParent = _insertTextInputField.transform.parent.gameObject;
        _insertTextParent.SetActive(false);
        CallFadeIn();
    }

    public void AssingOptionToDropDown()
    {
        _loadDropdown.options.Clear();
        _dropdownOptions.Clear();

        // Options follow the order of _globalData.Levels, and Load reads the level name back from
        // the chosen option's text.
        foreach (LevelSerialized item in _globalData.Levels)
        {
            _templateDropdownOptionData = new Dropdown.OptionData();
            _templateDropdownOptionData.text = item.Name;
            _dropdownOptions.Add(_templateDropdownOptionData);
        }

        foreach (Dropdown.OptionData item in _dropdownOptions)
        {
            _loadDropdown.options.Add(item);
        }

        // Hide closes an open list, and RefreshShownValue updates the caption to match the rebuilt
        // options.
        _loadDropdown.Hide();
        _loadDropdown.RefreshShownValue();
    }

    public void Load()
    {
        GetComponent<LevelController>().LoadLevel(_loadDropdown.options[_loadDropdown.value].text);
        CollapseSettingsToogle();
    }

    public void Save()
    {
        GetComponent<LevelController>().SaveLevel(_saveInputField.text);
        _saveInputField.text = string.Empty;
        CollapseSettingsToogle();
    }

    public void GoMainMenu()
    {
        _fader.SetFade(false, 1f);
        // The scene load waits until UpdatedFadeState reports the end of a fade with fadeIn false.
        _actionMenu = new UndefinedMethod(ActionGoMainMenu);
    }

    private void ActionGoMainMenu()
    {
        SceneManager.LoadScene(0);
    }

    protected override void UpdatedFadeState(bool fadeIn, bool endFade)
    {
        base.UpdatedFadeState(fadeIn, endFade);
        if (!fadeIn && endFade)
        {
            _actionMenu.CallMethod();
        }
    }

    public void EnterOnEditorMode()
    {
        _eventToggleGroup.EnterEditMode();
    }

    public void RefreshLevels()
    {
        AssingOptionToDropDown();
    }

    public void OpenInsertText(VoxelInfo info)
    {
        // A new VoxelInfo is built from the type, position, direction and floor index, then kept
        // until SaveTextOnVoxelInfo passes it to the LevelController.
        _selectedVoxelInfo = new VoxelInfo(info.Type, info.Position, info.Direction, info.FloorIndex);
        _insertTextParent.gameObject.SetActive(true);

        InputGame gameInput;
        if (TryGetComponent<InputGame>(out gameInput))
        {
            if (gameInput.isActiveAndEnabled)
            {
                gameInput.InputActive = false;
            }
        }

        InputLevelEditor editorInput;
        if (TryGetComponent<InputLevelEditor>(out editorInput))
        {
            if (editorInput.isActiveAndEnabled)
            {
                editorInput.InputActive = false;
            }
        }

        // The field is filled only when the voxel already has text; otherwise it keeps whatever it
        // held before.
        if (info.Info != string.Empty)
        {
            _insertTextInputField.text = string.Empty;
            _insertTextInputField.text = info.Info;
            Debug.Log(info.Info);
        }

    }

    public void SaveTextOnVoxelInfo()
    {
        GetComponent<LevelController>().InsertTextOnVoxelInfo(_selectedVoxelInfo, _insertTextInputField.text);
        _insertTextInputField.text = string.Empty;
        _selectedVoxelInfo = null;
        InputGame gameInput;
        // Input is resumed only on components that are active and enabled, which mirrors
        // OpenInsertText.
        if (TryGetComponent<InputGame>(out gameInput))
        {
            if (gameInput.isActiveAndEnabled)
            {
                gameInput.InputActive = true;
            }
        }

        InputLevelEditor editorInput;
        if (TryGetComponent<InputLevelEditor>(out editorInput))
        {
            if (editorInput.isActiveAndEnabled)
            {
                editorInput.InputActive = true;
            }
        }

        _insertTextParent.SetActive(false);
    }

    private void CollapseSettingsToogle()
    {
        // All three settings toggles are turned off after a load or a save.
        _loadToggle.isOn = false;
        _saveToggle.isOn = false;
        _settingsToggle.isOn = false;
    }
}
