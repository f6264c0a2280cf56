/*
 * Raycasts the pointer's screen position against the current EventSystem's UI, reusing one shared
 * result list, and returns the first hit or null when there is no event system or no hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Asks the EventSystem which UI element, if any, is under the pointer.
/// </summary>
public static class RendererExtensionsUI
{
    private static List<RaycastResult> _results = new List<RaycastResult>();

    public static bool IsPointerOverUIElement()
    {
        return UIElementOver() != null;
    }

    public static GameObject UIElementOver()
    {
        if (EventSystem.current == null)
        {
            return null;
        }

        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        EventSystem.current.RaycastAll(eventData, _results);
        // The first result is the topmost element under the pointer.
        return _results.Count > 0 ? _results[0].gameObject : null;
    }
}
