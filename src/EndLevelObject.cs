/*
 * Opens the level exit on request and handles an object named "Player" entering it: in the level
 * editor the exit closes and play mode is switched off, and in a game scene the UI resets the
 * game.
 */
using UnityEngine;

public class EndLevelObject : LevelObject
{
    public Animator EndLevelAnimator;

    public void ActivateEndLevel()
    {
        EndLevelAnimator.SetBool("Open", true);
        // The collider only fires OnTriggerEnter as a trigger, so the exit stays solid until it is
        // opened here.
        Collider.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "Player")
        {
            Debug.Log("End Level");

            if (_controller.gameObject.TryGetComponent<LevelEditorInstaller>(out LevelEditorInstaller editorInstaller))
            {
                ResetEndLevelObject();
                editorInstaller.SetGameToggle(false);
            }
            else if (_controller.gameObject.TryGetComponent<GameInstaller>(out GameInstaller gameInstaller))
            {
                gameInstaller.GetComponent<GameUIController>().ResetGame();
            }
        }
    }

    private void ResetEndLevelObject()
    {
        EndLevelAnimator.SetBool("Open", false);
        Collider.isTrigger = false;
    }
}
