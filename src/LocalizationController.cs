/*
 * Fills a UI dropdown with the localization system's available locales and keeps it in step with
 * the selected locale. InitializeLocalization starts a coroutine that waits for the localization
 * system, then builds one option per locale in the same order as AvailableLocales, so a dropdown
 * index maps straight back to a locale index when the player picks one.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization.Settings;

public class LocalizationController : MonoBehaviour
{
    [SerializeField] private Dropdown _languageSelector;
    private List<Dropdown.OptionData> _options = new List<Dropdown.OptionData>();
    private int _selected;

    private UnityEngine.Localization.Locale _locale;

    public void InitializeLocalization()
    {
        StartCoroutine(InitializingLanguageSelector());
    }

    IEnumerator InitializingLanguageSelector()
    {
        //wait for localization system
        yield return LocalizationSettings.InitializationOperation;

        // Falls back to the first entry when no available locale matches the selected one.
        _selected = 0;

        for (int i = 0; i < LocalizationSettings.AvailableLocales.Locales.Count; i++)
        {
            _locale = LocalizationSettings.AvailableLocales.Locales[i];

            if (LocalizationSettings.SelectedLocale == _locale)
                _selected = i;

            _options.Add(new Dropdown.OptionData(_locale.LocaleName));
        }

        //add options from available locales
        _languageSelector.options = _options;

        //set selected locale
        _languageSelector.value = _selected;

        //locale select listener
        _languageSelector.onValueChanged.AddListener(LocaleSelected);
    }

    /// <summary>
    /// Relies on option order matching AvailableLocales order; picking option 2 selects Locales[2].
    /// </summary>
    static void LocaleSelected(int index)
    {
        LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.Locales[index];
    }
}
