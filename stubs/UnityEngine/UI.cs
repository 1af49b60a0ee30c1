// A plain stand-in for the Unity engine's UI, so that this project's scripts run outside it, with only the
// members that the project calls.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
