// Stand-in for UnityEngine.GUI (IMGUI): nothing is drawn. The engine calls OnGUI once a frame, after LateUpdate; a button
// answers the mouse click of the stand-in Input (Mouse0 released this frame at Input.mousePosition, screen space with y up)
// when it falls in the button's rect (GUI space, y down from the top of the screen).
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            if (!Input.GetKeyUp(KeyCode.Mouse0)) return false;
            var mouse = Input.mousePosition;
            return position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
        }
    }
}
