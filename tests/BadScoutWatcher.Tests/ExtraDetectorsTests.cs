/*
 * Scenario tests start the host example through HostRun, with a named scenario or an inline
 * script, and read back its console output and its lobby log, where detectors write NOTE,
 * EVIDENCE, FLAG and SKIP lines. Rule tests build Sample values with At and With and push them in
 * time order into a single detector, whose Observe returns a Hit or null. Each result there
 * depends on the samples before it, so the order of calls is part of each test. The voice scenario
 * writes 16-bit WAV files to a temp folder for its voice commands, and the VoiceTap test pushes
 * interleaved buffers through EngineLoop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BadScoutWatcher.Detectors;
using UnityEngine;
using Xunit;

namespace BadScoutWatcher.Tests
{
    /// <summary>
    /// The extra detectors (jobs F1-F6): scenario runs through the host example, then the rules the
    /// detectors rest on, fed directly.
    /// </summary>
    public class ExtraDetectorsTests
    {
        /// <summary>
        /// Escaping makes the pattern match as literal text, so brackets and parentheses in log
        /// lines are not read as regex syntax.
        /// </summary>
        private static int Count(string text, string pattern) => Regex.Matches(text, Regex.Escape(pattern)).Count;

        [Fact]
        public void PipelineClampsTheWeightHonoursTheSwitchCooldownAndSecondSighting()
        {
            HostRun run = HostRun.Start("ExtraDetectorsPipeline");
            string log = run.LobbyLog;
            // Weight 1.5 is clamped to 1.0, so a Teleport flag is worth 15 points, not 5.
            Assert.Contains("EVIDENCE Bob (actor 2) | Teleport confirmed | jumped 40 m", log);
            // Points go straight onto the threat percentage: +15 from nothing gives 15%.
            Assert.Contains("FLAG     Bob (actor 2) | Teleport | High risk | +15 -> threat 15%", log);
            // The 70 m jump came inside the 5 s cooldown; the 50 m one after it.
            Assert.DoesNotContain("distance=70.0m", run.Output);
            Assert.Contains("[Extra] Evidence for Bob: Teleport [distance=50.0m", run.Output);
            Assert.DoesNotContain("Fling", log);
            // Speed needs two sightings (see CatalogSightingsCooldownsAndPointBands), so Cat's
            // first one only gives a NOTE line and the second gives the EVIDENCE and FLAG lines.
            Assert.Contains("NOTE     Cat (actor 3) | Speed noted, waiting for a second sighting", log);
            Assert.Contains("EVIDENCE Cat (actor 3) | Speed confirmed", log);
            Assert.Contains("FLAG     Cat (actor 3) | Speed | Low risk | +5 -> threat 5%", log);
        }

        [Fact]
        public void SampleDetectorsEachConfirmTheirCheat()
        {
            HostRun run = HostRun.Start("ExtraDetectorsMovement");
            string log = run.LobbyLog;
            foreach (string line in new[]
            {
                "Bob (actor 2) | Fling confirmed", "Cat (actor 3) | Walking on air confirmed", "Dan (actor 4) | Noclip confirmed",
                "Eve (actor 5) | Below the map confirmed", "Fay (actor 6) | Defying gravity confirmed", "Fay (actor 6) | Flight confirmed",
                "Gus (actor 7) | Super jump confirmed", "Hal (actor 8) | Impossible landing confirmed", "Ivy (actor 9) | Endless stamina confirmed",
            })
                Assert.Contains("EVIDENCE " + line, log);
            // Noclip counts as a full threat; Stamina's 15 points are capped at 10.
            Assert.Contains("FLAG     Dan (actor 4) | Noclip | High risk | +100", log);
            Assert.Contains("FLAG     Ivy (actor 9) | Endless stamina | Medium risk | +10", log);
            Assert.Contains("[Extra] Evidence for Gus: Super jump", run.Output);
        }

        [Fact]
        public void HungerIsConfirmedOnTheSecondEightMinuteWindow()
        {
            // Bob's hunger never rises over two 8-minute windows; Cat's does.
            HostRun run = HostRun.Start(string.Join("\n",
                "join host Lobby1 Me 76561190000000001",
                "player Bob 76561190000000002 10 0 0",
                "player Cat 76561190000000003 15 0 0",
                "key F2",
                "run start",
                "move Bob 10 0 0 ground",
                "status Bob Injury 0.01",
                "move Cat 15 0 0 ground",
                "every 60 17 move Bob 10 0 0 ground ; status Cat Hunger 0.05 ; move Cat 15 0 0 ground",
                ""));
            string log = run.LobbyLog;
            // Hunger needs two sightings: the first full window gives the NOTE and the second
            // gives the EVIDENCE and FLAG, which is why the script spans two 8-minute windows.
            Assert.Contains("NOTE     Bob (actor 2) | No hunger noted, waiting for a second sighting", log);
            Assert.Contains("EVIDENCE Bob (actor 2) | No hunger confirmed", log);
            Assert.Contains("FLAG     Bob (actor 2) | No hunger | Low risk | +10", log);
            Assert.DoesNotContain("Cat (actor 3) | No hunger", log);
        }

        [Fact]
        public void ForceSpamFlagsTheSenderOfEightPushes()
        {
            HostRun run = HostRun.Start("ExtraDetectorsForceSpam");
            string log = run.LobbyLog;
            // Eight shoves of Cat within 2 s are enough; Dan, in the same scenario, must not be
            // flagged.
            Assert.Contains("EVIDENCE Bob (actor 2) | Force spam confirmed | shoved Cat 8 times in 2 s", log);
            Assert.Contains("FLAG     Bob (actor 2) | Force spam | High risk | +15", log);
            Assert.DoesNotContain("Dan (actor 4) | Force spam", log);
        }

        [Fact]
        public void WarpAndReviveCancelTeleportsAndJumpsNeedTheJumpRpc()
        {
            HostRun run = HostRun.Start("ExtraDetectorsHooks");
            string log = run.LobbyLog;
            // Only Dan's jump counts; by the test name, Bob's and Cat's come with a warp or a
            // revive, which cancels the check.
            Assert.Contains("EVIDENCE Dan (actor 4) | Teleport confirmed", log);
            Assert.DoesNotContain("Bob (actor 2) | Teleport", log);
            Assert.DoesNotContain("Cat (actor 3) | Teleport", log);
            // Everything after this marker in the output is the part where the jumps come with the
            // jump RPC.
            string afterRpc = run.Output.Substring(run.Output.IndexOf("-- jumps with the jump RPC --", StringComparison.Ordinal));
            // The single Super jump note must fall after the marker, so jumps made before it draw
            // no note at all.
            Assert.Equal(1, Count(run.Output, "Gus (actor 5) | Super jump noted"));
            Assert.Contains("Super jump noted", afterRpc);
            Assert.Contains("EVIDENCE Gus (actor 5) | Super jump confirmed", log);
        }

        [Fact]
        public void ColdHeatFlagsTheScoutWhoNeverFreezesButNotAHuddler()
        {
            HostRun run = HostRun.Start("ExtraDetectorsColdHeat");
            string log = run.LobbyLog;
            Assert.Contains("EVIDENCE Bob (actor 2) | Immune to cold/heat confirmed | cold never rose while 2 scouts nearby were freezing", log);
            Assert.Contains("FLAG     Bob (actor 2) | Immune to cold/heat | Medium risk | +10", log);
            // Eve, the huddler of the test name, must stay unflagged.
            Assert.DoesNotContain("Eve (actor 5) | Immune", log);
        }

        [Fact]
        public void ColdHeatSkipsAScoutWhenOthersShowTheSameAtThisSighting()
        {
            string log = HostRun.Start("ExtraDetectorsColdHeatShared").LobbyLog;
            // Fay is skipped instead of flagged because three scouts showed the same result within
            // 5 s, and the SKIP line gives that reason.
            Assert.Contains("SKIP     Fay (actor 6) | Immune to cold/heat not flagged | 3 scouts showed the same result within 5 s", log);
            Assert.DoesNotContain("FLAG     Fay", log);
        }

        [Fact]
        public void VoiceDetectorsConfirmEarrapeReplayNotSpeechAndNonstop()
        {
            // A fresh folder per run keeps these WAV files apart from those of any other run.
            string dir = Path.Combine(Path.GetTempPath(), "bsw-voice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            const int rate = 8000;
            var random = new System.Random(1);
            // A clipped full-scale square, a 2 s shaped clip played three times 0.5 s apart, a steady hum.
            WriteWav(Path.Combine(dir, "loud.wav"), rate, Enumerable.Range(0, 5 * rate).Select(i => (i / 20) % 2 == 0 ? -1f : 1f));
            // Seeded noise under an envelope of 0.05 + 0.5|sin(3πi/16000)|: across the 16000
            // samples the sine runs to 3π, giving three loud humps over a quiet floor. Seed 1
            // makes the same file on every run, and that one file is played three times.
            float[] clip = Enumerable.Range(0, 2 * rate).Select(i => (float)((0.05 + 0.5 * Math.Abs(Math.Sin(Math.PI * 3 * i / (2.0 * rate)))) * (random.NextDouble() * 2 - 1))).ToArray();
            WriteWav(Path.Combine(dir, "clip.wav"), rate, clip);
            // 62 s of a 220 Hz sine at 0.3 is a steady tone lasting over a minute, with no pauses.
            WriteWav(Path.Combine(dir, "hum.wav"), rate, Enumerable.Range(0, 62 * rate).Select(i => (float)(0.3 * Math.Sin(2 * Math.PI * 220 * i / rate))));
            HostRun run = HostRun.Start(string.Join("\n",
                "join host Lobby1 Me 76561190000000001",
                "player Bob 76561190000000002 10 0 0",
                "player Cat 76561190000000003 15 0 0",
                "player Dan 76561190000000004 20 0 0",
                "key F2",
                "move Bob 10 0 0 ground",
                "move Cat 15 0 0 ground",
                "move Dan 20 0 0 ground",
                "wait 1.2",
                "voice Bob " + Path.Combine(dir, "loud.wav"),
                "voice Cat " + Path.Combine(dir, "clip.wav"),
                "wait 0.5",
                "voice Cat " + Path.Combine(dir, "clip.wav"),
                "wait 0.5",
                "voice Cat " + Path.Combine(dir, "clip.wav"),
                "voice Dan " + Path.Combine(dir, "hum.wav"),
                "wait 1",
                ""));
            // The folder is removed before the assertions, so a failing assertion does not leave
            // it behind.
            Directory.Delete(dir, true);
            string log = run.LobbyLog;
            Assert.Contains("EVIDENCE Bob (actor 2) | Earrape confirmed", log);
            Assert.Contains("NOTE     Cat (actor 3) | Replayed clip noted", log);
            Assert.Contains("EVIDENCE Cat (actor 3) | Replayed clip confirmed", log);
            Assert.Contains("EVIDENCE Dan (actor 4) | Not speech confirmed", log);
            Assert.Contains("EVIDENCE Dan (actor 4) | Nonstop audio confirmed", log);
            // A clipped square has no speech rhythm either, but lasts too short to be judged.
            Assert.DoesNotContain("Bob (actor 2) | Not speech", log);
        }

        /// <summary>
        /// Writes a mono 16-bit PCM WAV with a 44-byte header; each float is scaled by 32767 and
        /// clamped to the short range, so 1 becomes 32767 and -1 becomes -32767.
        /// </summary>
        private static void WriteWav(string path, int rate, IEnumerable<float> samples)
        {
            byte[] data = samples.SelectMany(s => BitConverter.GetBytes((short)Math.Clamp(s * 32767f, -32768f, 32767f))).ToArray();
            using var writer = new BinaryWriter(File.Create(path));
            // BinaryWriter writes a char array as bytes with no length prefix (a string would get
            // one), and these ASCII tags take one byte per char.
            writer.Write("RIFF".ToCharArray());
            // The RIFF size counts everything after this field: the 36 header bytes that follow
            // plus the sample data.
            writer.Write(36 + data.Length);
            writer.Write("WAVEfmt ".ToCharArray());
            writer.Write(16);
            // Format tag 1 is PCM, followed by a channel count of 1.
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(rate);
            // The byte rate is rate × 2 and the block align is 2, because each frame is a single
            // 16-bit channel.
            writer.Write(rate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write("data".ToCharArray());
            writer.Write(data.Length);
            writer.Write(data);
        }

        // ---- Rules, fed directly ----

        private static Sample At(double time, float x, float gap = 0.05f, bool grounded = true, float vx = 0f) =>
            new Sample { Time = time, X = x, PacketGap = gap, Grounded = grounded, VX = vx };

        [Fact]
        public void TeleportNeedsMoreThanItsDistanceInOneShortGapAndHoldsBackRepeatsForASecond()
        {
            // As the steps below show, a jump must exceed 30 m, a gap over 0.5 s is not judged,
            // and 0.35 comes back as the hit's weight.
            var detector = new TeleportDetector(30f, 0.5f, 0.35f);
            Assert.Null(detector.Observe(At(0.0, 0f)));             // the first sample only records
            Assert.Null(detector.Observe(At(0.1, 30f)));            // exactly the distance: no
            Assert.Null(detector.Observe(At(0.2, 70f, gap: 0.6f))); // after a long gap: not judged
            Sample warp = At(0.3, 110f);
            warp.Warping = true;
            Assert.Null(detector.Observe(warp));
            // Not warping and with the default 0.05 s gap, this jump of at least 31 m is judged
            // and gives the hit.
            Hit hit = detector.Observe(At(1.0, 141f));
            Assert.NotNull(hit);
            Assert.Equal(0.35f, hit.Weight);
            Assert.Null(detector.Observe(At(1.5, 200f)));           // within a second: held back
            // At 2.1 s, 1.1 s after the last hit, the next hit comes, and its reason counts the
            // 1.5 s jump that was held back.
            Hit next = detector.Observe(At(2.1, 260f));
            Assert.Contains("(+1 more since the last one)", next.Reason);
            detector.Reset();
            Assert.Null(detector.Observe(At(2.2, 400f)));           // after Reset: records again
        }

        [Fact]
        public void SpeedMustLastOnTheGroundAndLeavingTheGroundOrABuffStartsOver()
        {
            var detector = new SpeedDetector(18f, 2f, 0.3f);
            double t = 0;
            Hit hit = null;
            // hit ?? keeps the first non-null result, so a hit at any of the five samples would
            // fail the assertion below.
            for (int i = 0; i < 5; i++, t += 0.4) hit = hit ?? detector.Observe(At(t, 0f, vx: 25f));
            Assert.Null(hit);                                       // 1.6 s over the limit
            Assert.Null(detector.Observe(At(t, 0f, grounded: false, vx: 25f)));
            // The airborne sample restarts the count, so five more 0.4 s steps fall short again.
            for (int i = 0; i < 5; i++) Assert.Null(detector.Observe(At(t += 0.4, 0f, vx: 25f)));
            Sample buffed = At(t += 0.4, 0f, vx: 25f);
            buffed.SpeedBuffed = true;
            // A sample with SpeedBuffed set also restarts the count.
            Assert.Null(detector.Observe(buffed));
            // Gaps over 0.5 s add no time.
            for (int i = 0; i < 4; i++) Assert.Null(detector.Observe(At(t += 1.0, 0f, vx: 25f)));
            Assert.Null(detector.Observe(At(t += 0.4, 0f, vx: 18f))); // at the limit is not over it
            // Observe runs on every sample, and ?? hit keeps an earlier hit when a later call
            // returns null. This run of 0.45 s steps is the first in the test with nothing
            // breaking it that lasts long enough to confirm.
            for (int i = 0; i < 5; i++) hit = detector.Observe(At(t += 0.45, 0f, vx: 25f)) ?? hit;
            Assert.NotNull(hit);
            Assert.Contains("ran 25 m/s on the ground", hit.Reason);
        }

        [Fact]
        public void HungerFlagsOnlyAfterAFullWindowWithoutARiseInARun()
        {
            // As traced below, the first argument is a 480 s window and the second is the smallest
            // hunger rise that counts.
            var detector = new HungerDetector(480f, 0.005f, 0.5f);
            Sample s = new Sample { InRun = true, Hunger = 0.2f };
            Assert.Null(detector.Observe(With(s, 0, 0.2f)));
            Assert.Null(detector.Observe(With(s, 479, 0.203f)));    // a rise below 0.005 does not restart
            // After 480 s with no counted rise, the window is full and a hit comes.
            Assert.NotNull(detector.Observe(With(s, 480, 0.203f)));
            // 0.21 is 0.007 above the 0.203 of the last samples, over 0.005, so the window starts
            // over at 500.
            Assert.Null(detector.Observe(With(s, 500, 0.21f)));     // a real rise restarts the window
            Assert.Null(detector.Observe(With(s, 979, 0.21f)));
            Sample blocked = With(s, 980, 0.21f);
            blocked.HungerBlocked = true;
            Assert.Null(detector.Observe(blocked));
            Assert.Null(detector.Observe(With(s, 1000, 0.21f)));    // blocked time does not count
            Assert.Null(detector.Observe(With(s, 1470, 0.21f)));
            // Had the 20 s blocked gap only been left out, the window from 500 would have filled
            // at 1000. The hit comes instead at 1480, 480 s after the first unblocked sample at
            // 1000, so the blocked sample starts the window over.
            Assert.NotNull(detector.Observe(With(s, 1480, 0.21f)));
        }

        private static Sample With(Sample s, double time, float hunger)
        {
            // Only Time and Hunger change, so InRun stays true from the template at the top of the
            // test.
            s.Time = time;
            s.Hunger = hunger;
            return s;
        }

        [Fact]
        public void VoiceTapCutsBuffersIntoTwentyMillisecondBlocksAcrossBufferEdges()
        {
            // At 48000 Hz a 20 ms block is 960 frames.
            EngineLoop.SetOutputSampleRate(48000);
            var go = new GameObject("voice");
            VoiceTap tap = go.AddComponent<VoiceTap>();
            // Inactive: nothing is captured.
            EngineLoop.PlayAudio(go, Enumerable.Repeat(0.5f, 2048).ToArray(), 2);
            Assert.True(tap.Blocks.IsEmpty);
            tap.Active = true;
            // Stereo buffers of 256 frames: three make 768 frames, short of one 960-frame block.
            float[] loud = Enumerable.Repeat(1f, 512).ToArray();
            for (int i = 0; i < 3; i++) EngineLoop.PlayAudio(go, loud, 2);
            Assert.True(tap.Blocks.IsEmpty);
            EngineLoop.PlayAudio(go, loud, 2);                      // 1024 frames: one block, 64 wait
            Assert.Single(tap.Blocks);
            tap.Blocks.TryDequeue(out VoiceBlock first);
            // Samples of 1.0 clip everywhere and sit at full scale, which is 0 dB.
            Assert.Equal(1f, first.ClipFraction);
            Assert.Equal(0f, first.Db, 2);
            // A quiet tone (one channel silent, one at 0.01): mono 0.005, below the active level.
            float[] quiet = Enumerable.Range(0, 1920 * 2).Select(i => i % 2 == 0 ? 0.01f : 0f).ToArray();
            EngineLoop.PlayAudio(go, quiet, 2);
            VoiceBlock[] blocks = tap.Blocks.ToArray();
            Assert.Equal(2, blocks.Length);                         // 64 + 1920 frames: two more blocks
            // Blocks are 960 / 48000 = 0.02 s apart, timed on from the first block.
            Assert.Equal(first.Time + 0.02, blocks[0].Time, 6);
            Assert.Equal(first.Time + 0.04, blocks[1].Time, 6);
            // blocks[0] holds the 64 leftover loud frames plus 896 quiet ones, so only blocks[1],
            // which is all quiet, is checked for level and clipping.
            Assert.False(blocks[1].Active);
            Assert.Equal(0f, blocks[1].ClipFraction);
        }

        [Fact]
        public void CatalogSightingsCooldownsAndPointBands()
        {
            Assert.Equal(1, ExtraDetectorCatalog.SightingsNeeded("Teleport"));
            Assert.Equal(2, ExtraDetectorCatalog.SightingsNeeded("DefyGravity"));   // strong, but listed
            Assert.Equal(2, ExtraDetectorCatalog.SightingsNeeded("Speed"));
            Assert.Equal(5.0, ExtraDetectorCatalog.CooldownSeconds("Noclip"));
            Assert.Equal(20.0, ExtraDetectorCatalog.CooldownSeconds("Hunger"));
            Assert.Equal(5, ExtraDetectorCatalog.Points(0.35f));
            Assert.Equal(15, ExtraDetectorCatalog.Points(0.375f));
            // A weight below every band, here -1, still earns the lowest 5 points.
            Assert.Equal(5, ExtraDetectorCatalog.Points(-1f));
            Assert.Equal(10, ExtraDetectorCatalog.PointsFor("ColdHeat", 0.4f));     // capped
            // Landing keeps the 15 points of a 0.4 weight, so the 10-point cap belongs to ColdHeat
            // and not to the weight.
            Assert.Equal(15, ExtraDetectorCatalog.PointsFor("Landing", 0.4f));
        }
    }
}
