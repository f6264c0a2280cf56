/*
 * Runs one fade at a time on the image. SetFade cancels any running fade and starts Fading, which
 * raises OnFadeEnd with false first. It then sets the alpha each frame; a fade-in over 0.5 seconds
 * is at alpha 0.5 after 0.25 seconds. At the end it sets the exact final alpha and raises
 * OnFadeEnd with true. With zero seconds the loop is skipped and the final alpha is set at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a full-screen image in or out. The image blocks the pointer except after a fade-in has
/// ended.
/// </summary>
public class Fader : MonoBehaviour, IFader
{
    [SerializeField] private Image _fadeImage;

    public event Action<bool, bool> OnFadeEnd;

    public void SetFade(bool fadeIn, float seconds)
    {
        // A stopped fade never raises its end event; only the new one does.
        StopAllCoroutines();
        StartCoroutine(Fading(fadeIn, seconds));
    }

    private IEnumerator Fading(bool fadeIn, float seconds)
    {
        _fadeImage.raycastTarget = true;
        OnFadeEnd?.Invoke(fadeIn, false);
        for (float elapsed = 0f; elapsed < seconds; elapsed += Time.deltaTime)
        {
            SetAlpha(fadeIn ? 1f - elapsed / seconds : elapsed / seconds);
            yield return null;
        }

        SetAlpha(fadeIn ? 0f : 1f);
        _fadeImage.raycastTarget = !fadeIn;
        OnFadeEnd?.Invoke(fadeIn, true);
    }

    private void SetAlpha(float alpha)
    {
        _fadeImage.color = new Color(_fadeImage.color.r, _fadeImage.color.g, _fadeImage.color.b, alpha);
    }
}
