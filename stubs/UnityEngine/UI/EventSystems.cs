// Stand-in for Unity's uGUI event system (UnityEngine.EventSystems): selection and pointer event data; no input module, nothing is raycast.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get { return m_EventSystem ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        // The enabled event system; made on first use when the scene has none (nothing else makes one here).
        public static EventSystem current
        {
            get
            {
                if (!s_Current) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected ? m_CurrentSelected : null; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested selection is dropped silently here, where Unity also logs an error.
            if (m_SelectionGuard || selected == currentSelectedGameObject) return;
            m_SelectionGuard = true;
            GameObject old = currentSelectedGameObject;
            m_CurrentSelected = selected;
            if (old) foreach (Component c in old.GetComponents<Component>()) if (c is IDeselectHandler h) h.OnDeselect(pointer);
            if (selected) foreach (Component c in selected.GetComponents<Component>()) if (c is ISelectHandler h) h.OnSelect(pointer);
            m_SelectionGuard = false;
        }

        protected virtual void OnEnable() { s_Current = this; }
        /// <summary>
        /// Disabling the current one leaves none here, even if another is enabled, so the next read
        /// of current makes a new one. Unity falls back to another enabled event system.
        /// </summary>
        protected virtual void OnDisable() { if (s_Current == this) s_Current = null; }
    }
}
