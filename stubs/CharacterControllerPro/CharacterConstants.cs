// Stand-in for Character Controller Pro's CharacterConstants (Lightbug.CharacterControllerPro.Core), in the patched form
// the project uses: settable statics (CharacterConstantsMonoBehaviour assigns them). The actor reads SkinWidth,
// ColliderMinBottomOffset (how far above the feet its ground probe starts) and GroundCheckDistance (ground snap).
namespace Lightbug.CharacterControllerPro.Core
{
    public static class CharacterConstants
    {
        public static float GroundTriggerOffset = 0.1f;
        public static float MaxUnstableGroundContactTime = 0.25f;
        public static float EdgeRaysSeparation = 0.01f;
        public static float EdgeRaysCastDistance = 10.0f;
        public static float SkinWidth = 0.01f;
        public static float ColliderMinBottomOffset = 0.2f;
        public static float MinEdgeAngle = 1f;
        public static float MaxEdgeAngle = 170f;
        public static float MinStepAngle = 85;
        public static float MaxStepAngle = 95;
        public static float GroundCheckDistance = 0.2f;
        public static int MaxSlideIterations = 3;
        public static int MaxPostSimulationSlideIterations = 2;
        public static float DefaultGravity = 9.8f;
        public static float HeadContactMinAngle = 100f;
        public static float WallContactAngleTolerance = 10f;
        public static float GroundPredictionDistance = 20f;
    }
}
