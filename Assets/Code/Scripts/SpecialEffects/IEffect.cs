/// <summary>An effect laid on a character for a while (EffectManager keeps it for its duration).</summary>
public interface IEffect
{
    float Duration { get; }
}

public class SlowEffect : IEffect
{
    /// <summary>
    /// In seconds of game time; 0 or less makes the effect expire on the next Tick.
    /// </summary>
    public float Duration { get; set; }
    /// <summary>
    /// A fraction of speed removed: 0.3 leaves the speed at 0.7.
    /// </summary>
    public float SlowAmount { get; set; }
}
