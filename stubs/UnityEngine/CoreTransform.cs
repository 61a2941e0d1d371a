// Stand-in for Unity's Transform and RectTransform: the hierarchy, sibling order and positions
// (no rotation; world position is the parent's position plus its scale times localPosition).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition); }
            set
            {
                if (m_Parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = m_Parent.lossyScale;
                Vector3 offset = value - m_Parent.position;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = world;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
            GameObject.OnActiveChanged(gameObject, was);
        }

        /// <summary>Moves this transform to the end of parent's children (or of the scene roots) without touching positions.</summary>
        internal void SetParentRaw(Transform parent)
        {
            SiblingList().Remove(m_Parent != null ? (object)this : gameObject);
            m_Parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else if (!gameObject.isAsset)
            {
                EngineHost.roots.Add(gameObject);
            }
        }

        private IList SiblingList()
        {
            return m_Parent != null ? (IList)m_Parent.children : EngineHost.roots;
        }

        public void SetAsFirstSibling()
        {
            IList list = SiblingList();
            object self = m_Parent != null ? (object)this : gameObject;
            list.Remove(self);
            list.Insert(0, self);
        }

        public void SetAsLastSibling()
        {
            IList list = SiblingList();
            object self = m_Parent != null ? (object)this : gameObject;
            list.Remove(self);
            list.Add(self);
        }

        public int GetSiblingIndex()
        {
            return SiblingList().IndexOf(m_Parent != null ? (object)this : gameObject);
        }

        /// <summary>A descendant by relative path; inactive children are seen.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.m_Name == part && !c.destroyed);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        /// <summary>GameObject.Find's walk: active objects only, the first path part anywhere, the rest below it.</summary>
        internal Transform FindActive(string[] parts)
        {
            if (!gameObject.activeInHierarchy)
            {
                return null;
            }
            Transform found = this;
            for (int i = 0; found != null && i < parts.Length; i++)
            {
                found = i == 0 ? (gameObject.m_Name == parts[0] ? this : null)
                    : found.children.FirstOrDefault(c => c.gameObject.m_Name == parts[i] && c.gameObject.activeInHierarchy);
            }
            foreach (Transform child in children.ToArray())
            {
                found = found ?? child.FindActive(parts);
            }
            return found;
        }

        public IEnumerator GetEnumerator()
        {
            // This enumerates a copy of the children, so reparenting children inside a foreach
            // still visits each original child once. Unity's enumerator reads the children by
            // index as it goes.
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
