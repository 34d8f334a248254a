// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems), written from
// what the game's scripts call. Nothing is drawn: the host reads the texts, sprites and buttons.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;

        public Image image => GetComponent<Image>();
    }

    public class InputField : Behaviour
    {
        public string text = "";

        public Image image => GetComponent<Image>();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();

        // El host lo pone durante el fotograma en que se pulsa un botón.
        public GameObject bajoElPuntero;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            if (bajoElPuntero != null)
                raycastResults.Add(new RaycastResult { gameObject = bajoElPuntero });
        }
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
