/*
 * One row in a main menu list. It shows a name and binds its button, by row type, to adding a
 * global level to the selected campaign, removing a level from that campaign, or erasing a
 * campaign, always passing its shown text to MainMenuController.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuLevelObject : MonoBehaviour
{
    private MainMenuController _controller;
    [SerializeField] private Text _levelText;
    [SerializeField] private MainMenuObjectType _objectType;
    [SerializeField] private Button _actionButton;
    private void OnEnable()
    {
        if (_objectType == MainMenuObjectType.CampaignObject)
        {
            // Campaign rows find the controller themselves, so they work without Initialize.
            _controller = FindObjectOfType<MainMenuController>();
            // Each enable adds the listener again, so the one from the last enable goes first.
            _actionButton.onClick.RemoveListener(EraseCampaign);
            _actionButton.onClick.AddListener(EraseCampaign);
        }
    }

    public void Initialize(MainMenuObjectType type, string name, MainMenuController controller)
    {
        _controller = controller;
        SetLevelText(name);
        // Existing listeners are removed, so a reused row doesn't keep its old action.
        _actionButton.onClick.RemoveAllListeners();
        switch (type)
        {
            case MainMenuObjectType.CampaignObject:
                _actionButton.onClick.AddListener(EraseCampaign);
                break;
            case MainMenuObjectType.CampaignLevelObject:
                _actionButton.onClick.AddListener(EraseLevelFromCampaign);
                break;
            case MainMenuObjectType.GlobalLevelObject:
                _actionButton.onClick.AddListener(AddLevelToCampaign);
                break;
        }
    }

    private void SetLevelText(string text)
    {
        _levelText.text = string.Empty;
        _levelText.text = text;
    }

    private void AddLevelToCampaign()
    {
        _controller.AddLevelToCampaign(_levelText.text);
    }

    private void EraseCampaign()
    {
        Debug.Log("Erase " + _levelText.text);
        _controller.RemoveCampaign(_levelText.text);
    }

    private void EraseLevelFromCampaign()
    {
        // The campaign data is changed and saved before the row disappears.
        _controller.RemoveLevelFromCampaign(_levelText.text);
        EraseLevelFromMenu();
    }
    
    public void EraseLevelFromMenu()
    {
        // The first sibling is only hidden, never destroyed, so it stays under the parent.
        if (transform.GetSiblingIndex() == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        Destroy(gameObject);
    }
    
}
