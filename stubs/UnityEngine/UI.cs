// A plain stand-in for the Unity engine and its UI, EventSystems and TextMesh Pro packages, not
// the engine: only the members that the game and its host use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        /// <summary>
        /// A copy whose listeners on copied objects call the copies instead.
        /// </summary>
        internal UnityEventBase Remap(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(d => d.Target is Object target && map.TryGetValue(target, out var counterpart)
                ? Delegate.CreateDelegate(d.GetType(), counterpart, d.Method) : d).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToList())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToList())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Component
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Canvas : Component
    {
    }

    public class Button : Component
    {
        public Image image { get; set; }
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    /// <summary>
    /// A change of isOn, from code too, raises onValueChanged.
    /// </summary>
    public class Toggle : Component
    {
        bool on;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    /// <summary>
    /// Runs from 0 to 1. A change of value raises onValueChanged.
    /// </summary>
    public class Slider : Component
    {
        float current;

        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float value
        {
            get => current;
            set
            {
                value = Mathf.Clamp(value, 0, 1);
                if (current != value)
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    /// <summary>
    /// Lays out the active child rects. The engine rebuilds every active layout group each frame,
    /// as Unity's canvas update does.
    /// </summary>
    public abstract class LayoutGroup : MonoBehaviour
    {
        protected List<RectTransform> rectChildren { get; } = new List<RectTransform>();
        protected RectTransform rectTransform => transform as RectTransform;

        public virtual void CalculateLayoutInputHorizontal()
        {
            rectChildren.Clear();
            rectChildren.AddRange(transform.children.Where(t => t.gameObject.activeInHierarchy).OfType<RectTransform>());
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        /// <summary>
        /// Sizes the child along the axis (0 x, 1 y) and sets it pos from the left or top edge.
        /// </summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            var sizeDelta = rect.sizeDelta;
            var local = rect.localPosition;
            if (axis == 0)
            {
                sizeDelta.x = size;
                local.x = rectTransform.rect.x + pos + size / 2;
            }
            else
            {
                sizeDelta.y = size;
                local.y = -rectTransform.rect.y - pos - size / 2;
            }
            rect.sizeDelta = sizeDelta;
            rect.localPosition = local;
        }

        internal void Rebuild()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Nothing to do: every active layout group is rebuilt each frame.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) => layoutRoot.GetComponent<LayoutGroup>()?.Rebuild();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";

        public void SetText(string sourceText) => text = sourceText;
    }

    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
