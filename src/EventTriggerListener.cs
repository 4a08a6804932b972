using UnityEngine;
using UnityEngine.EventSystems;

namespace Altanor
{
    /// <summary>
    /// Forwards pointer clicks on its GameObject to OnClick; Get adds one when the object has none.
    /// </summary>
    public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
    {
        public delegate void PointerEventDelegate(GameObject go, PointerEventData eventData);

        public event PointerEventDelegate OnClick;

        public static EventTriggerListener Get(GameObject go)
        {
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
            if (listener == null)
            {
                listener = go.AddComponent<EventTriggerListener>();
            }
            return listener;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
            {
                OnClick(gameObject, eventData);
            }
        }
    }
}
