// Stand-in for Unity's RenderTexture: a texture whose pixels painters write on the CPU; `active` is what ReadPixels reads.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height);
        }
    }
}
