// Stand-in for Unity's UI packages (UnityEngine.EventSystems, UnityEngine.UI, TextMeshPro) and its
// scene manager: selection with OnSelect, buttons that select, texts and input fields that hold a
// string, and scenes that the host registered. Nothing is drawn.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        bool selecting;

        // The newest event system is the current one.
        public EventSystem() { current = this; }

        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>Sends OnSelect to the new selection; a selection made during OnSelect is ignored.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting || selected == currentSelectedGameObject) return;
            selecting = true;
            try
            {
                currentSelectedGameObject = selected;
                if (selected != null && selected.activeInHierarchy)
                    foreach (ISelectHandler handler in selected.components.OfType<ISelectHandler>().ToArray())
                        handler.OnSelect(new BaseEventData(this));
            }
            finally { selecting = false; }
        }
    }

    public class BaseEventData
    {
        readonly EventSystem eventSystem;
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        public GameObject selectedObject => eventSystem.currentSelectedGameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
