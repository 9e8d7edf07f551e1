/*
 * Plays success or failure sounds that are embedded in the assembly as manifest resources.
 */
using System.Media;
using System.Reflection;
using System.IO;

namespace VelviBex.Utils
{

    public static class Media
    {

        public static void PlayErrorSound()
        {
            SoundPlayer player = new SoundPlayer();
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VelviBex.Resources.Sounds.failure.wav");
            player.Stream = stream;
            // PlaySync blocks the calling thread until the sound finishes, so a caller on the UI
            // thread stalls for the sound's length.
            player.PlaySync();
            player.Dispose();
        }

        public static void PlaySuccessSound()
        {
            SoundPlayer player = new SoundPlayer();
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VelviBex.Resources.Sounds.success.wav");
            player.Stream = stream;
            player.PlaySync();
            player.Dispose();
        }
    }
}
