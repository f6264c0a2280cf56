/*
 * Shows a closable text pop-up and, while it is open, pauses whichever game or editor input
 * component is active and enabled, then resumes it on close. References are looked up once on
 * wake, and the pop-up hides itself right after wiring its close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameTextController : MonoBehaviour
{
    private Player _player;
    private InputGame _inputGame;
    private InputLevelEditor _inputEditor;
    [SerializeField] private Text _textComponent;
    [SerializeField] private Button _closeButton;

    private void Awake()
    {
        if (_inputGame == null)
        {
            _inputGame = FindObjectOfType<InputGame>();
        }

        if (_inputEditor == null)
        {
            _inputEditor = FindObjectOfType<InputLevelEditor>();
        }

        if (_player == null)
        {
            _player = FindObjectOfType<Player>();
        }
        _closeButton.onClick.AddListener(CloseText);
        // The object starts out inactive and stays that way until ShowText activates it.
        gameObject.SetActive(false);
    }

    public void ShowText(string text)
    {
        gameObject.SetActive(true);
        AssingText(text);

        // Only inputs that are active at this moment are paused; CloseText makes the same check
        // when it resumes them.
        if (_inputGame != null && _inputGame.isActiveAndEnabled)
        {
            _inputGame.InputActive = false;
        }

        if (_inputEditor != null && _inputEditor.isActiveAndEnabled)
        {
            _inputEditor.InputActive = false;
        }
    }

    private void AssingText(string text)
    {
        _textComponent.text = string.Empty;
        _textComponent.text = text;
    }

    public void CloseText()
    {
        _textComponent.text = string.Empty;
        gameObject.SetActive(false);

        if (_inputGame != null && _inputGame.isActiveAndEnabled)
        {
            _inputGame.InputActive = true;

            // The avatar is reset only when game input is being resumed. The player is spawned
            // after this pop-up wakes, so it is looked up here when it was not found then.
            if (_player == null)
            {
                _player = FindObjectOfType<Player>();
            }
            if (_player != null)
            {
                _player.ResetAvatar();
            }
        }

        // Editor input is resumed on its own, without any avatar reset.
        if (_inputEditor != null && _inputEditor.isActiveAndEnabled)
        {
            _inputEditor.InputActive = true;
        }
    }
}
