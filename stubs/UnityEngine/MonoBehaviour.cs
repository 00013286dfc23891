// A plain stand-in of UnityEngine (for running the game without Unity): Behaviour, MonoBehaviour, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool _enabled = true;
        [NonSerialized] internal bool _awoken, _live, _started;

        /// <summary>Setting it sends OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (_gameObject is not null) EngineLoop.Sync(this); }
        }
        public bool isActiveAndEnabled => _live;
        internal virtual void OnBecameDead() { }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the first step at once; later steps each frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (_destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!", this);
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineLoop._coroutines.Add(c);
            EngineLoop.StepCoroutine(c);
            return c;
        }
        /// <summary>
        /// Stops the coroutine whichever behaviour started it; Unity stops only those started by
        /// this behaviour.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine._done = true; }
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal double _resumeAt;
        internal int _minFrame;
        internal bool _done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; _stack.Push(routine); }
    }

    /// <summary>Waits scaled time.</summary>
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
        public override bool keepWaiting => !_predicate();
    }
}
