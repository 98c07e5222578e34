// Stand-in for the Unity engine's UI, not the engine: texts, images and buttons that hold their
// values; nothing is drawn. The host clicks a button with Click().
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke() => listeners.ToList().ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Text : Graphic
    {
        public string text;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// A click by the host reaches the listeners only while the button is enabled and active.
        /// </summary>
        public void Click()
        {
            if (enabled && gameObject.activeInHierarchy)
            {
                onClick.Invoke();
            }
        }
    }
}
