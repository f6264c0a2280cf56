/*
 * Returns the serialized localized string's text for the selected locale.
 */
using UnityEngine;
using UnityEngine.Localization;

public class UI_Info : MonoBehaviour
{
    [SerializeField] private LocalizedString _info;

    public string GetInfo()
    {
        return _info.GetLocalizedString();
    }
}
