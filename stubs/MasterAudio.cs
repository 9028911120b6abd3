// Stand-in for the MasterAudio asset (DarkTonic.MasterAudio): the sound device is not rebuilt; each
// sound played is printed by name and place, and kept in Played.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static readonly List<string> Played = new List<string>();

        public static void PlaySound3DAtVector3(string sType, Vector3 sourcePosition)
        {
            Played.Add(sType);
            Console.WriteLine($"sound {sType} at {sourcePosition}");
        }
    }
}
