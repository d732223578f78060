// Stand-in for the MasterAudio package (DarkTonic.MasterAudio): no sound device here, so it keeps
// the groups played since the host last looked and the bus volumes; stopping and fading do nothing.
using System;
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SoundGroupAttribute : Attribute
    {
    }

    public static class MasterAudio
    {
        public static readonly List<string> Played = new List<string>();
        public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();

        public static void PlaySoundAndForget(string group)
        {
            if (string.IsNullOrEmpty(group))
                return;
            Played.Add(group);
        }

        public static void StopAllOfSound(string group) { }
        public static void FadeOutAllOfSound(string group, float fadeTime = 0f) { }
        public static void SetBusVolumeByName(string bus, float volume) { BusVolumes[bus] = volume; }
    }
}
