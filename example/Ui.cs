/*
 * Builds each kind of UI object on Element, which creates a GameObject with a RectTransform,
 * parents it and sets its anchored position and size. Image adds a sprite-backed Image, and
 * Button, Dropdown and InputField start from an Image. Common makes the root canvas, the pop-up
 * text panel and an event system, and fills the controller's fields by name through Inspector.Set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the UI objects a scene file would hold. Positions are screen pixels on an overlay canvas
/// whose origin is the bottom-left corner.
/// </summary>
public static class Ui
{
    public static GameObject Element(string name, Transform parent, Vector2 position, Vector2 size)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // With worldPositionStays false the local values are kept, so the anchored position set
        // below is relative to the parent; a null parent leaves the object at the root.
        if (parent != null) go.transform.SetParent(parent, false);
        // The cast holds because the object was created with a RectTransform in place of its
        // Transform.
        var rect = (RectTransform)go.transform;
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        return go;
    }

    public static GameObject Panel(string name, Transform parent) => Element(name, parent, Vector2.zero, Vector2.zero);

    public static Text Text(string name, Transform parent, Vector2 position, string text)
    {
        var label = Element(name, parent, position, new Vector2(200, 30)).AddComponent<Text>();
        label.text = text;
        // Labels do not take raycasts, so clicks reach what lies under them and the pointer check
        // does not report them.
        label.raycastTarget = false;
        return label;
    }

    public static Image Image(string name, Transform parent, Vector2 position, Vector2 size)
    {
        var image = Element(name, parent, position, size).AddComponent<Image>();
        image.sprite = new Sprite { name = name };
        return image;
    }

    public static Button Button(string name, Transform parent, Vector2 position, UnityAction onClick)
    {
        var go = Image(name, parent, position, new Vector2(160, 40)).gameObject;
        var button = go.AddComponent<Button>();
        // A null action leaves the button with no listener, as the close button in Common is made.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    public static Toggle Toggle(string name, Transform parent, Vector2 position, UnityAction<bool> onValueChanged)
    {
        var go = Element(name, parent, position, new Vector2(60, 60));
        // The toggle's 60 by 60 background sits centred on it as a child.
        Image("Background", go.transform, Vector2.zero, new Vector2(60, 60));
        var toggle = go.AddComponent<Toggle>();
        if (onValueChanged != null) toggle.onValueChanged.AddListener(onValueChanged);
        return toggle;
    }

    public static Dropdown Dropdown(string name, Transform parent, Vector2 position)
    {
        var go = Image(name, parent, position, new Vector2(220, 40)).gameObject;
        var dropdown = go.AddComponent<Dropdown>();
        dropdown.captionText = Text("Label", go.transform, Vector2.zero, "");
        return dropdown;
    }

    public static InputField InputField(string name, Transform parent, Vector2 position)
    {
        var go = Image(name, parent, position, new Vector2(220, 40)).gameObject;
        return go.AddComponent<InputField>();
    }

    /// <summary>The objects every scene has: the pop-up text panel, the event system and the fader.</summary>
    public static (GameObject canvas, InGameTextController inGameText) Common()
    {
        var canvas = Panel("Canvas", null);
        // With the fader's 1920 by 1080 frame, 960 is the horizontal centre, so this 800 by 120
        // panel sits centred near the bottom edge.
        var panel = Image("InGameText", canvas.transform, new Vector2(960, 120), new Vector2(800, 120)).gameObject;
        var inGameText = panel.AddComponent<InGameTextController>();
        // The strings are field names, so they must match the fields the controller declares.
        Inspector.Set(inGameText, "_textComponent", Text("Text", panel.transform, Vector2.zero, ""));
        Inspector.Set(inGameText, "_closeButton", Button("CloseButton", panel.transform, new Vector2(350, 40), null));
        // Without an event system the pointer check finds no UI and reports nothing under the
        // pointer.
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        return (canvas, inGameText);
    }

    /// <summary>The full-screen fader, made last so that it is on top of the other UI.</summary>
    public static void Fader(Transform canvas)
    {
        var image = Image("Fader", canvas, new Vector2(960, 540), new Vector2(1920, 1080));
        // Opaque black, so the scene starts covered until a fade-in clears it.
        image.color = new Color(0, 0, 0, 1);
        Inspector.Set(image.gameObject.AddComponent<Fader>(), "_fadeImage", image);
    }
}
