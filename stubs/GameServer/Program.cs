// Stand-in for the game's server.
public static class GameServerProgram
{
    public static int Main(string[] args) { return 0; }
}
