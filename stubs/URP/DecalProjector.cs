// Plain stand-in of the Universal Render Pipeline's DecalProjector (UnityEngine.Rendering.Universal) for running the game without Unity.
namespace UnityEngine.Rendering.Universal
{
    public class DecalProjector : MonoBehaviour { }
}
