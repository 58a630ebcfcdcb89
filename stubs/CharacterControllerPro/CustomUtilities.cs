// Stand-in for Lightbug.Utilities (Character Controller Pro's utilities): the layer-mask test the actor uses.
// Lightbug.CharacterControllerPro.Implementation is imported by the scripts without any type of it being used.
namespace Lightbug.Utilities
{
    public static class CustomUtilities
    {
        public static bool BelongsToLayerMask(int layer, int layerMask) => (layerMask & (1 << layer)) != 0;
    }
}

namespace Lightbug.CharacterControllerPro.Implementation
{
    static class ImportedNamespace { }
}
