// Stands in for Unity's UI package (UnityEngine.UI): graphics, selectables, buttons, scroll views, canvas scaler.
// State only: there is no layout or drawing (the canvas scaler only sizes its canvas); properties keep what is set.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public void SetVerticesDirty() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    /// <summary>Select() deselects the previously selected one (OnDeselect) and selects this one (OnSelect).</summary>
    public class Selectable : UIBehaviour
    {
        private static Selectable selected;

        static Selectable()
        {
            Engine.Resetting += () => selected = null;
        }

        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }

        /// <summary>Interactable, active and enabled, and no parent CanvasGroup forbids it.</summary>
        public bool IsInteractable()
        {
            if (!interactable || !isActiveAndEnabled)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                    return false;
            }
            return true;
        }

        public void Select()
        {
            if (selected == this)
                return;
            Selectable previous = selected;
            selected = this;
            if (previous != null)
                previous.OnDeselect(null);
            OnSelect(null);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    /// <summary>A click (the host's press) invokes onClick when the button is interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
                onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public Graphic placeholder { get; set; }
    }

    public enum CanvasUpdate { LatePreRender }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }

        public void Rebuild(CanvasUpdate executing) { }
    }

    /// <summary>Each frame sizes its canvas as a screen-space canvas scaled with the screen size, matching width.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        void Update()
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(referenceResolution.x, referenceResolution.x * Screen.height / Screen.width);
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
