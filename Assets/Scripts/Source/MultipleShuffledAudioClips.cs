/*
 * Deals clips in shuffled rounds, like a reshuffled deck, and where it can avoids returning the
 * same clip twice in a row.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MultipleShuffledAudioClips
{
    [SerializeField] public string name;
    [SerializeField] public List<AudioClipWithDelay> clips;
    private AudioClipWithDelay lastPlayedClip;
    private Queue<AudioClipWithDelay> shuffledAudioClipsQueue = new();

    public AudioClipWithDelay GetMultipleShuffledAudioClip()
    {
        if (clips == null || clips.Count == 0)
        {
            // A null or empty list gives null.
            return null;
        }

        if (shuffledAudioClipsQueue.Count == 0)
        {
            // The queue refills only when empty, so edits to clips take effect from the next
            // round.
            ShuffleClips();
        }

        AudioClipWithDelay clip = shuffledAudioClipsQueue.Dequeue();
        // A repeat can happen at a round boundary. The next clip is played instead and the
        // repeated one goes to the back. With a single clip, it repeats.
        if (clip == lastPlayedClip && shuffledAudioClipsQueue.Count > 0)
        {
            AudioClipWithDelay nextClip = shuffledAudioClipsQueue.Dequeue();
            shuffledAudioClipsQueue.Enqueue(clip);
            clip = nextClip;
        }

        lastPlayedClip = clip;
        return clip;
    }

    private void ShuffleClips()
    {
        var shuffled = new List<AudioClipWithDelay>(clips);

        for (int i = 0; i < shuffled.Count; i++)
        {
            // Fisher–Yates shuffle: the int Random.Range excludes its max, so it picks from i to
            // the last index.
            int swapWith = Random.Range(i, shuffled.Count);
            (shuffled[i], shuffled[swapWith]) = (shuffled[swapWith], shuffled[i]);
        }

        foreach (var clip in shuffled)
        {
            shuffledAudioClipsQueue.Enqueue(clip);
        }
    }
}
