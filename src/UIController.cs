/*
 * Base for UI controllers. In Awake it finds the scene object named Fader and subscribes
 * UpdatedFadeState to its fade end. It keeps the last fade state for subclasses and for the
 * IsFadeIn and FadeEnd properties, and it forwards text to the in-game text controller.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
    [SerializeField] protected GlobalData _globalData;
    protected Fader _fader;
    protected bool _isFadeIn = false;
    protected bool _fadeEnd = false;
    [SerializeField] protected InGameTextController _inGameTextController;
    public bool IsFadeIn => _isFadeIn;
    public bool FadeEnd => _fadeEnd;
    
    protected virtual void Awake()
    {
        _fader = GameObject.Find("Fader").GetComponent<Fader>();
        Configure(_fader);
    }

    public void AssignGlobalData(GlobalData globalData)
    {
        _globalData = globalData;
    }
    
    public void CallFadeIn()
    {
        _fader.SetFade(true, 1f);
    }
    
    public void Configure(IFader fader)
    {
        // Each call adds another subscription, so a fader configured twice calls UpdatedFadeState
        // twice.
        fader.OnFadeEnd += UpdatedFadeState;
    }

    protected virtual void UpdatedFadeState(bool fadeIn, bool endFade)
    {
        _isFadeIn = fadeIn;
        _fadeEnd = endFade;
    }

    public void LogInGame(string message)
    {
        ShowTextInGame(message);
    }
    public void ShowTextInGame(string text)
    {
        _inGameTextController.ShowText(text);
    }
}
