using System;
using Cinemachine;
using R3;
using VContainer;
using VContainer.Unity;

// The level's view of the gameplay scene's CinemachineBrain: ActiveVirtualCamera follows the brain's live camera each frame.
public class CinemachineBrainWrapper : IStartable, ITickable, IDisposable
{
    [Inject] public CinemachineBrain cinemachineBrain;

    public ReactiveProperty<ICinemachineCamera> ActiveVirtualCamera { get; } = new();

    /// <summary>
    /// Reads the brain once at start, so the value is set before the first tick.
    /// </summary>
    public void Start() => Tick();

    /// <summary>
    /// The ReactiveProperty skips a value equal to the current one, so subscribers hear only real
    /// camera changes, not every frame.
    /// </summary>
    public void Tick() => ActiveVirtualCamera.Value = cinemachineBrain.ActiveVirtualCamera;

    public void Dispose() => ActiveVirtualCamera.Dispose();
}
