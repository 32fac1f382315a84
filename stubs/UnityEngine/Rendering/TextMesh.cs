// Stand-in for UnityEngine.TextMesh (the Unity engine is not on this machine): keeps its text.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        string textValue = "Hello World";
        public string text { get => textValue; set => textValue = value; }
    }
}
