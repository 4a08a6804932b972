// Stand-in for Unity's Component and Behaviour: the parts of a GameObject, enabled flags and lookups.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        // Called when AddComponent has put the component on its GameObject.
        internal virtual void OnAdded()
        {
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        /// <summary>
        /// These lookups forward to the GameObject even after the component is destroyed, where
        /// Unity throws a MissingReferenceException.
        /// </summary>
        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_gameObject.GetComponents<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if ((object)mb != null && mb.m_awoken && !m_destroyed && gameObject.activeInHierarchy)
                {
                    EngineHost.Message(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; }
        }
    }
}
