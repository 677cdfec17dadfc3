using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// The engine stand-in, the services and the Entitas pools are process-wide, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the host's scenes on a fresh PlayerPrefs file, the way a new install starts the game.
    /// </summary>
    static class Play
    {
        public static string NewPrefsPath()
        {
            return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".prefs.json");
        }

        public static Session Game(string prefsPath = null)
        {
            return Session.Game(prefsPath ?? NewPrefsPath());
        }

        /// <summary>Fails with the first exception the scripts threw since the scene started.</summary>
        public static void NoExceptions()
        {
            Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions.Select(e => e.ToString())));
        }
    }
}
