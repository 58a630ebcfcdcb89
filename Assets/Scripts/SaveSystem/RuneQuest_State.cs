// The rune quest's saved state (a field of SaveData, written with it as JSON).
[System.Serializable]
public class RuneQuest_State
{
}
