// Stand-in for the Unity engine's player loop, which can't be had here: the host calls Frame (or
// RunUntil) where the real engine would run its frames. It calls Start before an object's first
// Update, then Update, resumes coroutines and advances the DOTween stand-in's tweens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using DG.Tweening;

namespace UnityEngine
{
    public static class Engine
    {
        internal static double now;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary> Runs one frame of deltaTime seconds. </summary>
        public static void Frame(float deltaTime)
        {
            now += deltaTime;
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.awoken && !behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && now >= coroutine.resumeAt && (coroutine.operation == null || coroutine.operation.isDone))
                {
                    Step(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.done);
            Tween.UpdateAll();
        }

        /// <summary> Runs frames of real time, a few milliseconds apart, until done or realSeconds have passed. </summary>
        public static bool RunUntil(Func<bool> done, float realSeconds)
        {
            var clock = Stopwatch.StartNew();
            var last = 0.0;
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > realSeconds)
                {
                    return false;
                }
                Thread.Sleep(5);
                var elapsed = clock.Elapsed.TotalSeconds;
                Frame((float)(elapsed - last));
                last = elapsed;
            }
            return true;
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        /// <summary> Awakes what has not woken yet in a tree that has just become active. </summary>
        internal static void AwakeTree(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>())
            {
                if (!behaviour.awoken)
                {
                    Awake(behaviour);
                }
            }
        }

        /// <summary> Deactivating an object stops its coroutines and those of its children. </summary>
        internal static void StopCoroutines()
        {
            foreach (var coroutine in coroutines)
            {
                coroutine.done |= !coroutine.owner.gameObject.activeInHierarchy;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary> Runs a coroutine to its next yield and notes what it waits for. </summary>
        private static void Step(Coroutine coroutine)
        {
            coroutine.operation = null;
            while (!coroutine.done)
            {
                var routine = coroutine.stack.Peek();
                if (!routine.MoveNext())
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }
                switch (routine.Current)
                {
                    case IEnumerator nested:
                        coroutine.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        coroutine.resumeAt = now + wait.seconds;
                        break;
                    case AsyncOperation operation:
                        coroutine.operation = operation;
                        break;
                    default:
                        // null or any plain value: the next frame.
                        coroutine.resumeAt = now + 1e-9;
                        break;
                }
                return;
            }
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
