// Stand-in for UnityEngine.EventSystems: UIBehaviour, the event data and the handler interfaces the UI calls.
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
  public interface IEventSystemHandler { }
  public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
  public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

  public abstract class UIBehaviour : MonoBehaviour
  {
    public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }

    // A component's events are its own: a clone that copied the reference gets a fresh one.
    internal T Own<T>(ref T e) where T : UnityEventBase, new()
    {
      if (e == null || e.owner != GetInstanceID()) { e = new T(); e.owner = GetInstanceID(); }
      return e;
    }
  }

  public class EventSystem : UIBehaviour
  {
    public static EventSystem current { get; set; }
  }

  public class BaseEventData
  {
    public BaseEventData(EventSystem eventSystem) { }
  }

  public class PointerEventData : BaseEventData
  {
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
  }
}
