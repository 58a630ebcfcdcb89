using System;
using Lofelt.NiceVibrations;
using R3;
using VContainer;
using VContainer.Unity;

public class VibrationManager : IInitializable, IDisposable
{
    private readonly CompositeDisposable compositeDisposable = new();

    [Inject] public GlobalEvents GlobalEvents;
    [Inject] public GamepadRumblesSO GamepadRumblesSO;

    public void Initialize()
    {
        GlobalEvents.MainCharacterDeath
            .Select(_ => GamepadRumblesSO.Nature.Rain1)
            .Subscribe(PlayHapticClip)
            .AddTo(compositeDisposable);

        GlobalEvents.MainCharacterInstantKill
            .Select(_ => GamepadRumblesSO.Footsteps.FootstepGrass1)
            .Subscribe(PlayHapticClip)
            .AddTo(compositeDisposable);

        GlobalEvents.MainCharacterAttack
            .Select(_ => GamepadRumblesSO.Impacts.Body1)
            .Subscribe(PlayHapticClip)
            .AddTo(compositeDisposable);

        GlobalEvents.MainCharacterHit
            .Select(_ => GamepadRumblesSO.ApplicationUX.Alert1)
            .Subscribe(PlayHapticClip)
            .AddTo(compositeDisposable);

        GlobalEvents.LevelLoaded
            .Select(_ => GamepadRumblesSO.Objects.Book1)
            .Subscribe(PlayHapticClip)
            .AddTo(compositeDisposable);

        GlobalEvents.Interact
            .Select(_ => GamepadRumblesSO.Objects.Fireplace1)
            .Subscribe(PlayHapticClip)
            .AddTo(compositeDisposable);
    }

    private void PlayHapticClip(HapticClip hapticClip)
    {
        GamepadRumbler.Load(hapticClip.gamepadRumble);
        GamepadRumbler.Play();
    }

    public void Dispose() => compositeDisposable.Dispose();
} 
