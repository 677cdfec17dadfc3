using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach
{
    /// <summary>
    /// Lets plain classes run coroutines and hear application pause on a hidden object that lives for
    /// the whole run. A coroutine may kill itself from inside. Application quit (or the object's
    /// destruction) tears GameServices down.
    /// </summary>
    public static class SceneAttachment
    {
        class Routine
        {
            public bool killed;
            public bool running;
            public bool finished;
            public Coroutine coroutine;
        }

        static SceneAttachmentBehaviour _runner;
        static readonly List<Action<bool>> _pauseListeners = new List<Action<bool>>();
        static readonly Dictionary<Coroutine, Routine> _routines = new Dictionary<Coroutine, Routine>();

        static SceneAttachmentBehaviour runner
        {
            get
            {
                if (_runner == null)
                {
                    GameObject go = new GameObject("SceneAttachment");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _runner = go.AddComponent<SceneAttachmentBehaviour>();
                }
                return _runner;
            }
        }

        /// <summary>
        /// Creates the hidden object now, so that pause and quit reach it from the start.
        /// </summary>
        internal static void Prepare()
        {
            var unused = runner;
        }

        public static Coroutine AttachCoroutine(IEnumerator routine)
        {
            Routine state = new Routine();
            Coroutine coroutine = runner.StartCoroutine(Run(routine, state));
            state.coroutine = coroutine;
            if (!state.finished && coroutine != null)
            {
                _routines[coroutine] = state;
            }
            return coroutine;
        }

        /// <summary>
        /// Safe from inside the coroutine itself: it ends as soon as its current step returns.
        /// </summary>
        public static void KillCoroutine(Coroutine coroutine)
        {
            Routine state;
            if (coroutine == null || !_routines.TryGetValue(coroutine, out state))
            {
                return;
            }
            _routines.Remove(coroutine);
            state.killed = true;
            if (!state.running && _runner != null)
            {
                _runner.StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Ends every attached coroutine (used when the services are torn down).
        /// </summary>
        internal static void KillAll()
        {
            foreach (var coroutine in new List<Coroutine>(_routines.Keys))
            {
                KillCoroutine(coroutine);
            }
        }

        public static void AddPauseListener(Action<bool> listener)
        {
            _pauseListeners.Add(listener);
        }

        public static void RemovePauseListener(Action<bool> listener)
        {
            _pauseListeners.Remove(listener);
        }

        internal static void OnPause(bool isPaused)
        {
            foreach (var listener in _pauseListeners.ToArray())
            {
                listener(isPaused);
            }
        }

        static IEnumerator Run(IEnumerator routine, Routine state)
        {
            while (!state.killed)
            {
                state.running = true;
                bool hasNext = routine.MoveNext();
                state.running = false;
                if (!hasNext || state.killed)
                {
                    break;
                }
                yield return routine.Current;
            }
            state.finished = true;
            if (state.coroutine != null)
            {
                _routines.Remove(state.coroutine);
            }
        }
    }

    internal class SceneAttachmentBehaviour : MonoBehaviour
    {
        void OnApplicationPause(bool isPaused)
        {
            SceneAttachment.OnPause(isPaused);
        }

        void OnApplicationQuit()
        {
            GameServices.Destroy();
        }

        void OnDestroy()
        {
            GameServices.Destroy();
        }
    }
}
