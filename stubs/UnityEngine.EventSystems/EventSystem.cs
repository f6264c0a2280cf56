// Stand-in for UnityEngine.EventSystems: reports the UI elements under the pointer, topmost first.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current => Engine.LiveComponents<EventSystem>().FirstOrDefault();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Unity asks raycaster modules and sorts by depth; here Graphic rects are tested
            // directly, newest object first.
            foreach (var graphic in Engine.LiveComponents<Graphic>().Reverse())
            {
                if (graphic.enabled && graphic.raycastTarget && graphic.transform is RectTransform rect && rect.Contains(eventData.position))
                {
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
                }
            }
        }
    }
}
