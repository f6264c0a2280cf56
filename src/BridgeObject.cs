/*
 * Switches a bridge between raised and lowered: each state sets the animator's "Down" flag and
 * toggles a separate blocker object, which is active while raised and inactive once lowered.
 */
using UnityEngine;

public class BridgeObject : LevelObject
{
    [SerializeField]
    private Animator _bridgeAnimator;
    [SerializeField]
    private GameObject _pathDenier;

    public void ActivateBridgeObject()
    {
        _bridgeAnimator.SetBool("Down", false);
        SetPathDenier(true);
    }

    public void DownBridge()
    {
        _bridgeAnimator.SetBool("Down", true);
        SetPathDenier(false);
    }

    public void SetPathDenier(bool state)
    {
        _pathDenier.SetActive(state);
    }

    public void ResetBridge()
    {
        Debug.LogWarning("Reset bridge");
        _bridgeAnimator.SetBool("Down", false);
        SetPathDenier(true);
    }
}
