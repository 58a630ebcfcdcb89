// Stand-in for UnityEngine.ParticleSystem: a component (ParticleSystemManager keeps a list of them); nothing is drawn.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
    }
}
