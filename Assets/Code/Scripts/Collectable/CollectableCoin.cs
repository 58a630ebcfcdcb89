/*
 * Adds one to collectedCoins on whatever SaveData the injected factory returns at each call.
 */
using System;
using UnityEngine;
using VContainer;

public class CollectableCoin : MonoBehaviour
{
    [Inject] public Func<SaveData> SaveDataFactory;

    public void Collect()
    {
        SaveDataFactory().collectedCoins.Value += 1;
    }
}
