/// <summary>
/// The game's debug checks. Assert goes through the game's Debug, which drops asserts in this
/// build, so a failed check never stops the game.
/// </summary>
public static class PEDebug
{
    public static class Test
    {
        public static void Assert(bool condition, string message)
        {
            Debug.Assert(condition, message);
        }
    }
}
