// Stands in for the Unity engine's UnityEngine.Object (the base of engine objects).
namespace UnityEngine
{
    public class Object
    {
    }
}
