/*
 * A serializable list of TeleportPoint built from an array.
 */
using System.Collections.Generic;

[System.Serializable]
public class TeleportPoints : List<TeleportPoint>
{
    public TeleportPoints(TeleportPoint[] points) : base(points)
    {
    }
}
