// Stand-in for UnityEngine.Sprite: an art asset referenced by name (nothing is drawn).
namespace UnityEngine
{
    public partial class Sprite : Object
    {
    }
}
