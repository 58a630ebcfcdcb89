/// <summary>
/// Plain record of one map icon's level, position, type, text and visibility.
/// </summary>
public class MapIconData {
    public string Level;
    public SaveDataVector3 WorldPosition;
    public MapIconType Type;
    public string Text;
    public bool HasKey;
    public bool isVisible = true;
}
