/*
 * The menu and restart buttons start a fade with fadeIn false and store a follow-up action, which
 * UpdatedFadeState runs once that fade reports its end.
 */
using UnityEngine.SceneManagement;

public class GameUIController : UIController
{
    private UndefinedMethod _actionMenu;

    protected override void Awake()
    {
        base.Awake();
    }

    public void GoMainMenu()
    {
        _fader.SetFade(false, 1f);

        // The current level's voxels are cleared before leaving, but only when level data exists.
        if (GetComponent<LevelController>().LevelData != null)
        {
            GetComponent<LevelController>().LevelData.ClearLevelVoxels();
        }

        _actionMenu = new UndefinedMethod(ActionGoMainMenu);
    }

    private void ActionGoMainMenu()
    {
        GetComponent<GameInstaller>().GoMainMenu();
    }

    public void ResetGame()
    {
        _fader.SetFade(false, 1f);
        _actionMenu = new UndefinedMethod(ActionResetGame);
    }

    private void ActionResetGame()
    {
        // A restart goes through the installer's next-level check.
        GetComponent<GameInstaller>().CheckNextLevel();
    }

    protected override void UpdatedFadeState(bool fadeIn, bool endFade)
    {
        base.UpdatedFadeState(fadeIn, endFade);
        if (!fadeIn && endFade)
        {
            _actionMenu.CallMethod();
        }
    }
}
