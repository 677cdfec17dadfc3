// Stand-in for the Master Audio plugin (DarkTonic.MasterAudio.MasterAudio): keeps the names of the sounds played.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public static readonly List<string> StandInPlayed = new List<string>();

        static MasterAudio()
        {
            StandIn.Resetting += () => StandInPlayed.Clear();
        }

        public static void PlaySound(string sType)
        {
            StandInPlayed.Add(sType);
        }
    }
}
