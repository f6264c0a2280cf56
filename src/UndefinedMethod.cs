/*
 * Stores an Action for later; CallMethod skips a null action.
 */
using System;
public class UndefinedMethod
{
    public UndefinedMethod(Action method)
    {
        _method = method;
    }

    public void CallMethod()
    {
        _method?.Invoke();
    }

    private Action _method;
}
