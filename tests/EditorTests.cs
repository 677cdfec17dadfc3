/*
 * Drives the level editor and challenge generator scenes through host commands sent with
 * Session.Do, then checks the results. The editor test picks a shape from a panel, drags it,
 * nudges, rotates and mirrors it with keys, and saves. It compares the saved JSON file, toggles
 * gravity, deletes the piece and reloads it from the file. The generator test reads the
 * generator's private challenge list by reflection and compares it with the bundled Challenges
 * resource.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level editor and challenge generator scenes, driven by the host's commands.</summary>
    public class EditorTests
    {
        /// <summary>
        /// Gathers Piece components under every scene root, so the count covers the whole scene and
        /// not just one panel.
        /// </summary>
        static List<Piece> Pieces()
        {
            return StandIn.Roots.SelectMany(r => r.GetComponentsInChildren<Piece>()).ToList();
        }

        [Fact]
        public void LevelEditorPlacesShapesTestsGravityAndSavesAndLoadsTheFile()
        {
            var file = Play.NewPrefsPath();
            var s = Session.Editor(file);
            s.Do("point PiecePanel 2");
            s.Do("move 1.13 2.4");
            foreach (var key in new[] { "RightArrow", "UpArrow", "UpArrow", "DownArrow", "R", "M" })
            {
                s.Do("key " + key);
            }
            s.Do("up 1.13 2.4");
            s.Do("point ObjectivePanel 0");
            s.Do("key D");
            s.Do("key S");
            var saved = Assert.Single(JsonConvert.DeserializeObject<LevelData>(File.ReadAllText(file)).pieces);
            // The drop at (1.13, 2.4), followed by one right, two up and one down arrow, must be
            // saved at (1.25, 2.5); after R and M the saved scale is (1.5, -1.5) with a z rotation
            // of 90.
            Assert.Equal(new[] { 2f, 1.25f, 2.5f, 1.5f, -1.5f, 90f }, new[] { saved.pieceID, saved.position.x, saved.position.y, saved.scale.x, saved.scale.y, saved.eulerAngles.z });

            // The first G lets the piece fall below y 2 within half a second; the second G must
            // put it back exactly at its saved position.
            s.Do("key G");
            s.Do("wait 0.5");
            Assert.True(Pieces().Single().transform.position.y < 2);
            s.Do("key G");
            Assert.Equal(new Vector3(1.25f, 2.5f, 0), Pieces().Single().transform.position);

            // Pressing over the piece, then D, then releasing deletes it; L must rebuild it from
            // the file with the saved scale, z of 1 and rotation.
            s.Do("down 1.25 2.5");
            s.Do("key D");
            s.Do("up 1.25 2.5");
            Assert.Empty(Pieces());
            s.Do("key L");
            var loaded = Pieces().Single();
            Assert.Equal(new Vector3(1.5f, -1.5f, 1), loaded.transform.localScale);
            Assert.Equal(90f, loaded.transform.localEulerAngles.z);
            Play.NoExceptions();
        }

        [Fact]
        public void GeneratorAddsGeneratedChallengesToTheLoadedFile()
        {
            Session.Generator();
            var gen = StandIn.Roots.Select(r => r.GetComponent<GenerateChallenge>()).First(g => g != null);
            // Reads the private field named challenges, so renaming that field in
            // GenerateChallenge breaks this test.
            var list = ((ChallengeGenerator)typeof(GenerateChallenge).GetField("challenges", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gen)).challengeData;
            var file = JsonConvert.DeserializeObject<ChallengeGenerator>(((TextAsset)Resources.Load("ChallengeLevels/Challenges")).text).challengeData;
            // The generator appends exactly 99 challenges after the loaded ones, and comparing the
            // serialized JSON shows the loaded ones stay unchanged.
            Assert.Equal(file.Count + 99, list.Count);
            Assert.Equal(JsonConvert.SerializeObject(file), JsonConvert.SerializeObject(list.Take(file.Count)));
            var made = list.Skip(file.Count).ToList();
            Assert.Equal(Enumerable.Range(1, 99), made.Select(c => c.id));
            // Integer division sets the pattern count for the first 53: ids 1 to 5 get 3 patterns,
            // id 6 gets 4 and id 53 gets 11.
            Assert.All(made.Take(53), c => Assert.Equal(3 + c.id / 6, c.challengePatternData.Count));
            Assert.All(made.SelectMany(c => c.challengePatternData), p => Assert.InRange(p.challenge, 1, GameConfig.MAX_LEVEL - 1));
        }
    }
}
