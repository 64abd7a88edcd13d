// Stand-in for Unity's uGUI, events and event-system namespaces: src only imports them (its UI is NGUI),
// so each holds the one type its name is known by.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
    }
}
