// Stand-in for Unity's UnityEngine.EventSystems: the pointer handler interfaces the scripts
// implement, PointerEventData, and EventSystem, here the host's static dispatcher that sends a
// click or a drag to a scene object as Unity's event system would deliver a touch on it.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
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

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class PointerEventData
    {
        /// <summary>The pointer's screen position in pixels (the canvas's world space).</summary>
        public Vector2 position { get; set; }

        /// <summary>The object that receives the drag events, null if the pointer drags nothing.</summary>
        public GameObject pointerDrag { get; set; }
    }

    /// <summary>
    /// The host's pointer. Each event goes where Unity's event system sends it: from the object
    /// under the pointer up its parents to the first object with an active, enabled component
    /// implementing the event's handler, and then to every such component of that object.
    /// </summary>
    public static class EventSystem
    {
        /// <summary>OnDrag calls between the press and the release of a Drag.</summary>
        private const int DragSteps = 5;

        /// <summary>
        /// A tap on target, at its screen position: pointer-up, then click, both to the object
        /// that takes the click. False when nothing there takes it.
        /// </summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            var data = new PointerEventData { position = target.transform.position };
            GameObject press = FindHandler<IPointerClickHandler>(target);
            if (press == null)
            {
                return false;
            }
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            return true;
        }

        /// <summary>
        /// Presses target at its screen position and drags to the screen point to in DragSteps
        /// moves, then releases there. The drag events go to the object that takes drags (target
        /// or a parent): begin-drag at the press point, OnDrag at each move, then at the release
        /// pointer-up, drop on the object under the release point and end-drag. A press that
        /// starts a drag elsewhere than on the object taking the click is no click. False when
        /// nothing takes the drag.
        /// </summary>
        public static bool Drag(GameObject target, Vector2 to)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            Vector2 from = target.transform.position;
            GameObject press = FindHandler<IPointerClickHandler>(target);
            GameObject dragged = FindHandler<IDragHandler>(target);
            var data = new PointerEventData { position = from, pointerDrag = dragged };
            if (dragged == null)
            {
                return false;
            }
            Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            if (press != null && press != dragged)
            {
                Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
                press = null;
            }
            for (int i = 1; i <= DragSteps; i++)
            {
                float t = (float)i / DragSteps;
                data.position = new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t);
                Send<IDragHandler>(dragged, h => h.OnDrag(data));
            }
            data.position = to;
            if (press != null)
            {
                Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            }
            GameObject under = ObjectAt(to);
            if (under != null)
            {
                GameObject drop = FindHandler<IDropHandler>(under);
                if (drop != null)
                {
                    Send<IDropHandler>(drop, h => h.OnDrop(data));
                }
            }
            Send<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            return true;
        }

        /// <summary>A component that input reaches: enabled on an active object.</summary>
        private static bool Receives(Component component)
        {
            if (component == null)
            {
                return false;
            }
            Behaviour behaviour = component as Behaviour;
            return behaviour != null ? behaviour.isActiveAndEnabled : component.gameObject.activeInHierarchy;
        }

        private static bool Handles<T>(GameObject go)
        {
            foreach (Component component in go.components)
            {
                if (component is T && Receives(component))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>target or its nearest parent with a live T handler, or null.</summary>
        private static GameObject FindHandler<T>(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (Handles<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Calls every live T handler of go; each is checked when its turn comes, and an exception is logged.</summary>
        private static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null)
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                if (component is T handler && Receives(component))
                {
                    EngineHost.Guard(() => call(handler));
                }
            }
        }

        /// <summary>
        /// The topmost object under a screen point, as the UI raycast finds it: an active object
        /// with an enabled Graphic whose rect (centred on its position, sizeDelta times its scale)
        /// holds the point, inside every enabled Mask above it; later in the hierarchy is on top.
        /// </summary>
        private static GameObject ObjectAt(Vector2 point)
        {
            GameObject hit = null;
            foreach (GameObject root in new List<GameObject>(EngineHost.Roots))
            {
                Hit(root, point, ref hit);
            }
            return hit;
        }

        private static void Hit(GameObject go, Vector2 point, ref GameObject hit)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            bool inside = Contains(go.transform as RectTransform, point);
            if (!inside && Handles<UI.Mask>(go))
            {
                return;
            }
            if (inside && Handles<UI.Graphic>(go))
            {
                hit = go;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Hit(child.gameObject, point, ref hit);
            }
        }

        private static bool Contains(RectTransform rect, Vector2 point)
        {
            if (rect == null)
            {
                return false;
            }
            Vector3 centre = rect.position;
            Vector3 scale = rect.lossyScale;
            float halfWidth = Mathf.Abs(rect.sizeDelta.x * scale.x) / 2;
            float halfHeight = Mathf.Abs(rect.sizeDelta.y * scale.y) / 2;
            return Mathf.Abs(point.x - centre.x) <= halfWidth && Mathf.Abs(point.y - centre.y) <= halfHeight;
        }
    }
}
