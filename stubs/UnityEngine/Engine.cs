// Stand-in for the Unity engine's player loop, as the host program drives it: scene registry and loads,
// fixed-length frames, the messages (Awake, OnEnable, Start, Update, OnDisable and those the host sends),
// coroutines, Instantiate and Destroy. Not a Unity API: the example program and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// A Unity frame's length varies, but here every frame adds exactly 0.1 s times
        /// Time.timeScale. So a WaitForSeconds(0.25f) yielded at time 0 gets resumeAt 0.25 and
        /// resumes on the third frame after it, when time reaches 0.3.
        /// </summary>
        public const float FrameLength = 0.1f;

        internal static List<GameObject> roots;
        internal static List<Coroutine> coroutines;
        internal static List<KeyValuePair<string, Action>> scenes;
        static List<KeyValuePair<Action, AsyncOperation>> pendingLoads;
        static List<GameObject> pendingDestroys;
        static Dictionary<string, MethodInfo> methods;
        static bool building;
        internal static double time;

        static Engine()
        {
            Reset();
        }

        /// <summary>Drops every object, scene, coroutine and load, and the time, as when a new process starts.</summary>
        public static void Reset()
        {
            roots = new List<GameObject>();
            coroutines = new List<Coroutine>();
            scenes = new List<KeyValuePair<string, Action>>();
            pendingLoads = new List<KeyValuePair<Action, AsyncOperation>>();
            pendingDestroys = new List<GameObject>();
            methods = new Dictionary<string, MethodInfo>();
            time = 0;
            Time.timeScale = 1;
        }

        /// <summary>Registers a scene under the next build index; build makes its objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>Takes a built object out of the scene, as a prefab: it gets no message and is never found.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            roots.Remove(go);
            return go;
        }

        /// <summary>Every object of the loaded scenes, parents before their children.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return roots.ToList().SelectMany(Descendants);
        }

        static IEnumerable<GameObject> Descendants(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.SelectMany(t => Descendants(t.gameObject)));
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return SceneObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static AsyncOperation LoadScene(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded.");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            Action build = scenes[index].Value;
            pendingLoads.Add(new KeyValuePair<Action, AsyncOperation>(build, operation));
            return operation;
        }

        internal static AsyncOperation LoadScene(string name)
        {
            return LoadScene(scenes.FindIndex(s => s.Key == name));
        }

        /// <summary>Runs one frame: Start, Update, coroutines, then scene loads and destroys.</summary>
        public static void Frame()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.enabledCalled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.enabledCalled && b.started && !b.destroyed)
                {
                    Send(b, "Update");
                }
            }
            time += FrameLength * Time.timeScale;
            foreach (Coroutine c in coroutines.ToList())
            {
                AsyncOperation operation = c.routine.Current as AsyncOperation;
                if (!c.done && (operation == null || operation.isDone) && time >= c.resumeAt - 1e-6)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            List<KeyValuePair<Action, AsyncOperation>> loads = pendingLoads.ToList();
            pendingLoads.Clear();
            foreach (KeyValuePair<Action, AsyncOperation> load in loads)
            {
                foreach (GameObject go in roots.Where(go => !go.keptOnLoad).ToList())
                {
                    Destroy(go, true);
                }
                List<GameObject> before = roots.ToList();
                building = true;
                load.Key();
                building = false;
                foreach (GameObject go in roots.Except(before).ToList())
                {
                    Refresh(go);
                }
                load.Value.isDone = true;
            }
            foreach (GameObject go in pendingDestroys.ToList())
            {
                Destroy(go, true);
            }
            pendingDestroys.Clear();
        }

        /// <summary>Runs frames until scene loads, their Start calls and the coroutines waiting on them are done.</summary>
        public static void Settle()
        {
            int frames = 0;
            do
            {
                Frame();
                frames++;
            }
            while (frames < 100 && (pendingLoads.Count > 0 || coroutines.Any(c => c.routine.Current is AsyncOperation)
                || Behaviours().Any(b => b.enabledCalled && !b.started)));
        }

        /// <summary>Runs frames for this many seconds of unscaled time.</summary>
        public static void Wait(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameLength); i++)
            {
                Frame();
            }
        }

        /// <summary>Sends a message with one argument to every active behaviour of one object.</summary>
        public static void SendMessage(GameObject go, string message, object argument)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.enabledCalled)
                {
                    Send(b, message, argument);
                }
            }
        }

        /// <summary>Sends a message with one argument to every active behaviour in the scenes.</summary>
        public static void SendMessageToAll(string message, object argument)
        {
            foreach (GameObject go in SceneObjects().ToList())
            {
                SendMessage(go, message, argument);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                methods[key] = method;
            }
            return method;
        }

        static void Send(MonoBehaviour b, string message, params object[] arguments)
        {
            MethodInfo method = FindMethod(b.GetType(), message, arguments.Length);
            if (method != null)
            {
                Guard(() => method.Invoke(b, arguments));
            }
        }

        // An exception in a message or a coroutine is logged and the game goes on, as in Unity.
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message);
            }
        }

        /// <summary>Awake once and OnEnable for behaviours that became active; OnDisable for those that stopped.</summary>
        internal static void Refresh(GameObject go)
        {
            if (building || go.destroyed || !roots.Contains(go.transform.root.gameObject))
            {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (go.destroyed)
                {
                    return;
                }
                if (go.activeInHierarchy)
                {
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    if (!b.enabledCalled && !go.destroyed && go.activeInHierarchy)
                    {
                        b.enabledCalled = true;
                        Send(b, "OnEnable");
                    }
                }
                else
                {
                    Disable(b);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Refresh(child.gameObject);
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                coroutines.Where(c => c.owner == b).ToList().ForEach(c => c.done = true);
                Send(b, "OnDisable");
            }
        }

        internal static void Destroy(GameObject go, bool immediate)
        {
            if (!immediate)
            {
                pendingDestroys.Add(go);
                return;
            }
            if (go.destroyed)
            {
                return;
            }
            foreach (GameObject part in Descendants(go).ToList())
            {
                // Only OnDisable is sent to the behaviours of a destroyed object. Unity would also
                // call OnDestroy on each of them, and nothing here does.
                part.components.OfType<MonoBehaviour>().ToList().ForEach(Disable);
                part.destroyed = true;
                part.components.ForEach(c => c.destroyed = true);
            }
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            roots.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs a coroutine to its next yield; a WaitForSeconds counts scaled time from here.
        static void Step(Coroutine c)
        {
            Guard(() =>
            {
                c.done = true;
                if (c.routine.MoveNext())
                {
                    c.done = false;
                    WaitForSeconds wait = c.routine.Current as WaitForSeconds;
                    c.resumeAt = wait == null ? 0 : time + wait.seconds;
                }
            });
        }

        /// <summary>
        /// Copies a GameObject with its children and its components' fields; references to objects inside
        /// the copy, delegates on them included, point at their copies.
        /// </summary>
        internal static GameObject Instantiate(GameObject original, Transform parent, bool deferRefresh)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyHierarchy(original, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.transform.parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(copy.transform);
            }
            else
            {
                roots.Add(copy);
            }
            if (!deferRefresh)
            {
                Refresh(copy);
            }
            return copy;
        }

        static GameObject CopyHierarchy(GameObject original, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(original.name);
            roots.Remove(copy);
            copy.tag = original.tag;
            copy.active = original.active;
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component c in original.components.Skip(1))
            {
                Component componentCopy = (Component)Activator.CreateInstance(c.GetType());
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
                map[c] = componentCopy;
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(object) && t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is copied, including private, non-serialized and
                    // delegate fields. Unity's Instantiate copies only serialized fields and
                    // leaves the rest at their defaults.
                    field.SetValue(target, CopyValue(field.GetValue(source), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object)
            {
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is Delegate)
            {
                Delegate d = (Delegate)value;
                return d.Target != null && map.TryGetValue(d.Target, out mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d;
            }
            if (value is Array)
            {
                Array array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return array;
            }
            if (value is IList)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            object copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
