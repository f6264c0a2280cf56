using UnityEngine;

/// <summary>
/// Cached yield instructions, so coroutines don't allocate one per frame.
/// </summary>
public class Yielders
{
    private readonly WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();
    private readonly WaitForFixedUpdate _fixedUpdate = new WaitForFixedUpdate();

    public WaitForEndOfFrame EndOfFrame => _endOfFrame;
    public WaitForFixedUpdate FixedUpdate => _fixedUpdate;
}
