using System.Collections.Generic;

/// <summary>
/// Keeps which named sounds play (there is no sound device here).
/// </summary>
public class AudioManager
{
    public static List<string> playing = new List<string>();

    public static void play(string name)
    {
        if (!playing.Contains(name))
        {
            playing.Add(name);
        }
    }

    public static void stopLogin(string name)
    {
        playing.Remove(name);
    }

    public static void stop(int channel, string name, bool fade)
    {
        playing.Remove(name);
    }

    public static void removeAllSound(bool all)
    {
        playing.Clear();
    }
}
