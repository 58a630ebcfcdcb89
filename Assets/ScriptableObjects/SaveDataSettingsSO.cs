/*
 * Asset holding two SaveDataUnlockables presets, named disabled and enabled.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SaveDataSettings", menuName = "SaveDataSettings")]
public class SaveDataSettingsSO: ScriptableObject {
    public SaveDataUnlockables saveDataUnlockablesDisabled;
    public SaveDataUnlockables saveDataUnlockablesEnabled;
}
