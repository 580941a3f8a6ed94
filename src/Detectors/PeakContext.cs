/*
 * The game context the detectors ask about: is a run under way, is a scout down, carried, hauled,
 * hanging or buffed, is there a bouncer or a cannon nearby, does a field or the scout's other
 * status explain why cold or heat does not rise, and how much solid lies between two positions.
 * Like GameSampler it reads the game by member name through GameFields, so a member missing from
 * the running build simply answers "no". Scene objects (bouncers, cannons, status fields) are
 * found by type and member name and cached for one frame, since the questions come once per
 * movement packet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BadScoutWatcher.Detectors
{
    /// <summary>
    /// Answers the detectors' questions about the game's state. Every answer tolerates missing game
    /// members: a missing field, property or type reads as "no", and any exception does too.
    /// </summary>
    internal static class PeakContext
    {
        private const int StatusHunger = 1;
        private const int StatusCold = 2;
        private const int StatusHot = 8;

        /// <summary>
        /// Statuses below this are treated as zero, so a trace of heat does not count as warmth.
        /// </summary>
        private const float StatusTrace = 0.01f;

        /// <summary>
        /// The solid check runs this far above the given positions, at the middle of the body, so a
        /// segment along the floor the scout stands on never counts the floor itself.
        /// </summary>
        private const float BodyLift = 1f;

        /// <summary>Each solid probe keeps at most this many hits and drops the rest.</summary>
        private static readonly RaycastHit[] ForwardHits = new RaycastHit[32];
        private static readonly RaycastHit[] BackwardHits = new RaycastHit[32];

        /// <summary>
        /// Scene objects of interest, refreshed at most once per frame. Frame and time must both
        /// match for the cache to be reused.
        /// </summary>
        private static readonly List<Component> Bouncers = new List<Component>();
        private static readonly List<Component> Cannons = new List<Component>();
        private static readonly List<Component> StatusFields = new List<Component>();
        private static int sceneFrame = -1;
        private static float sceneTime = float.NaN;

        /// <summary>Kind of each scanned type: 0 none, 1 bouncer, 2 cannon, 3 status field.</summary>
        private static readonly Dictionary<Type, int> KindByType = new Dictionary<Type, int>();

        private static readonly Dictionary<Type, MethodInfo> AfflictionTypeMethods = new Dictionary<Type, MethodInfo>();

        /// <summary>
        /// True while a climb is under way: the game's RunManager reports a started run and the
        /// local scout is not in the airport. A missing RunManager, instance or field means no run.
        /// </summary>
        public static bool InRun()
        {
            try
            {
                object run = StaticMember("RunManager", "Instance");
                if (!GameFields.Alive(run) || !GameFields.Bool(run, "runStarted"))
                    return false;

                Character local = Character.localCharacter;
                return !GameFields.Alive(local) || !GameFields.Bool(local, "inAirport");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True while another scout pulls this one: a rescue hook held by someone else is pulling
        /// it, or another scout carries or holds it.
        /// </summary>
        public static bool BeingHauled(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                foreach (Character other in Character.AllCharacters)
                {
                    if (!GameFields.Alive(other) || other == character)
                        continue;

                    object otherData = other.data;
                    if (Same(GameFields.Get(otherData, "carriedPlayer"), character) || Same(GameFields.Get(otherData, "grabbedPlayer"), character))
                        return true;

                    // A hook counts only while it is pulling; a missing isPulling flag reads as
                    // pulling, since the target link alone already names the hauled scout.
                    object item = GameFields.Get(otherData, "currentItem");
                    if (GameFields.Alive(item) && Same(GameFields.Get(item, "pulledCharacter"), character) && GameFields.Bool(item, "isPulling", true))
                        return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// True when the scout is dead, passed out, carried by another scout or creature, or
        /// sitting on someone's back.
        /// </summary>
        public static bool IsDownOrCarried(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                object data = character.data;
                if (GameFields.Bool(data, "dead") || GameFields.Bool(data, "_dead") ||
                    GameFields.Bool(data, "passedOut") || GameFields.Bool(data, "fullyPassedOut") ||
                    GameFields.Bool(data, "isCarried") ||
                    GameFields.Has(data, "carrier") || GameFields.Has(data, "carrierCondor"))
                    return true;

                foreach (Character other in Character.AllCharacters)
                {
                    if (GameFields.Alive(other) && other != character && Same(GameFields.Get(other.data, "carriedPlayer"), character))
                        return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// True when the scout has a reason to be off the ground that is not flying: climbing or
        /// hanging, balloons, a parachute, low or no gravity, a gliding or flying item, a cannon
        /// launch, or a floating effect.
        /// </summary>
        public static bool FlightExempt(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                object data = character.data;
                if (Hanging(character) ||
                    GameFields.Bool(data, "isClimbingAnything") ||
                    GameFields.Bool(data, "hasParachute") ||
                    GameFields.Bool(data, "launchedByCannon") ||
                    GameFields.Float(data, "timeInAntigrav") > 0f ||
                    GameFields.Float(data, "lowGravAmount") > 0.001f)
                    return true;

                object balloons = GameFields.Get(GameFields.Get(character, "refs"), "balloons");
                if (GameFields.Float(balloons, "currentBalloonCount") > 0f || GameFields.Bool(balloons, "_isParachuteOpen"))
                    return true;

                object item = GameFields.Get(data, "currentItem");
                if (GameFields.Bool(item, "gliderHold") || ItemLabelHas(item, "jetpack", "parasol", "glider", "balloon", "rocket"))
                    return true;

                return HasAffliction(character, "Gravity", "Float", "Wind");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when a higher jump than a standing one is legitimate: a jump effect or low gravity
        /// is active, or the scout leaps off a wall, rope or handhold.
        /// </summary>
        public static bool JumpExempt(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                object data = character.data;
                if (Hanging(character) || GameFields.Bool(data, "isClimbingAnything"))
                    return true;

                return HasAffliction(character, "Jump", "Gravity", "Float");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when a long fall may end unhurt: the scout is invincible, slowed by a parachute,
        /// balloons, low gravity or a floating effect, holds a glider, or came down on a bouncer or
        /// bounced within the last 3 s.
        /// </summary>
        public static bool LandingExempt(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                object data = character.data;
                if (GameFields.Bool(data, "isInvincible") || GameFields.Bool(data, "hasParachute") ||
                    GameFields.Float(data, "lowGravAmount") > 0.001f || GameFields.Float(data, "timeInAntigrav") > 0f)
                    return true;

                // The -999 default puts a missing bounce time far in the past.
                if (Time.time - GameFields.Float(data, "lastBouncedTime", -999f) < 3f)
                    return true;

                object balloons = GameFields.Get(GameFields.Get(character, "refs"), "balloons");
                if (GameFields.Float(balloons, "currentBalloonCount") > 0f || GameFields.Bool(balloons, "_isParachuteOpen"))
                    return true;

                object item = GameFields.Get(data, "currentItem");
                if (GameFields.Bool(item, "gliderHold") || ItemLabelHas(item, "parasol", "glider", "balloon"))
                    return true;

                return HasAffliction(character, "Gravity", "Float") || NearBouncer(character.Center, 3f);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True while the scout hangs on something: climbing a wall, rope or vine, holding a
        /// handle, or dangling from another scout's hand.
        /// </summary>
        public static bool Hanging(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                object data = character.data;
                return GameFields.Bool(data, "isClimbing") ||
                    GameFields.Bool(data, "isRopeClimbing") ||
                    GameFields.Bool(data, "isVineClimbing") ||
                    GameFields.Has(data, "currentClimbHandle") ||
                    GameFields.Has(data, "grabbingPlayer");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when hunger cannot rise: the scout cannot get hungry, is invincible, is in the
        /// airport, or its hunger is already full.
        /// </summary>
        public static bool HungerBlocked(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                object afflictions = Afflictions(character);
                // A missing canGetHungry field reads as "can get hungry".
                return !GameFields.Bool(afflictions, "canGetHungry", true) ||
                    GameFields.Bool(character.data, "isInvincible") ||
                    GameFields.Bool(character, "inAirport") ||
                    Status(afflictions, StatusHunger) >= 0.999f;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when an effect keeps stamina up: a stamina or energy effect, or invincibility.
        /// </summary>
        public static bool StaminaBuffed(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                return GameFields.Bool(character.data, "isInvincible") || HasAffliction(character, "Stamina", "Energy");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when something other than running moves the scout fast: a speed or wind effect, a
        /// flying item, or being carried.
        /// </summary>
        public static bool SpeedBuffed(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                object data = character.data;
                if (GameFields.Bool(data, "isCarried") || GameFields.Has(data, "carrier"))
                    return true;

                object item = GameFields.Get(data, "currentItem");
                return ItemLabelHas(item, "jetpack", "rocket") || HasAffliction(character, "Speed", "Wind");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when the scout holds a rescue hook: an item whose type is a rescue hook or which
        /// can pull another scout.
        /// </summary>
        public static bool HoldingRescueHook(Character character)
        {
            try
            {
                if (!GameFields.Alive(character))
                    return false;

                object item = GameFields.Get(character.data, "currentItem");
                if (!GameFields.Alive(item))
                    return false;

                return item.GetType().Name.IndexOf("RescueHook", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    item.GetType().GetField("pulledCharacter", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when the scout stands in a field that takes cold away, such as the warmth around a
        /// fire: an active status field for cold with a negative rate whose radius covers it.
        /// </summary>
        public static bool InColdRemovingField(Character character)
        {
            try
            {
                return GameFields.Alive(character) && InRemovingField(character.transform.position, StatusCold);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when a bouncer lies within radius of the point.
        /// </summary>
        public static bool NearBouncer(Vector3 position, float radius)
        {
            try
            {
                RefreshScene();
                return AnyWithin(Bouncers, position, radius);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when a cannon lies within radius of the point.
        /// </summary>
        public static bool NearCannon(Vector3 position, float radius)
        {
            try
            {
                RefreshScene();
                return AnyWithin(Cannons, position, radius);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// How many metres of solid (colliders in mask, not triggers, not characters) the straight
        /// path between two positions passes through, measured at the middle of the body. A ray is
        /// cast each way: for every collider, the path inside it runs from where the forward ray
        /// enters it to where the backward ray enters it. A collider only the forward ray meets
        /// holds the end point, so it counts up to the end; one only the backward ray meets holds the
        /// start point. Overlapping colliders can add up, so the result is capped at the path length.
        /// </summary>
        public static float SolidThickness(Vector3 from, Vector3 to, int mask)
        {
            try
            {
                Vector3 start = new Vector3(from.x, from.y + BodyLift, from.z);
                Vector3 end = new Vector3(to.x, to.y + BodyLift, to.z);
                Vector3 delta = end - start;
                float length = delta.magnitude;
                if (length < 0.01f)
                    return 0f;

                Vector3 forward = new Vector3(delta.x / length, delta.y / length, delta.z / length);
                Vector3 backward = new Vector3(-forward.x, -forward.y, -forward.z);
                int ahead = Physics.RaycastNonAlloc(start, forward, ForwardHits, length, mask, QueryTriggerInteraction.Ignore);
                int behind = Physics.RaycastNonAlloc(end, backward, BackwardHits, length, mask, QueryTriggerInteraction.Ignore);

                float total = 0f;
                for (int i = 0; i < ahead; i++)
                {
                    Collider solid = ForwardHits[i].collider;
                    if (!IsSolid(solid))
                        continue;

                    float exit = length;
                    for (int j = 0; j < behind; j++)
                    {
                        if (BackwardHits[j].collider == solid)
                        {
                            exit = length - BackwardHits[j].distance;
                            break;
                        }
                    }
                    total += Mathf.Max(0f, exit - ForwardHits[i].distance);
                }

                for (int j = 0; j < behind; j++)
                {
                    Collider solid = BackwardHits[j].collider;
                    if (!IsSolid(solid))
                        continue;

                    bool seenAhead = false;
                    for (int i = 0; i < ahead && !seenAhead; i++)
                        seenAhead = ForwardHits[i].collider == solid;
                    if (!seenAhead)
                        total += Mathf.Max(0f, length - BackwardHits[j].distance);
                }

                return Mathf.Min(total, length);
            }
            catch
            {
                return 0f;
            }
        }

        /// <summary>
        /// True when cold legitimately does not rise: the scout is warm (heat above a trace, since
        /// heat and cold do not build up together), stands in a cold-removing field, is invincible,
        /// has a warming effect, or holds a heat source.
        /// </summary>
        public static bool ColdProtected(Character character, float heat)
        {
            try
            {
                if (heat > StatusTrace)
                    return true;
                if (!GameFields.Alive(character))
                    return false;

                return InColdRemovingField(character) ||
                    GameFields.Bool(character.data, "isInvincible") ||
                    HasAffliction(character, "Warm") ||
                    ItemLabelHas(GameFields.Get(character.data, "currentItem"), "torch", "lantern", "heater", "fire");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when heat legitimately does not rise: the scout is cold (cold above a trace),
        /// stands in a heat-removing field, is invincible, has a cooling effect, or holds shade.
        /// </summary>
        public static bool HeatProtected(Character character, float cold)
        {
            try
            {
                if (cold > StatusTrace)
                    return true;
                if (!GameFields.Alive(character))
                    return false;

                return InRemovingField(character.transform.position, StatusHot) ||
                    GameFields.Bool(character.data, "isInvincible") ||
                    HasAffliction(character, "Cool", "Chill") ||
                    ItemLabelHas(GameFields.Get(character.data, "currentItem"), "parasol", "umbrella", "fan");
            }
            catch
            {
                return false;
            }
        }

        // ---- Helpers ----

        /// <summary>
        /// Reads a static property or field of a game type by name, the property first. The type is
        /// looked up in the assembly that holds Character; a missing type or member gives null.
        /// </summary>
        private static object StaticMember(string typeName, string member)
        {
            Type type = typeof(Character).Assembly.GetType(typeName);
            if (type == null)
                return null;

            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            PropertyInfo property = type.GetProperty(member, flags);
            if (property != null && property.GetIndexParameters().Length == 0)
                return property.GetValue(null);
            return type.GetField(member, flags)?.GetValue(null);
        }

        /// <summary>
        /// Compares a read value with a character by reference, so a destroyed object still matches
        /// itself but never a live one.
        /// </summary>
        private static bool Same(object value, Character character)
        {
            return value != null && ReferenceEquals(value, character) && GameFields.Alive(value);
        }

        private static object Afflictions(Character character)
        {
            return GameFields.Get(GameFields.Get(character, "refs"), "afflictions");
        }

        /// <summary>
        /// Reads one status through GetCurrentStatus, the same way GameSampler does. Any failure
        /// reads as 0.
        /// </summary>
        private static float Status(object afflictions, int index)
        {
            return GameSampler.ReadStatus(afflictions, index);
        }

        /// <summary>
        /// True when one of the scout's afflictions names one of the words (case-insensitive). The
        /// name comes from GetAfflictionType(), or the affliction's class name when that is missing.
        /// </summary>
        private static bool HasAffliction(Character character, params string[] words)
        {
            if (!(GameFields.Get(Afflictions(character), "afflictionList") is IEnumerable list))
                return false;

            foreach (object affliction in list)
            {
                if (affliction == null)
                    continue;

                Type type = affliction.GetType();
                if (!AfflictionTypeMethods.TryGetValue(type, out MethodInfo method))
                {
                    method = type.GetMethod("GetAfflictionType", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    AfflictionTypeMethods[type] = method;
                }

                string kind = (method != null ? method.Invoke(affliction, null)?.ToString() : null) ?? type.Name;
                foreach (string word in words)
                {
                    if (kind.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the item's type name or object name contains one of the lower-case words. A
        /// missing or destroyed item gives false.
        /// </summary>
        private static bool ItemLabelHas(object item, params string[] words)
        {
            if (!GameFields.Alive(item))
                return false;

            string label = (item.GetType().Name + " " + ((item as UnityEngine.Object)?.name ?? string.Empty)).ToLowerInvariant();
            foreach (string word in words)
            {
                if (label.Contains(word))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A collider counts as solid unless it is missing or belongs to a character.
        /// </summary>
        private static bool IsSolid(Collider collider)
        {
            return collider != null && collider.GetComponentInParent<Character>() == null;
        }

        /// <summary>
        /// True when an active status field for this status, with a negative rate, covers the
        /// point. A field is any scene behaviour with statusType, amountPerSecond and radius.
        /// </summary>
        private static bool InRemovingField(Vector3 position, int status)
        {
            RefreshScene();
            foreach (Component field in StatusFields)
            {
                if (!GameFields.Alive(field) || !field.gameObject.activeInHierarchy)
                    continue;

                object type = GameFields.Get(field, "statusType");
                if (type == null || Convert.ToInt32(type) != status || GameFields.Float(field, "amountPerSecond") >= 0f)
                    continue;

                float radius = GameFields.Float(field, "radius");
                if ((field.transform.position - position).sqrMagnitude <= radius * radius)
                    return true;
            }

            return false;
        }

        private static bool AnyWithin(List<Component> objects, Vector3 position, float radius)
        {
            foreach (Component component in objects)
            {
                if (GameFields.Alive(component) && component.gameObject.activeInHierarchy &&
                    (component.transform.position - position).sqrMagnitude <= radius * radius)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sorts the scene's behaviours into bouncers (type name with "Bounce" or "Trampoline"),
        /// cannons (type name with "Cannon") and status fields (statusType, amountPerSecond and
        /// radius members). Runs at most once per frame.
        /// </summary>
        private static void RefreshScene()
        {
            int frame = Time.frameCount;
            float time = Time.time;
            if (frame == sceneFrame && time == sceneTime)
                return;

            sceneFrame = frame;
            sceneTime = time;
            Bouncers.Clear();
            Cannons.Clear();
            StatusFields.Clear();

            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None))
            {
                if (!GameFields.Alive(behaviour))
                    continue;

                switch (KindOf(behaviour.GetType()))
                {
                    case 1: Bouncers.Add(behaviour); break;
                    case 2: Cannons.Add(behaviour); break;
                    case 3: StatusFields.Add(behaviour); break;
                }
            }
        }

        private static int KindOf(Type type)
        {
            if (KindByType.TryGetValue(type, out int kind))
                return kind;

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            string name = type.Name;
            if (name.IndexOf("Bounce", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Trampoline", StringComparison.OrdinalIgnoreCase) >= 0)
                kind = 1;
            else if (name.IndexOf("Cannon", StringComparison.OrdinalIgnoreCase) >= 0)
                kind = 2;
            else if (type.GetField("statusType", flags) != null && type.GetField("amountPerSecond", flags) != null && type.GetField("radius", flags) != null)
                kind = 3;
            else
                kind = 0;

            KindByType[type] = kind;
            return kind;
        }
    }
}
