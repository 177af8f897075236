// Stand-in for the Unity engine (headless): renderers, sound, particles and UI hold their values;
// nothing is drawn. A played clip prints its name, so a run shows what a player would hear.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public void Play()
        {
            Console.WriteLine("[sound] " + clip?.name);
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("[sound] " + clip.name);
        }
    }

    public class ParticleSystem : Component
    {
        private bool m_emissionEnabled = true;

        /// <summary>
        /// Settable here, as a prefab's data would set it.
        /// </summary>
        public float duration { get; set; } = 1f;

        public EmissionModule emission { get { return new EmissionModule { m_system = this }; } }

        public void Play()
        {
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_system;

            public bool enabled
            {
                get { return m_system.m_emissionEnabled; }
                set { m_system.m_emissionEnabled = value; }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>
    /// Holds the selected control; selecting one invokes its onSelect, as the input module would.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
            selected?.GetComponent<UI.Selectable>()?.onSelect.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";

        public Font font { get; set; }
    }

    /// <summary>
    /// A control whose select and submit the host triggers, calling what the scene wired.
    /// </summary>
    public class Selectable : EventSystems.UIBehaviour
    {
        public UnityEvent onSelect { get; } = new UnityEvent();

        public UnityEvent onSubmit { get; } = new UnityEvent();
    }
}
