// Stand-in for the Unity engine (UnityEngine.EventSystems): event data, handler interfaces and
// ExecuteEvents, which calls the handler interface on the target object's enabled components.
namespace UnityEngine.EventSystems {

public class UIBehaviour : MonoBehaviour { }

public abstract class AbstractEventData { }

public class BaseEventData : AbstractEventData { }

public class PointerEventData : BaseEventData { }

public interface IEventSystemHandler { }
public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

public static class ExecuteEvents {
    public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

    public static T ValidateEventData<T>(BaseEventData data) where T : class {
        if (data != null && !(data is T)) throw new System.ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
        return data as T;
    }

    public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
    public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));

    // calls functor on every component of target implementing T (Behaviours only when active and enabled)
    public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
        if (target == null || !target.activeInHierarchy) return false;
        int n = 0;
        foreach (var c in target.GetComponents<Component>()) {
            if (!(c is T h) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
            n++;
            try { functor(h, eventData); } catch (System.Exception e) { Debug.LogException(e); }
        }
        return n > 0;
    }
}
}
