// Stand-in for Unity's UI components (nothing is drawn here): Canvas, and in UnityEngine.UI the Text,
// RawImage, Toggle, ToggleGroup, Outline and CanvasScaler, which only keep the values set on them.
namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Text : UIBehaviour
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public class RawImage : UIBehaviour
    {
        public Texture texture { get; set; }
    }

    public class ToggleGroup : UIBehaviour { }

    public class Toggle : UIBehaviour
    {
        public bool isOn { get; set; }
        public ToggleGroup group { get; set; }
    }

    public class Outline : UIBehaviour
    {
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
