using UnityEngine;
using UnityEngine.UI;

public class EditorLevelController : MonoBehaviour
{
    [SerializeField] private Text _levelText;
    [SerializeField] private Button _actionButton;
    private LevelController _controller;

    private void OnEnable()
    {
        // Looked up again on every enable.
        _controller = FindObjectOfType<LevelController>();
        // Each enable adds the listener again, so the one from the last enable goes first.
        _actionButton.onClick.RemoveListener(EraseLevel);
        _actionButton.onClick.AddListener(EraseLevel);
    }

    /// <summary>
    /// Deletes the level whose name matches this label's current text.
    /// </summary>
    private void EraseLevel()
    {
        _controller.DeleteLevel(_levelText.text);
    }

}
