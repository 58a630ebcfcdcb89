// The program's start: plays Unity's part for the game's scripts (see README).
public static class Program
{
    public static void Main(string[] args)
    {
        GameHost.RealTime = true;
        GameHost.Start();
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            if (!GameHost.Execute(line)) break;
        }
        GameHost.Quit();
    }
}
