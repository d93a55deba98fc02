// Stand-in for UnityEngine (engine core): Component - something attached to a GameObject; forwards lookups and messages to it.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return ReferenceEquals(m_gameObject, null) ? null : m_gameObject.m_transform; }
        }

        public override string name
        {
            get { return ReferenceEquals(m_gameObject, null) ? m_name : m_gameObject.name; }
            set
            {
                if (ReferenceEquals(m_gameObject, null))
                {
                    m_name = value;
                }
                else
                {
                    m_gameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return ReferenceEquals(m_gameObject, null) ? "Untagged" : m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            // This stub only compares strings, so a tag that was never defined simply gives false.
            // Unity's CompareTag reports an error for an undefined tag.
            return this.tag == tag;
        }

        // ---- component shortcuts ----

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        // ---- lookups on the owner ----

        GameObject Owner
        {
            get
            {
                if (ReferenceEquals(m_gameObject, null))
                {
                    throw new NullReferenceException("The component " + GetType().Name + " is not attached to a GameObject");
                }
                return m_gameObject;
            }
        }

        public Component GetComponent(Type type) { return Owner.GetComponent(type); }
        public T GetComponent<T>() { return Owner.GetComponent<T>(); }
        public Component GetComponent(string type) { return Owner.GetComponent(type); }
        public Component[] GetComponents(Type type) { return Owner.GetComponents(type); }
        public T[] GetComponents<T>() { return Owner.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return Owner.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return Owner.GetComponentInChildren(type, includeInactive); }
        public T GetComponentInChildren<T>() { return Owner.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return Owner.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return Owner.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Owner.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return Owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Owner.GetComponentsInChildren<T>(includeInactive); }
        public Component GetComponentInParent(Type type) { return Owner.GetComponentInParent(type); }
        public T GetComponentInParent<T>() { return Owner.GetComponentInParent<T>(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return Owner.GetComponentsInParent(type, includeInactive); }
        public T[] GetComponentsInParent<T>() { return Owner.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return Owner.GetComponentsInParent<T>(includeInactive); }

        // ---- messages ----

        public void SendMessage(string methodName) { Owner.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { Owner.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { Owner.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Owner.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { Owner.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { Owner.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { Owner.SendMessageUpwards(methodName, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { Owner.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { Owner.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { Owner.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Owner.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Owner.BroadcastMessage(methodName, parameter, options); }
    }
}
