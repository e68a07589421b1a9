// Stand-in for the Unity engine's player loop (UnityEngine): not the real engine; the host runs its frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        struct PendingDestroy
        {
            public Object Target;
            public double Due;
        }

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> s_destroys = new List<PendingDestroy>();
        static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();
        static readonly HashSet<Object> s_destroying = new HashSet<Object>();

        // Set by Application.Quit().
        public static bool QuitRequested { get; internal set; }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                RunFrame();
            }
        }

        public static void RunFrame()
        {
            Time.Advance();

            // No physics step, rendering or OnGUI pass runs between these stages in this stub,
            // unlike Unity's player loop.
            RunStarts();
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (IsRunning(mb))
                {
                    // FixedUpdate runs exactly once per frame in this stub, while Unity runs it
                    // zero, one or several times per frame depending on the fixed timestep and the
                    // frame's length.
                    Call(mb, LifecycleMethods.For(mb.GetType()).FixedUpdate);
                }
            }
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (IsRunning(mb))
                {
                    Call(mb, LifecycleMethods.For(mb.GetType()).Update);
                }
            }
            ResumeCoroutines(false);
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (IsRunning(mb))
                {
                    Call(mb, LifecycleMethods.For(mb.GetType()).LateUpdate);
                }
            }
            ResumeCoroutines(true);
            ProcessDestroys();

            // Every operation queued so far finishes at the end of this frame in this stub, while
            // Unity takes as many frames as the loading work needs, so an AsyncOperation may stay
            // unfinished for several frames.
            AsyncOperation[] operations = s_operations.ToArray();
            s_operations.Clear();
            foreach (AsyncOperation op in operations)
            {
                op.Complete();
            }
            ProcessDestroys();

            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
        }

        // Destroys every object at once and puts time, scenes, settings and input back (for tests).
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_destroys.Clear();
            s_operations.Clear();
            s_destroying.Clear();
            Time.Reset();
            SceneManager.Reset();
            PlayerPrefs.DeleteAll();
            Input.ResetInputAxes();
            Rewired.ReInput.Reset();
            Random.InitState(0);
            I2.Loc.LocalizationManager.ClearTerms();
            QuitRequested = false;
        }

        static bool IsRunning(MonoBehaviour mb)
        {
            return mb.m_startCalled && mb.m_onEnableCalled && !mb.m_destroyed;
        }

        static void RunStarts()
        {
            bool any = true;
            for (int pass = 0; any && pass < 100; pass++)
            {
                any = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (!mb.m_startCalled && mb.m_onEnableCalled && !mb.m_destroyed)
                    {
                        any = true;
                        mb.m_startCalled = true;
                        IEnumerator routine = Call(mb, LifecycleMethods.For(mb.GetType()).Start) as IEnumerator;
                        if (routine != null && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
                        {
                            mb.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        // Calls an engine message; what it throws is logged and the frame goes on.
        internal static object Call(MonoBehaviour mb, MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
                return null;
            }
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static void Register(MonoBehaviour mb)
        {
            s_behaviours.Add(mb);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed)
                {
                    yield return go;
                }
            }
        }

        // Live objects of a type on active objects, in creation order.
        internal static IEnumerable<Object> FindLive(Type type)
        {
            // Unity does not promise any order for the objects its find calls return, while this
            // stub always yields them in creation order.
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.m_destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void QueueOperation(AsyncOperation op)
        {
            s_operations.Add(op);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_destroys.Add(new PendingDestroy { Target = obj, Due = Time.s_time + delay });
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<Object> due = new List<Object>();
                for (int i = s_destroys.Count - 1; i >= 0; i--)
                {
                    if (s_destroys[i].Due <= Time.s_time + 1e-9)
                    {
                        due.Insert(0, s_destroys[i].Target);
                        s_destroys.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed || !s_destroying.Add(obj))
            {
                return;
            }
            try
            {
                GameObject go = obj as GameObject;
                Component component = obj as Component;
                if (go != null)
                {
                    if (go.activeInHierarchy)
                    {
                        go.DeactivateTree();
                    }
                    CallOnDestroy(go);
                    Transform t = go.transform;
                    if (t.m_parent != null)
                    {
                        t.m_parent.m_children.Remove(t);
                        t.m_parent = null;
                    }
                    MarkDestroyed(go);
                }
                else if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                }
                else if (component != null)
                {
                    MonoBehaviour mb = component as MonoBehaviour;
                    if (mb != null)
                    {
                        mb.CallOnDisable();
                        StopCoroutines(mb);
                        if (mb.m_awakeCalled)
                        {
                            Call(mb, LifecycleMethods.For(mb.GetType()).OnDestroy);
                        }
                    }
                    component.gameObject.m_components.Remove(component);
                    component.m_destroyed = true;
                }
                else
                {
                    obj.m_destroyed = true;
                }
            }
            finally
            {
                s_destroying.Remove(obj);
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    StopCoroutines(mb);
                    if (mb.m_awakeCalled && !mb.m_destroyed)
                    {
                        Call(mb, LifecycleMethods.For(mb.GetType()).OnDestroy);
                    }
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                CallOnDestroy(child.gameObject);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
            }
            foreach (Transform child in go.transform.m_children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // Coroutines: run at once up to the first yield, then resumed by the frame loop.
        internal static void StartCoroutine(Coroutine c)
        {
            s_coroutines.Add(c);
            Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            for (int i = s_coroutines.Count - 1; i >= 0; i--)
            {
                Coroutine c = s_coroutines[i];
                if (c.m_owner == owner)
                {
                    c.m_done = true;
                    s_coroutines.RemoveAt(i);
                }
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done)
                {
                    continue;
                }
                object wait = c.m_waitFor;
                bool ready;
                if (wait is WaitForEndOfFrame)
                {
                    ready = endOfFrame;
                }
                else if (endOfFrame || c.m_stepFrame == Time.frameCount)
                {
                    ready = false;
                }
                else if (wait is WaitForSeconds)
                {
                    ready = Time.s_time + 1e-9 >= c.m_resumeAt;
                }
                else if (wait is Coroutine)
                {
                    ready = ((Coroutine)wait).m_done;
                }
                else if (wait is AsyncOperation)
                {
                    ready = ((AsyncOperation)wait).isDone;
                }
                else
                {
                    ready = true;
                }
                if (ready)
                {
                    Step(c);
                }
            }
        }

        static void Step(Coroutine c)
        {
            c.m_waitFor = null;
            c.m_stepFrame = Time.frameCount;
            while (true)
            {
                if (c.m_stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_owner);
                    Finish(c);
                    return;
                }
                if (c.m_done)
                {
                    return;
                }
                if (!more)
                {
                    c.m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    c.m_stack.Push((IEnumerator)current);
                    continue;
                }
                if (current is Coroutine && ((Coroutine)current).m_done)
                {
                    continue;
                }
                if (current is WaitForSeconds)
                {
                    c.m_resumeAt = Time.s_time + ((WaitForSeconds)current).m_Seconds;
                }
                c.m_waitFor = current;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_coroutines.Remove(c);
            // Whoever waits on this coroutine goes on at once.
            foreach (Coroutine waiter in s_coroutines.ToArray())
            {
                if (waiter.m_waitFor == c && !waiter.m_done)
                {
                    Step(waiter);
                }
            }
        }
    }
}
