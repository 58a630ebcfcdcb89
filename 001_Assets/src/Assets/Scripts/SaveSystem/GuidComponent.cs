using System;
using UnityEngine;

// Gives its GameObject a stable identity for the save file: the Guid is serialized with the scene (made once when empty).
public class GuidComponent : MonoBehaviour
{
    [SerializeField] private string guid;

    public Guid GetGuid()
    {
        if (!Guid.TryParse(guid, out var value))
        {
            value = Guid.NewGuid();
            guid = value.ToString();
        }

        return value;
    }
}
