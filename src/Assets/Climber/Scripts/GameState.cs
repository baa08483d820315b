namespace Assets.Climber.Scripts
{
    public enum GameState
    {
        // Before StartGameButton; Player ignores taps until Playing.
        Tutorial,
        Playing,
        Paused,
        GameOver
    }
}
