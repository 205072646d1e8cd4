// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): runtime listeners only, invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);

  [Serializable]
  public abstract class UnityEventBase
  {
    /// <summary>
    /// This field exists only in the stub, for UIBehaviour.Own; Unity's UnityEventBase keeps no
    /// owner id.
    /// </summary>
    internal int owner;
    private readonly List<Delegate> calls = new List<Delegate>();

    protected void Add(Delegate call) { if (call != null) calls.Add(call); }
    protected void Remove(Delegate call) { calls.RemoveAll(c => c.Equals(call)); }
    protected Delegate[] Calls() { return calls.ToArray(); }
    public void RemoveAllListeners() { calls.Clear(); }
  }

  [Serializable]
  public class UnityEvent : UnityEventBase
  {
    public void AddListener(UnityAction call) { Add(call); }
    public void RemoveListener(UnityAction call) { Remove(call); }
    public void Invoke() { foreach (var c in Calls()) ((UnityAction)c)(); }
  }

  [Serializable]
  public class UnityEvent<T0> : UnityEventBase
  {
    public void AddListener(UnityAction<T0> call) { Add(call); }
    public void RemoveListener(UnityAction<T0> call) { Remove(call); }
    public void Invoke(T0 arg0) { foreach (var c in Calls()) ((UnityAction<T0>)c)(arg0); }
  }
}
