// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction.
using System.Collections.Generic;

namespace UnityEngine.Events {

public delegate void UnityAction();
public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

/// <summary>
/// Unlike Unity's UnityEvent, this stub has no Invoke, so listeners never run.
/// </summary>
public class UnityEvent {
    readonly List<UnityAction> listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) { if (call != null) listeners.Add(call); }
}

public class UnityEvent<T0, T1, T2> {
    readonly List<UnityAction<T0, T1, T2>> listeners = new List<UnityAction<T0, T1, T2>>();
    public void AddListener(UnityAction<T0, T1, T2> call) { if (call != null) listeners.Add(call); }
    public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var l in listeners.ToArray()) l(arg0, arg1, arg2); }
}
}
