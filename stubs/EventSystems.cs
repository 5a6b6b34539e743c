// Stand-in for the namespace UnityEngine.EventSystems, which src/InputManager.cs names.
namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
