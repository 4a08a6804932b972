// Stand-in for Unity's EventSystem: the selected object, and the host's entry points that send a UI click or drag to an object's handlers.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        private static EventSystem s_Current = new EventSystem();
        private static bool s_PointerBusy;

        private GameObject m_Selected;

        private EventSystem()
        {
        }

        // Always present: there is one pointer and one event system.
        public static EventSystem current
        {
            get { return s_Current; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_Selected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_Selected = selected;
        }

        // True while a click or drag sent by the host is being handled.
        public bool IsPointerOverGameObject()
        {
            return s_PointerBusy;
        }

        // Host entry point: a pointer press and release on target. The first object up its parent chain that
        // handles pointer down, up or click gets them; a Button there becomes the selected object.
        public static void Click(GameObject target)
        {
            if (!Hittable(target))
            {
                return;
            }
            PointerEventData data = new PointerEventData(s_Current);
            data.position = ScreenPoint(target);
            data.pressPosition = data.position;
            data.pointerEnter = target;
            s_PointerBusy = true;
            try
            {
                GameObject handler = FindHandler(target, typeof(IPointerDownHandler), typeof(IPointerUpHandler), typeof(IPointerClickHandler));
                Press(handler, data);
                Send<IPointerUpHandler>(handler, delegate(IPointerUpHandler h) { h.OnPointerUp(data); });
                Send<IPointerClickHandler>(handler, delegate(IPointerClickHandler h) { h.OnPointerClick(data); });
            }
            finally
            {
                s_PointerBusy = false;
            }
        }

        // Host entry point: a press on target, `steps` moves adding up to `delta` pixels, and a release.
        // The mouse follows (pressed) and one frame runs after the press and after each move, one after the release.
        // Drag events go to the first object up the chain that handles begin drag, drag or end drag.
        public static void Drag(GameObject target, Vector2 delta, int steps)
        {
            if (!Hittable(target))
            {
                return;
            }
            if (steps < 1)
            {
                steps = 1;
            }
            Vector2 start = ScreenPoint(target);
            PointerEventData data = new PointerEventData(s_Current);
            data.position = start;
            data.pressPosition = start;
            data.pointerEnter = target;
            GameObject handler = FindHandler(target, typeof(IBeginDragHandler), typeof(IDragHandler), typeof(IEndDragHandler));
            data.pointerDrag = handler;
            s_PointerBusy = true;
            try
            {
                EngineHost.SetMouse(start, true);
                Press(handler, data);
                EngineHost.Frame();
                for (int i = 1; i <= steps; i++)
                {
                    float f = (float)i / steps;
                    Vector2 pos = new Vector2(start.x + delta.x * f, start.y + delta.y * f);
                    data.delta = new Vector2(pos.x - data.position.x, pos.y - data.position.y);
                    data.position = pos;
                    EngineHost.SetMouse(pos, true);
                    if (i == 1)
                    {
                        Send<IBeginDragHandler>(handler, delegate(IBeginDragHandler h) { h.OnBeginDrag(data); });
                    }
                    Send<IDragHandler>(handler, delegate(IDragHandler h) { h.OnDrag(data); });
                    EngineHost.Frame();
                }
                // Unity's order on release: pointer up, then end drag.
                Send<IPointerUpHandler>(handler, delegate(IPointerUpHandler h) { h.OnPointerUp(data); });
                Send<IEndDragHandler>(handler, delegate(IEndDragHandler h) { h.OnEndDrag(data); });
                EngineHost.SetMouse(data.position, false);
                EngineHost.Frame();
            }
            finally
            {
                s_PointerBusy = false;
            }
        }

        // Inactive or zero-scale objects cannot be hit, as in Unity.
        private static bool Hittable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            Vector3 scale = target.transform.lossyScale;
            return scale.x != 0f && scale.y != 0f;
        }

        private static Vector2 ScreenPoint(GameObject target)
        {
            Vector3 p = target.transform.position;
            if (Camera.main != null)
            {
                p = Camera.main.WorldToScreenPoint(p);
                return new Vector2(p.x, p.y);
            }
            return new Vector2(p.x * 100f + Screen.width / 2f, p.y * 100f + Screen.height / 2f);
        }

        // Selection changes on press: a Button on the pressed object is selected, anything else clears it.
        private static void Press(GameObject handler, PointerEventData data)
        {
            Button button = handler != null ? handler.GetComponent<Button>() : null;
            s_Current.SetSelectedGameObject(button != null && button.isActiveAndEnabled ? handler : null);
            Send<IPointerDownHandler>(handler, delegate(IPointerDownHandler h) { h.OnPointerDown(data); });
        }

        private static bool Receives(Component c)
        {
            Behaviour b = c as Behaviour;
            return b != null ? b.isActiveAndEnabled : c != null && c.gameObject.activeInHierarchy;
        }

        private static GameObject FindHandler(GameObject target, params Type[] kinds)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    foreach (Type kind in kinds)
                    {
                        if (kind.IsInstanceOfType(c) && Receives(c))
                        {
                            return t.gameObject;
                        }
                    }
                }
            }
            return null;
        }

        // Every enabled handler of that kind on the object, in component order.
        private static void Send<T>(GameObject handler, Action<T> call) where T : class
        {
            if (handler == null)
            {
                return;
            }
            List<T> list = new List<T>();
            foreach (Component c in handler.transform.GetComponents<Component>())
            {
                if (c is T && Receives(c))
                {
                    list.Add(c as T);
                }
            }
            foreach (T h in list)
            {
                call(h);
            }
        }
    }
}
