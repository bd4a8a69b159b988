// Stands in for the Master Audio plug-in (DarkTonic.MasterAudio.MasterAudio).
// A plain stand-in: there is no sound here, so each call writes the sound to the log.
namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        private const string LogChannel = "MASTER_AUDIO";

        public static void PlaySound(string soundName)
        {
            Logger.Log("Play sound " + soundName, LogChannel);
        }

        public static void StopAllOfSound(string soundName)
        {
            Logger.Log("Stop all of sound " + soundName, LogChannel);
        }
    }
}
