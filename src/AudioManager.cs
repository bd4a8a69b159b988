using DarkTonic.MasterAudio;

/// <summary>
/// Plays the game's sounds through Master Audio.
/// </summary>
public static class AudioManager
{
    public static void PlaySound(string name)
    {
        MasterAudio.PlaySound(name);
    }
}
