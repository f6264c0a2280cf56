/*
 * Sets the text shown by the referenced UI Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoObjectController : MonoBehaviour
{
    [SerializeField] private Text _infoTextObject;

    public void SetInfoText(string text)
    {
        _infoTextObject.text = text;
    }
}
