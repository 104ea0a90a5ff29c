// Stand-in for More Effective Coroutines (MovementEffects): IEnumerator<float> coroutines run each frame by a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    /// <summary>
    /// CoroutineHandle is a class here, so a handle can be null and is compared by reference; in
    /// More Effective Coroutines it is a struct.
    /// </summary>
    public sealed class CoroutineHandle { }

    /// <summary>
    /// A coroutine runs to its first yield at once; a yielded value is the LocalTime to resume at (anything already past
    /// means the next frame). The runner is a hidden DontDestroyOnLoad object made on first use.
    /// </summary>
    public class Timing : MonoBehaviour
    {
        private class Routine
        {
            public IEnumerator<float> Coroutine;
            public CoroutineHandle Handle;
            public float ResumeAt;
            public int Frame;
            public bool Dead;
        }

        private static Timing _instance;
        private readonly List<Routine> _routines = new List<Routine>();

        public static float LocalTime { get { return Time.time; } }

        private static Timing Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject runner = new GameObject("[Timing]");
                    runner.hideFlags = HideFlags.HideInHierarchy;
                    DontDestroyOnLoad(runner);
                    _instance = runner.AddComponent<Timing>();
                }
                return _instance;
            }
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            Routine routine = new Routine { Coroutine = coroutine, Handle = new CoroutineHandle() };
            Timing timing = Instance;
            timing._routines.Add(routine);
            timing.Advance(routine);
            return routine.Handle;
        }

        public static float WaitForSeconds(float waitTime)
        {
            return LocalTime + waitTime;
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            if (handle == null || _instance == null)
            {
                return 0;
            }
            List<Routine> killed = _instance._routines.FindAll(r => r.Handle == handle);
            foreach (Routine r in killed)
            {
                r.Dead = true;
            }
            _instance._routines.RemoveAll(r => r.Dead);
            return killed.Count;
        }

        private void Update()
        {
            foreach (Routine r in _routines.ToArray())
            {
                if (!r.Dead && r.Frame < Time.frameCount && r.ResumeAt <= LocalTime)
                {
                    Advance(r);
                }
            }
            _routines.RemoveAll(r => r.Dead);
        }

        private void Advance(Routine r)
        {
            try
            {
                if (r.Coroutine.MoveNext())
                {
                    r.ResumeAt = r.Coroutine.Current;
                    r.Frame = Time.frameCount;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            r.Dead = true;
        }
    }
}
