// Stand-in of the Unity engine: namespaces that the scripts import without using a member of them.
namespace UnityEditor
{
    internal static class EditorNamespace
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class AssertionsNamespace
    {
    }
}
