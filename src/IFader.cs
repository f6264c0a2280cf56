using System;

public interface IFader
{
    /// <summary>
    /// Raised with whether the fade is a fade-in and whether it has ended.
    /// </summary>
    event Action<bool, bool> OnFadeEnd;
}
