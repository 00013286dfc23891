// A plain stand-in of UnityEngine.Rendering (for running the game without Unity).
namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : ScriptableObject { }
}
