/*
 * Maps detector id strings to the settings the rest of the plugin reads: an on-by-default flag,
 * checkbox text, sightings needed, cooldown, severity label, default weight, points and category
 * flags. Several lookups defer to DetectorIds.Reliability, so a detector's reliability class
 * drives its sightings, cooldown and severity unless an explicit rule comes first. PointsFor
 * scales a hit by the configured weight divided by DefaultWeight. That ratio is 1 only when the
 * configured weight matches the value listed here.
 */
namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Per-detector defaults, wording, thresholds and weights.
    /// </summary>
    internal static class ExtraDetectorCatalog
    {
        /// <summary>Every detector is on by default.</summary>
        public static bool DefaultOn(string id)
        {
            // The id is ignored, so the result is true for any string.
            return true;
        }

        /// <summary>The wording next to the checkbox the detector's switch is drawn with.</summary>
        public static string Describe(string id)
        {
            switch (id)
            {
                case "Teleport":
                    return "Moved a huge distance in a single update.";
                case "Fling":
                    return "Jittered back and forth across large distances (fling cheat).";
                case "GroundedInAir":
                    return "Game reports 'on the ground' while high above any floor.";
                case "DefyGravity":
                    return "Kept rising or floated in the air instead of falling.";
                case "ForceSpam":
                    return "Rapidly shoved another player many times.";
                case "Replay":
                    return "Played the same voice clip again (soundboard / replay).";
                case "Earrape":
                    return "Blasted clipping-loud audio over voice chat.";
                case "Speed":
                    return "Ran faster than possible on the ground.";
                case "SuperJump":
                    return "Jumped far higher than a normal jump from flat ground.";
                case "Flight":
                    return "Stayed airborne without falling (overlaps Airborne).";
                case "Landing":
                    return "Survived a very long fall unhurt (overlaps Landing check).";
                case "Stamina":
                    return "Stamina never dropped while sprinting or climbing.";
                case "Hunger":
                    return "Hunger never rose for several minutes.";
                case "ColdHeat":
                    return "Cold/heat never rose while nearby scouts were freezing/overheating.";
                case "Noclip":
                    return "Moved through solid terrain (experimental).";
                case "NotSpeech":
                    return "Voice chat audio with no speech rhythm.";
                case "Nonstop":
                    return "Microphone never paused.";
                case "VoidPosition":
                    return "Their position stays far below the map (hidden in the void, an invisibility cheat). Not flagged if they were warped there.";
                case "HostOnlySpawn":
                    return "Created an object only the host may create (ghost ball or petrified scout).";
                case "Puppeteer":
                    return "Controlled another scout: made them die, pass out, turn to stone, stick or teleport.";
                case "ForcedMute":
                    return "Disabled: the game now sends the block-state command itself, so it is only logged.";
                case "ForceWin":
                    return "Sent the developer command that ends the run and deletes saves.";
                case "HostKick":
                    return "Tried to kick a player without being the host.";
                case "HostTimer":
                    return "Changed the run timer or the time of day without being the host.";
                case "HugeForce":
                    return "Shoved or knocked down another scout with a force the game never uses.";
                case "SelfWarp":
                    return "Teleported themselves with no warp item, checkpoint or level change.";
                case "SpawnRequest":
                    return "Asked the host to spawn an item in their hand that the game would not.";
                default:
                    // Any id not listed above, including an unknown one, falls back to the display
                    // name from DetectorIds.
                    return DetectorIds.DisplayName(id);
            }
        }

        /// <summary>Separate sightings needed before a finding is logged.</summary>
        public static int SightingsNeeded(string id)
        {
            // These six are fixed at two sightings before the reliability lookup runs, so a Strong
            // or Proof class cannot lower them to one.
            if (id == "DefyGravity" || id == "GroundedInAir" || id == "Replay" || id == "SelfWarp" || id == "SpawnRequest" || id == "HostTimer") return 2;
            // Strong and proof checks confirm on one sighting; the rest need two.
            string rel = DetectorIds.Reliability(id);
            if (rel == "Strong" || rel == "Proof") return 1;
            return 2;
        }

        /// <summary>Seconds between two reports of the same detector.</summary>
        public static double CooldownSeconds(string id)
        {
            string rel = DetectorIds.Reliability(id);
            // Any other reliability, including an unknown id's, gets the longer 20 s.
            return (rel == "Strong" || rel == "Proof") ? 5.0 : 20.0;
        }

        /// <summary>Proof / Strong / Medium / weak check: the severity label used in UI and logs.</summary>
        public static string Severity(string id)
        {
            switch (DetectorIds.Reliability(id))
            {
                case "Proof":
                case "Strong":
                    return "High risk";
                case "Medium":
                    return "Medium risk";
                // Any reliability string besides the three named, including an unrecognised one,
                // maps to Low risk.
                default:
                    return "Low risk";
            }
        }

        /// <summary>The weight a detector's own Hit carries unless the player has changed its weight.</summary>
        public static float DefaultWeight(string id)
        {
            switch (id)
            {
                case "Puppeteer":
                case "HostKick":
                case "ForcedMute":
                case "ForceWin":
                    return 1.00f;
                case "ForceSpam":
                case "SelfWarp":
                case "Stamina":
                case "Hunger":
                case "Replay":
                case "DefyGravity":
                    return 0.50f;
                case "Flight":
                    return 0.15f;
                case "Noclip":
                case "Earrape":
                case "NotSpeech":
                case "Speed":
                    return 0.30f;
                case "Teleport":
                    return 0.35f;
                case "Landing":
                case "ColdHeat":
                    return 0.40f;
                case "Nonstop":
                    return 0.25f;
                case "SuperJump":
                    return 0.25f;
                case "HostTimer":
                case "SpawnRequest":
                case "Fling":
                case "GroundedInAir":
                    return 0.60f;
                case "HugeForce":
                    return 0.70f;
                case "HostOnlySpawn":
                    return 0.70f;
                case "VoidPosition":
                    return 0.60f;
                // Unlisted ids get 0.50, the same as the middle group.
                default:
                    return 0.50f;
            }
        }

        /// <summary>
        /// Points for a hit: its own weight scaled by the player's override relative to the default
        /// weight, then mapped onto the award bands.
        /// </summary>
        public static int PointsFor(string id, float hitWeight)
        {
            float scale = 1f;
            BepInEx.Configuration.ConfigEntry<float> entry;
            // With no config entry for the id, or a null one, the scale stays 1 and the hit's own
            // weight is used unchanged.
            if (BadScoutWatcherPlugin.ConfigDetectorWeights.TryGetValue(id, out entry) && entry != null)
            {
                float def = DefaultWeight(id);
                // Example: Speed defaults to 0.30, and a configured 0.60 gives a scale of 2, so a
                // 0.30 hit counts as 0.60. A default of zero or below skips the division and
                // leaves the scale at 1.
                if (def > 0f) scale = entry.Value / def;
            }
            // Continuing the example, 0.60 × 4 = 2.4, which rounds to band 2 and earns 15 points.
            // Because Points returns only 5 or 15, the cap that follows changes only a 15.
            int pts = Points(hitWeight * scale);
            // These four checks are capped at 10 points.
            if (pts == 15 && (id == "ColdHeat" || id == "Hunger" || id == "Stamina" || id == "Replay"))
                pts = 10;
            // The result is always 5, 10 or 15.
            return pts;
        }

        /// <summary>Maps a check's weight onto the two award bands: 5 points for light weights, 15 otherwise.</summary>
        public static int Points(float weight)
        {
            // The expression weight × 20 / 5 is simply weight × 4, rounded with halves away from
            // zero. Teleport's 0.35 gives 1.4, which rounds to 1. A weight of 0.40 gives 1.6,
            // which rounds to 2.
            int band = (int)System.Math.Round(weight * 20f / 5f, System.MidpointRounding.AwayFromZero);
            // The clamp matters only for the test against 1. Band 1 or below, including zero and
            // negative weights, gives 5 points, and every higher band gives 15.
            return System.Math.Max(1, System.Math.Min(3, band)) == 1 ? 5 : 15;
        }

        /// <summary>Checks driven by network messages rather than by sampled motion or voice.</summary>
        public static bool IsNetwork(string id)
        {
            // Nine ids qualify; any other string, including an unknown id, returns false.
            return id == "Puppeteer" || id == "ForcedMute" || id == "ForceWin" || id == "HostKick"
                || id == "HostTimer" || id == "HugeForce" || id == "SelfWarp" || id == "SpawnRequest"
                || id == "HostOnlySpawn";
        }

        /// <summary>Checks whose single observation counts as a full threat.</summary>
        public static bool FullThreat(string id) => IsNetwork(id) || id == "Noclip";

        /// <summary>
        /// Checks derived from the microphone rather than from a body's motion.
        /// </summary>
        public static bool IsVoice(string id)
        {
            // Four ids qualify; every other id counts as non-voice.
            return id == "Replay" || id == "Earrape" || id == "NotSpeech" || id == "Nonstop";
        }

        /// <summary>Every implemented check, in display order.</summary>
        public static readonly string[] Implemented =
        {
            "Teleport", "Fling", "GroundedInAir", "DefyGravity", "ForceSpam", "Replay", "Earrape", "Speed",
            "SuperJump", "Flight", "Landing", "Stamina", "Hunger", "ColdHeat", "Noclip",
            "NotSpeech", "Nonstop", "VoidPosition", "HostOnlySpawn", "Puppeteer", "ForcedMute", "ForceWin", "HostKick", "HostTimer", "HugeForce", "SelfWarp", "SpawnRequest"
        };
    }
}
