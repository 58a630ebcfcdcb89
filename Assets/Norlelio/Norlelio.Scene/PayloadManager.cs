/// <summary>What a level transition hands on to the level it loads (read by the level once it is there).</summary>
public class Payload {
    public bool TeleportToSavePoint;
}

public class PayloadManager {
    public Payload Payload { get; private set; }

    /// <summary>
    /// Replaces the held payload. LevelSceneManager sets null once the player is placed, so a
    /// payload reaches only the next level that starts.
    /// </summary>
    public void SetPaylaod(Payload payload) {
        Payload = payload;
    }
}
