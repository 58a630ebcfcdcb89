public partial class PlayableCharacterController
{
    /// <summary>Joins the controller's parts at its start: the input, the particles, the shields and the state event triggers.</summary>
    private void WireParts()
    {
        // Called first in Start, before rb and capsuleCollider are assigned.
        WireInput();
        WireParticles();
        TrackShieldColliders();
        InitializeStateEventTriggers();
    }
}
