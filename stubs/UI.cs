// Stand-in for Unity's UI: graphics with their alpha fades, buttons, canvas groups and the grid
// layout. Nothing is drawn; the stand-in device prints what would be shown.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine
{
    /// <summary>The alpha a graphic is drawn with; CrossFadeAlpha moves it over time.</summary>
    public sealed class CanvasRenderer : Component
    {
        private float _from = 1f, _to = 1f, _start, _duration;

        public void SetAlpha(float alpha)
        {
            _from = _to = alpha;
            _duration = 0;
        }

        public float GetAlpha()
        {
            if (_duration <= 0) return _to;
            return Mathf.Lerp(_from, _to, (Time.time - _start) / _duration);
        }

        internal void Fade(float alpha, float duration)
        {
            _from = GetAlpha();
            _to = alpha;
            _start = Time.time;
            _duration = duration;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.Fade(alpha, duration);
        }
    }

    public sealed class Text : Graphic
    {
        public string text = "";
        public float lineSpacing = 1f;
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
    }

    public sealed class Button : MonoBehaviour
    {
        public sealed class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>Lays its children out in rows of constraintCount cells.</summary>
    public sealed class GridLayoutGroup : MonoBehaviour
    {
        public int constraintCount = 1;
        public Vector2 cellSize = new Vector2(100, 100);
    }
}

namespace UnityEngine.EventSystems
{
    public sealed class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>
        /// The device's taps go to the 3D view; UI elements are reached with its click command, so no
        /// touch lies over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
