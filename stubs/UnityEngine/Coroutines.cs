// Stand-in for Unity's coroutine scheduler and yield instructions.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal Coroutines.Wait Waiting;
        internal float ResumeTime;
        internal int ResumeFrame;
        internal Coroutine WaitingFor;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }

        internal void Stop() => Done = true;

        /// <summary>
        /// Runs until the next yield that waits; a yielded IEnumerator runs as a sub-coroutine and
        /// the outer one goes on as soon as it ends.
        /// </summary>
        internal void Step()
        {
            while (!Done)
            {
                var top = Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Done = true;
                    return;
                }
                if (Done) return;
                if (!more)
                {
                    Stack.Pop();
                    if (Stack.Count == 0)
                    {
                        Done = true;
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        WaitingFor = other;
                        Waiting = Coroutines.Wait.Update;
                        break;
                    case WaitForFixedUpdate _:
                        // Resumes after the next frame's single physics step; Unity resumes after
                        // the next fixed step, which can fall in the same frame or several frames
                        // later.
                        Waiting = Coroutines.Wait.FixedUpdate;
                        break;
                    case WaitForEndOfFrame _:
                        Waiting = Coroutines.Wait.EndOfFrame;
                        break;
                    case WaitForSeconds seconds:
                        Waiting = Coroutines.Wait.Update;
                        ResumeTime = Time.time + seconds.Seconds;
                        break;
                    default:
                        Waiting = Coroutines.Wait.Update;
                        break;
                }
                ResumeFrame = Time.frameCount + (Waiting == Coroutines.Wait.EndOfFrame ? 0 : 1);
                return;
            }
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { Update, FixedUpdate, EndOfFrame }

        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                coroutine.Done = true;
                return coroutine;
            }
            _running.Add(coroutine);
            coroutine.Step();
            if (coroutine.Done) _running.Remove(coroutine);
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in _running.Where(c => c.Owner == owner && c.Routine == routine)) c.Stop();
        }

        internal static void StopAll(Behaviour owner)
        {
            foreach (var c in _running.Where(c => ReferenceEquals(c.Owner, owner))) c.Stop();
        }

        internal static void Clear() => _running.Clear();

        internal static void Resume(Wait wait)
        {
            foreach (var c in _running.ToList())
            {
                if (c.Done || c.Waiting != wait || c.ResumeFrame > Time.frameCount) continue;
                if (c.WaitingFor != null && !c.WaitingFor.Done) continue;
                if (c.ResumeTime > Time.time + 1e-4f) continue;
                c.WaitingFor = null;
                c.ResumeTime = 0;
                c.Step();
            }
            _running.RemoveAll(c => c.Done);
        }
    }
}
