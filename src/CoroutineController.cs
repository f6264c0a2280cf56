using System.Collections;
using UnityEngine;

/// <summary>
/// Starts and stops the coroutine an Optional holds, on the behaviour that owns it.
/// </summary>
public class CoroutineController
{
    private Optional<IEnumerator> _coroutine;
    private MonoBehaviour _owner;

    public CoroutineController(Optional<IEnumerator> coroutine, MonoBehaviour owner)
    {
        _coroutine = coroutine;
        _owner = owner;
    }

    public void StartCurrentCoroutine()
    {
        if (_coroutine.IfPresent())
        {
            _owner.StartCoroutine(_coroutine.Value);
        }
    }

    public void StopCurrentCoroutine()
    {
        if (_coroutine.IfPresent())
        {
            _owner.StopCoroutine(_coroutine.Value);
        }
    }
}
