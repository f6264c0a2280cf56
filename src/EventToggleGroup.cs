/*
 * Makes a set of UI toggles act as a single-choice group for the level editor cursor. Turning one
 * toggle on records it, sends its 1-based position to the editor input, shows its background
 * sprite as the selected icon and switches the other toggles off. When a change leaves every
 * toggle off, OnDeactiveAllToggles fires and the selected view is hidden. Listeners are stored in
 * toggle order so OnDisable can remove them by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EventToggleGroup : MonoBehaviour
{
    [System.Serializable]
    public class ToggleEvent : UnityEvent<Toggle> { }

    [SerializeField] private Toggle[] _toggles;
    [SerializeField] private Toggle _selectedToggle;
    [SerializeField] private GameObject _selectedObject;
    [SerializeField] private Image _selectedIcon;
    [SerializeField] public UnityEvent OnDeactiveAllToggles;


    private InputLevelEditor _input;
    private Color _unselectedColor = new Color(1, 1, 1, 0);
    private Vector3 _selectedPosition = new Vector3(500, 50, 0);
    private Vector3 _unAssingPosition = new Vector3(500, 0, 0);
    private ToggleEvent _onActiveTogglesChanged;
    private List<UnityAction<bool>> _toggleListeners = new List<UnityAction<bool>>();

    private void OnEnable()
    {
        if (_input == null)
        {
            _input = GameObject.Find("LevelEditorInstaller").GetComponent<InputLevelEditor>();
        }

        UnAssingSelectedView();
        foreach (Toggle toggle in _toggles)
        {
            toggle.isOn = false;
            // Each closure captures its own toggle, so the bool from the event is ignored and the
            // handler rereads isOn.
            UnityAction<bool> listener = (bool a) => { ToggleValueChanged(toggle); };
            _toggleListeners.Add(listener);
            toggle.onValueChanged.AddListener(listener);
        }
    }

    private void ToggleValueChanged(Toggle toggle)
    {
        if (toggle.isOn)
        {
            // The selection is stored before the others are switched off, so their off events
            // still see one toggle on and CheckIfAllOff does not fire.
            _selectedToggle = toggle;
            _input.SelectCursorAction(GetIndexFromSelectedToggle());
            AssingSelectedView();
            SetFalseToggles();
        }
        else
        {
            CheckIfAllOff();
        }
    }

    private int GetIndexFromSelectedToggle()
    {
        for (int i = 0; i < _toggles.Length; i++)
        {
            if (_selectedToggle == _toggles[i])
            {
                // The index is one-based, so the third toggle gives 3; 0 means the stored toggle
                // is not in the array.
                return i + 1;
            }
        }

        return 0;
    }

    private void AssingSelectedView()
    {
        _selectedIcon.color = Color.white;
        _selectedIcon.sprite = _selectedToggle.transform.Find("Background").GetComponent<Image>().sprite;
        _selectedObject.GetComponent<RectTransform>().anchoredPosition = _selectedPosition;
    }

    private void UnAssingSelectedView()
    {
        _selectedIcon.color = _unselectedColor;
        _selectedIcon.sprite = null;
        _selectedObject.GetComponent<RectTransform>().anchoredPosition = _unAssingPosition;
        _selectedToggle = null;
    }

    private void SetFalseToggles()
    {
        foreach (Toggle toggle in _toggles)
        {
            if (toggle.isOn && toggle != _selectedToggle)
            {
                toggle.isOn = false;
            }
        }
    }

    private void CheckIfAllOff()
    {
        bool deactive = true;
        foreach (Toggle toggle in _toggles)
        {
            if (toggle.isOn)
            {
                deactive = false;
            }
        }

        if (deactive)
        {
            OnDeactiveAllToggles.Invoke();
            UnAssingSelectedView();
        }
    }

    public void EnterEditMode()
    {
        // The selection is cleared first, so SetFalseToggles turns off every toggle that is on; if
        // any was on, the last one switched off leaves all off and OnDeactiveAllToggles fires.
        UnAssingSelectedView();
        SetFalseToggles();
    }

    private void OnDisable()
    {
        // Both counts bound the loop because listeners are paired with toggles by index.
        for (int i = 0; i < _toggleListeners.Count && i < _toggles.Length; i++)
        {
            _toggles[i].onValueChanged.RemoveListener(_toggleListeners[i]);
        }
        _toggleListeners.Clear();
    }
}
