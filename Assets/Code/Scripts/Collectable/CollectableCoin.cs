using System;
using UnityEngine;
using VContainer;

public class CollectableCoin : MonoBehaviour
{
    [Inject] public Func<SaveData> SaveDataFactory;

    public void Collect()
    {
        var m_CollectedCoins = SaveDataFactory().collectedCoins;
        m_CollectedCoins.Value += 1;
    }
}
