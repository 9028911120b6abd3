// Stand-in for the Unity engine's UI (UnityEngine.UI): a label's text, not drawn.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
