// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (value == m_enabled)
                {
                    return;
                }
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || m_destroyed)
                {
                    return;
                }
                if (value)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        mb.EngineActivate();
                    }
                }
                else
                {
                    mb.CallOnDisable();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awakeCalled;
        internal bool m_onEnableCalled;
        internal bool m_startCalled;

        // Called when the component comes alive in an active hierarchy.
        internal void EngineActivate()
        {
            if (m_destroyed || !gameObject.activeInHierarchy)
            {
                return;
            }
            LifecycleMethods methods = LifecycleMethods.For(GetType());
            if (!m_awakeCalled)
            {
                m_awakeCalled = true;
                EngineLoop.Call(this, methods.Awake);
            }
            if (m_enabled && !m_onEnableCalled && !m_destroyed && gameObject.activeInHierarchy)
            {
                m_onEnableCalled = true;
                EngineLoop.Call(this, methods.OnEnable);
            }
        }

        // Called when its object leaves the active hierarchy: OnDisable, and coroutines end.
        internal void EngineDeactivate()
        {
            CallOnDisable();
            EngineLoop.StopCoroutines(this);
        }

        internal void CallOnDisable()
        {
            if (m_onEnableCalled)
            {
                m_onEnableCalled = false;
                EngineLoop.Call(this, LifecycleMethods.For(GetType()).OnDisable);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (m_destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            EngineLoop.StartCoroutine(c);
            return c;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitFor;
        internal double m_resumeAt;
        internal int m_stepFrame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Per type: the engine messages it answers, found by name (private and inherited too).
    internal sealed class LifecycleMethods
    {
        static readonly Dictionary<Type, LifecycleMethods> s_cache = new Dictionary<Type, LifecycleMethods>();

        public MethodInfo Awake;
        public MethodInfo OnEnable;
        public MethodInfo Start;
        public MethodInfo Update;
        public MethodInfo LateUpdate;
        public MethodInfo FixedUpdate;
        public MethodInfo OnDisable;
        public MethodInfo OnDestroy;

        public static LifecycleMethods For(Type type)
        {
            LifecycleMethods m;
            if (!s_cache.TryGetValue(type, out m))
            {
                m = new LifecycleMethods();
                m.Awake = Find(type, "Awake");
                m.OnEnable = Find(type, "OnEnable");
                m.Start = Find(type, "Start");
                m.Update = Find(type, "Update");
                m.LateUpdate = Find(type, "LateUpdate");
                m.FixedUpdate = Find(type, "FixedUpdate");
                m.OnDisable = Find(type, "OnDisable");
                m.OnDestroy = Find(type, "OnDestroy");
                s_cache[type] = m;
            }
            return m;
        }

        static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null)
                {
                    return mi;
                }
            }
            return null;
        }
    }
}
