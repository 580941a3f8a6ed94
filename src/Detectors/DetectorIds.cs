/*
 * Gives each detector a fixed string identifier and maps identifiers to the display text, strength
 * rank and family used elsewhere. All lists the 34 constants in declaration order. The three
 * lookup methods switch on those same constants and fall back for anything unlisted: DisplayName
 * returns the identifier itself, Reliability returns "Weak" and Family returns "network". Adding a
 * detector means a new constant, an entry in All, and a case in each switch where the fallback
 * would be wrong for it.
 */
namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Stable detector names.
    /// </summary>
    public static class DetectorIds
    {
        /// <summary>
        /// Each value is the same text as its constant's name. The values are also case labels in
        /// every switch below, so two constants with equal text would stop the class compiling.
        /// NetRules and ForceSpamDetector build hits with literal strings equal to these values, so
        /// changing a value means changing those literals too.
        /// </summary>
        public const string Puppeteer       = "Puppeteer";
        public const string ForceSpam       = "ForceSpam";
        public const string ForeignRevive   = "ForeignRevive";
        public const string SelfWarp        = "SelfWarp";
        public const string ItemSpawn       = "ItemSpawn";
        public const string Flight          = "Flight";
        public const string Noclip          = "Noclip";
        public const string Stamina         = "Stamina";
        public const string Teleport        = "Teleport";
        public const string Hunger          = "Hunger";
        public const string Speed           = "Speed";
        public const string Landing         = "Landing";
        public const string Replay          = "Replay";
        public const string Earrape         = "Earrape";
        public const string NotSpeech       = "NotSpeech";
        public const string Nonstop         = "Nonstop";
        public const string HostKick        = "HostKick";
        public const string HostTimer       = "HostTimer";
        public const string ColdHeat        = "ColdHeat";
        public const string SuperJump       = "SuperJump";
        public const string SpawnRequest    = "SpawnRequest";
        public const string ImpossibleItem  = "ImpossibleItem";
        public const string OutOfBiome      = "OutOfBiome";
        public const string UnnaturalItem   = "UnnaturalItem";
        public const string ItemFlood       = "ItemFlood";
        public const string ForcedMute      = "ForcedMute";
        public const string ForceWin        = "ForceWin";
        public const string Fling           = "Fling";
        public const string IgnoredKick     = "IgnoredKick";
        public const string HugeForce       = "HugeForce";
        public const string GroundedInAir   = "GroundedInAir";
        public const string DefyGravity     = "DefyGravity";
        public const string VoidPosition    = "VoidPosition";
        public const string HostOnlySpawn   = "HostOnlySpawn";

        /// <summary>
        /// Every identifier known to the observer, in a stable order.
        /// </summary>
        public static readonly string[] All =
        {
            Puppeteer, ForceSpam, ForeignRevive, SelfWarp, ItemSpawn, Flight, Noclip,
            Stamina, Teleport, Hunger, Speed, Landing, Replay, Earrape, NotSpeech,
            Nonstop, HostKick, HostTimer, ColdHeat, SuperJump, SpawnRequest,
            ImpossibleItem, OutOfBiome, UnnaturalItem, ItemFlood, ForcedMute,
            ForceWin, Fling, IgnoredKick, HugeForce, GroundedInAir, DefyGravity,
            VoidPosition, HostOnlySpawn
        };

        /// <summary>
        /// The words the log is written with.
        /// </summary>
        public static string DisplayName(string id)
        {
            // A string switch compares ordinally, so an id with different letter case misses every
            // case. That id, or any unknown one, falls to the default and comes back unchanged,
            // and a null id comes back as null.
            switch (id)
            {
                // Some display names match their identifier, such as Puppeteer or Flight. They are
                // still spelled out so every constant has an explicit case.
                case Puppeteer:      return "Puppeteer";
                case ForceSpam:      return "Force spam";
                case ForeignRevive:  return "Foreign revive";
                case SelfWarp:       return "Self-warp";
                case ItemSpawn:      return "Item from nothing";
                case Flight:         return "Flight";
                case Noclip:         return "Noclip";
                case Stamina:        return "Endless stamina";
                case Teleport:       return "Teleport";
                case Hunger:         return "No hunger";
                case Speed:          return "Speed";
                case Landing:        return "Impossible landing";
                case Replay:         return "Replayed clip";
                case Earrape:        return "Earrape";
                case NotSpeech:      return "Not speech";
                case Nonstop:        return "Nonstop audio";
                case HostKick:       return "Kick without being host";
                case HostTimer:      return "Timer change without being host";
                case ColdHeat:       return "Immune to cold/heat";
                case SuperJump:      return "Super jump";
                case SpawnRequest:   return "Spawn request to host";
                case ImpossibleItem: return "Impossible item";
                case OutOfBiome:     return "Out-of-biome item";
                case UnnaturalItem:  return "Unnatural item";
                case ItemFlood:      return "Item flood";
                case ForcedMute:     return "Forced mute";
                case ForceWin:       return "Forced run end";
                case Fling:          return "Fling";
                case IgnoredKick:    return "Ignored a kick";
                case HugeForce:      return "Impossible push";
                case GroundedInAir:  return "Walking on air";
                case DefyGravity:    return "Defying gravity";
                case VoidPosition:   return "Below the map";
                case HostOnlySpawn:  return "Host-only object";
                default:             return id;
            }
        }

        /// <summary>
        /// How strong a trace each detector is on its own.
        /// </summary>
        public static string Reliability(string id)
        {
            // Six identifiers rank as Proof, sixteen as Strong and six as Medium. The other six
            // constants (Hunger, Speed, Landing, NotSpeech, Nonstop, SuperJump) fall through to
            // Weak along with any unknown id.
            switch (id)
            {
                case Puppeteer:
                case HostKick:
                case ForceWin:
                case ForcedMute:
                case IgnoredKick:
                case ImpossibleItem:
                    // Puppeteer, HostKick and ForceWin are the hits NetRules builds with weight
                    // 1.0 and its proof flag set, so their rank here agrees with that flag.
                    return "Proof";
                case HostTimer:
                case ItemFlood:
                case HugeForce:
                case ForceSpam:
                case SelfWarp:
                case Teleport:
                case OutOfBiome:
                case DefyGravity:
                case GroundedInAir:
                case UnnaturalItem:
                case VoidPosition:
                case HostOnlySpawn:
                case Noclip:
                case Replay:
                case SpawnRequest:
                case Fling:
                    return "Strong";
                case ItemSpawn:
                case ColdHeat:
                case ForeignRevive:
                case Flight:
                case Earrape:
                case Stamina:
                    return "Medium";
                default:
                    // A misspelled identifier, or a new one not added to this switch, is ranked
                    // Weak without any error.
                    return "Weak";
            }
        }

        /// <summary>
        /// The family a detector's traces belong to.
        /// </summary>
        public static string Family(string id)
        {
            // The seven item identifiers form the largest group, while GroundedInAir and Fling
            // each form a family of their own.
            switch (id)
            {
                case Flight:
                case SuperJump:
                case Landing:
                case DefyGravity:
                    return "airborne";
                case Noclip:
                case Teleport:
                case Speed:
                case VoidPosition:
                    return "position";
                case Hunger:
                case Stamina:
                case ColdHeat:
                    return "survival";
                case Replay:
                case NotSpeech:
                case Nonstop:
                case Earrape:
                    return "voice";
                case ItemFlood:
                case ItemSpawn:
                case UnnaturalItem:
                case SpawnRequest:
                case ImpossibleItem:
                case OutOfBiome:
                case HostOnlySpawn:
                    return "items";
                case GroundedInAir:
                    return "animation";
                case Fling:
                    return "fling";
                default:
                    // Ten constants have no case and land here: Puppeteer, ForceSpam,
                    // ForeignRevive, SelfWarp, HostKick, HostTimer, ForcedMute, ForceWin,
                    // IgnoredKick and HugeForce.
                    return "network";
            }
        }
    }
}
