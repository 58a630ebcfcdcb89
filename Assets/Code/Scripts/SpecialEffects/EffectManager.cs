using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VContainer;
using VContainer.Unity;

/// <summary>A character's effects, each kept for its duration; the slows among them scale the character's speed.</summary>
public class EffectManager : ITickable, IInitializable
{
    [Inject] public CharacterStateData Data;

    private readonly List<(IEffect effect, float until)> effects = new();

    public IEnumerable<IEffect> Effects => effects.Select(e => e.effect);

    public void Initialize() => Refresh();

    public void AddEffect(IEffect effect)
    {
        // Expiry is kept as absolute game time, so effects do not run out while Time.time stands
        // still.
        effects.Add((effect, Time.time + effect.Duration));
        Refresh();
    }

    public void AddSlow(float duration, float amount) => AddEffect(new SlowEffect { Duration = duration, SlowAmount = amount });

    public void Tick()
    {
        // Speed is recomputed only when something actually expired.
        if (effects.RemoveAll(e => Time.time >= e.until) > 0)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        // Slows multiply together: two 0.5 slows give 0.25, and no slows give 1.
        Data.variables.speedModifer.Value = effects.Select(e => e.effect).OfType<SlowEffect>()
            .Aggregate(1f, (modifier, slow) => modifier * (1 - slow.SlowAmount));
    }
}
