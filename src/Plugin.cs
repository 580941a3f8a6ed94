/*
 * Watches remote players' movement packets for suspicious motion and keeps a per-lobby log that
 * ends with a summary. A Harmony postfix on CharacterSyncer.OnDataReceived finds the sending
 * player and creates or refreshes their PlayerData in BadScoutWatcherPlugin.Players. It then
 * advances that entry's grounded, airborne, landing, climb-reference and speed state, and calls
 * plugin helpers to flag long airborne runs or sustained high speed and to trigger snapback.
 * LobbyLogger follows the current Photon room: Tick opens a session folder on entry or room change
 * and closes it on leaving. Every written line is also parsed into per-actor ResultStat tallies,
 * which EndSession turns into a verdict block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using Microsoft.Win32.SafeHandles;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace BadScoutWatcher
{
	public partial class BadScoutWatcherPlugin : BaseUnityPlugin, IInRoomCallbacks
	{
		public partial class PlayerData
		{
			private string playerName = string.Empty;

			public string RawName { get; private set; } = string.Empty;

			public string PlayerId { get; set; } = string.Empty;

			/// <summary>
			/// Stays -1 until a packet assigns it; the movement patch only accepts actor numbers
			/// above zero.
			/// </summary>
			public int ActorNumber = -1;

			public int ThreatScore = 0;

			public List<Offense> Offenses = new List<Offense>();

			public List<float> ProofTimes = new List<float>();

			public bool IsTrusted = false;

			public bool IsMuted = false;

			public float LastCheckTime = 0f;

			public float AirborneTimer = 0f;

			/// <summary>
			/// Seconds a non-grounded player has spent with almost no vertical movement near their
			/// last grounded height; at 0.75 s the packet is treated as grounded.
			/// </summary>
			public float StationaryUngroundedTimer = 0f;

			/// <summary>
			/// A value of -1 means no airborne run is in progress; the first airborne packet sets
			/// it to the current time.
			/// </summary>
			public float AirborneStartedAt = -1f;

			public bool AirborneFlagged = false;

			public float AirborneReportAt = 0f;

			public string AirborneBannerText = string.Empty;

			public float AirborneFlagHeight = -1f;

			public float FloorHeightPeak = 0f;

			public float FloorHeightNow = -1f;

			public float FloorSampledAt = -999f;

			/// <summary>
			/// NaN means no reference height yet, so the first airborne sample sets both this and
			/// ClimbPeakY.
			/// </summary>
			public float GroundRefY = float.NaN;

			public float ClimbPeakY = float.NegativeInfinity;

			public bool AirborneInjuryObserved = false;

			public float AirborneStartY = float.NaN;

			public float AirbornePeakY = float.NegativeInfinity;

			public bool HasLastGroundedPosition = false;

			public bool HasLastObservedPosition = false;

			public bool FlingAirborneSuspected = false;

			public bool AirborneSnapbackActive = false;

			public bool AirborneSnapbackApplied = false;

			public bool AirborneSnapbackWarned = false;

			/// <summary>
			/// Set to the packet time plus 1.25 s each time the three-sample average speed exceeds
			/// 28.
			/// </summary>
			public float FlingingUntil = -1f;

			public int SuspiciousFrameBuffer = 0;

			/// <summary>
			/// Holds at most three horizontal speed samples, at most one per frame, which are
			/// averaged for the fling check.
			/// </summary>
			public readonly Queue<float> RecentSpeeds = new Queue<float>();

			/// <summary>
			/// Starts at -999 so the first velocity flag is not held back by the 5 s gap between
			/// flags.
			/// </summary>
			public float LastVelocityFlagTime = -999f;

			public bool HasLastFramePosition = false;

			public float LastAirborneFlagTime = -999f;

			public float LandingPeakY = float.NegativeInfinity;

			public float LandingGroundY = float.NaN;

			public bool HasLandingGroundSample = false;

			public float LandingStartedAt = -1f;

			public float LandingAirborneDuration = 0f;

			public float LandingCandidateHeight = 0f;

			public float LandingCandidatePeakY = float.NegativeInfinity;

			public float LandingCandidateLandingY = float.NaN;

			public float InjuryBeforeLanding = 0f;

			public float LandingMaxInjury = 0f;

			public bool LandingDamageObserved = false;

			public int InjuryEventCount = 0;

			public int InjuryEventsAtLandingStart = 0;

			public float LandingAt = -1f;

			/// <summary>
			/// Set by the first non-grounded packet of a fall; the landing fields are snapshotted
			/// at that moment.
			/// </summary>
			public bool IsAirborneForLanding = false;

			public bool LandingCheckPending = false;

			public bool LandingExempt = false;

			public float LastLandingFlagTime = -999f;

			public int SpawnedItemsCount = 0;

			public int DroppedItemsCount = 0;

			public bool ItemActivityObserved = false;

			public bool InventoryActivityObserved = false;

			public bool InventoryBaselineInitialized = false;

			public bool LocalMovementMonitorLogged = false;

			public readonly Queue<float> ItemSpawnTimes = new Queue<float>();

			public readonly Queue<float> ItemDropTimes = new Queue<float>();

			public readonly Dictionary<string, Queue<float>> SameItemSpawnTimes = new Dictionary<string, Queue<float>>();

			public readonly Queue<float> InventoryAddTimes = new Queue<float>();

			public readonly Queue<float> UnattributedInventoryTimes = new Queue<float>();

			public readonly Dictionary<int, float> RecentItemInstanceIds = new Dictionary<int, float>();

			public readonly Dictionary<int, float> RecentItemDropIds = new Dictionary<int, float>();

			public int InventoryAddedItemsCount = 0;

			public float LastItemFloodFlagTime = -999f;

			public float FloodDeleteUntil = -1f;

			public int FloodDeletedCount = 0;

			public readonly Queue<FloodItemRef> RecentFloodItems = new Queue<FloodItemRef>();

			public float LastItemDeleteLogTime = -999f;

			public float LastItemThresholdLogTime = -999f;

			public float LastInventoryThresholdLogTime = -999f;

			public float LastTrustedSuppressionLogTime = -999f;

			public float LastMuteRefreshTime = -999f;

			public float LastDecayTime = 0f;

			/// <summary>
			/// A value of -1 means there is no previous packet, so the first interval counts as
			/// zero seconds.
			/// </summary>
			public float LastSyncSampleTime = -1f;

			/// <summary>
			/// Frame number of the last speed sample; several packets in one frame add only one
			/// sample.
			/// </summary>
			public int LastSpeedSampleFrame = -1;

			public bool IsFlinging = false;
		}

		public struct OriginalCheck
		{
			public string Key;

			public string Name;

			public string Description;

			public int DefaultPoints;
		}
	}

	/// <summary>
	/// Runs after the game has handled each received CharacterSyncer packet, so the character's
	/// transform already holds the synced position.
	/// </summary>
	[HarmonyPatch(typeof(CharacterSyncer), "OnDataReceived")]
	public class AntiCheatMovementPatch
	{
		/// <summary>
		/// Keeps only remote, player-controlled characters whose Photon owner maps back to this
		/// same character, then updates that player's PlayerData. Any exception is caught and
		/// logged, so a detector failure does not escape into the game's packet handling.
		/// </summary>
		[HarmonyPostfix]
		public static void Postfix(CharacterSyncer __instance, CharacterSyncData __0)
		{
			bool flag = __instance == null;
			if (!flag)
			{
				try
				{
					Character component = ((Component)__instance).GetComponent<Character>();
					// Local and non-player characters are skipped; only other players' bodies are
					// checked.
					bool flag2 = component == null || component.IsLocal || !component.IsPlayerControlled;
					if (!flag2)
					{
						PhotonView photonView = ((MonoBehaviourPun)component).photonView;
						Player player = (photonView != null) ? photonView.Owner : null;
						bool flag3 = player == null || player.IsLocal || player.ActorNumber <= 0;
						if (!flag3)
						{
							// The character must be the one PlayerHandler returns for this player,
							// otherwise the packet is ignored.
							bool flag4 = PlayerHandler.GetPlayerCharacter(player) != component;
							if (!flag4)
							{
								int actorNumber = player.ActorNumber;
								float time = Time.time;
								// Falls back to "Scout #N" when there is no nickname and to "0"
								// when there is no user id.
								string text = (!string.IsNullOrEmpty(player.NickName)) ? player.NickName : string.Format("Scout #{0}", actorNumber);
								string text2 = (!string.IsNullOrEmpty(player.UserId)) ? player.UserId : "0";
								BadScoutWatcherPlugin.PlayerData playerData;
								// A missing or null entry is created with both timers set to now;
								// an existing entry has its name, id and player reset from every
								// packet.
								bool flag5 = !BadScoutWatcherPlugin.Players.TryGetValue(actorNumber, out playerData) || playerData == null;
								if (flag5)
								{
									playerData = new BadScoutWatcherPlugin.PlayerData
									{
										PlayerName = text,
										PlayerId = text2,
										ActorNumber = actorNumber,
										NetPlayer = player,
										LastDecayTime = time,
										LastCheckTime = time
									};
									BadScoutWatcherPlugin.Players[actorNumber] = playerData;
								}
								else
								{
									playerData.PlayerName = text;
									playerData.PlayerId = text2;
									playerData.NetPlayer = player;
								}
								CharacterMovement component2 = ((Component)component).GetComponent<CharacterMovement>();
								// Prefers CharacterMovement and falls back to Character; this
								// component is also the key used to notice a change of tracked
								// body.
								Component component3 = (component2 != null) ? component2 : component;
								BadScoutWatcherPlugin.SampleHoverEffects(playerData.ActorNumber, component);
								// Runs on the first packet for an entry and whenever the component
								// differs. It resets position, snapback, speed and airborne state
								// so values from a previous body cannot produce speed or airborne
								// readings.
								bool flag6 = playerData.PlayerComponent != component3;
								if (flag6)
								{
									playerData.PlayerComponent = component3;
									playerData.LastPosition = ((Component)component).transform.position;
									playerData.LastObservedPosition = ((Component)component).transform.position;
									playerData.HasLastObservedPosition = true;
									playerData.LastGroundedPosition = Vector3.zero;
									playerData.HasLastGroundedPosition = false;
									playerData.FlingAirborneSuspected = false;
									playerData.AirborneSnapbackActive = false;
									playerData.AirborneSnapbackApplied = false;
									playerData.AirborneSnapbackWarned = false;
									playerData.LastCheckTime = time;
									playerData.LastFramePosition = playerData.LastPosition;
									playerData.HasLastFramePosition = true;
									playerData.LastSyncSampleTime = -1f;
									playerData.LastSpeedSampleFrame = -1;
									playerData.RecentSpeeds.Clear();
									playerData.AirborneTimer = 0f;
									playerData.StationaryUngroundedTimer = 0f;
									playerData.AirborneStartedAt = -1f;
									playerData.AirborneFlagged = false;
									playerData.AirborneInjuryObserved = false;
									playerData.IsFlinging = false;
									playerData.FlingingUntil = -1f;
									BadScoutWatcher.Detectors.ExtraDetectorEngine.ResetPlayer(actorNumber);
									// The mute is applied again so it reaches the newly tracked
									// component.
									bool isMuted = playerData.IsMuted;
									if (isMuted)
									{
										BadScoutWatcherPlugin.ApplyVoiceMuteState(playerData);
									}
									BadScoutWatcherPlugin.LogMonitoringStarted(text, actorNumber);
								}
								// Time since the previous packet, clamped to 0–0.5 s; e.g. a 2 s
								// gap counts as 0.5 s, and the first packet counts as 0.
								float num = (playerData.LastSyncSampleTime >= 0f) ? Mathf.Clamp(time - playerData.LastSyncSampleTime, 0f, 0.5f) : 0f;
								// The previous position is captured before it is overwritten,
								// because the stationary test compares against it.
								Vector3 lastObservedPosition = playerData.LastObservedPosition;
								bool hasLastObservedPosition = playerData.HasLastObservedPosition;
								playerData.LastSyncSampleTime = time;
								Vector3 position = ((Component)component).transform.position;
								playerData.LastObservedPosition = position;
								playerData.HasLastObservedPosition = true;
								bool flag7 = __0.isGrounded;
								bool flag8 = __0.isClimbing || __0.ropeClimbing;
								// Exempt when there is no movement component, the player is
								// climbing or on a rope, or IsFlightExempt says so; exempt packets
								// never start airborne runs.
								bool flag9 = component2 == null || flag8 || BadScoutWatcherPlugin.IsFlightExempt(component2);
								float y = position.y;
								// Ungrounded but vertically still, e.g. packets 0.1 s apart allow
								// max(0.04, 0.02) = 0.04 m of vertical change, within 2 m of the
								// last grounded height. At 0.1 s per packet the timer reaches 0.8
								// s on the eighth packet, passing 0.75 s.
								bool flag10 = !flag7 && !flag9 && hasLastObservedPosition && num > 0f && Mathf.Abs(y - lastObservedPosition.y) <= Mathf.Max(0.04f, num * 0.2f) && playerData.HasLastGroundedPosition && Mathf.Abs(y - playerData.LastGroundedPosition.y) <= 2f;
								if (flag10)
								{
									playerData.StationaryUngroundedTimer += num;
								}
								else
								{
									playerData.StationaryUngroundedTimer = 0f;
								}
								// Only the local flag is overridden; the raw __0.isGrounded still
								// goes to ExtraDetectorEngine further down.
								bool flag11 = playerData.StationaryUngroundedTimer >= 0.75f;
								if (flag11)
								{
									flag7 = true;
								}
								if (!flag7)
								{
									// First ungrounded packet of a fall: the starting peak, injury
									// level, injury event count and exemption are recorded, and
									// any landing ground sample is cleared.
									if (!playerData.IsAirborneForLanding)
									{
										playerData.IsAirborneForLanding = true;
										playerData.LandingPeakY = y;
										playerData.LandingGroundY = float.NaN;
										playerData.HasLandingGroundSample = false;
										playerData.LandingStartedAt = time;
										playerData.LandingAirborneDuration = 0f;
										playerData.LandingCandidateHeight = 0f;
										float injury;
										playerData.InjuryBeforeLanding = BadScoutWatcherPlugin.TryGetPeakInjury(component3, out injury) ? injury : 0f;
										playerData.LandingMaxInjury = playerData.InjuryBeforeLanding;
										playerData.LandingDamageObserved = false;
										playerData.InjuryEventsAtLandingStart = playerData.InjuryEventCount;
										playerData.LandingExempt = flag9 || BadScoutWatcherPlugin.IsLandingExempt(component3);
										playerData.LandingCheckPending = false;
									}
									else if (y > playerData.LandingPeakY)
									{
										playerData.LandingPeakY = y;
									}
									if (playerData.LandingStartedAt >= 0f)
									{
										playerData.LandingAirborneDuration = time - playerData.LandingStartedAt;
									}
									// Cleared while airborne, so the next grounded packet records
									// a fresh landing height.
									playerData.HasLandingGroundSample = false;
								}
								else if (playerData.IsAirborneForLanding && !playerData.HasLandingGroundSample)
								{
									// Only the first grounded packet after a fall records the
									// landing height; later grounded packets leave it alone.
									playerData.LandingGroundY = y;
									playerData.HasLandingGroundSample = true;
								}
								// Grounded packets rebase the climb reference. In the air, a rise
								// of more than 40 above the peak rebases both values instead of
								// extending the peak. E.g. peak 10: y 55 sets both to 55, while y
								// 45 only raises the peak to 45.
								if (flag7)
								{
									playerData.GroundRefY = y;
									playerData.ClimbPeakY = y;
								}
								else
								{
									bool flag12 = float.IsNaN(playerData.GroundRefY);
									if (flag12)
									{
										playerData.GroundRefY = y;
										playerData.ClimbPeakY = y;
									}
									else
									{
										bool flag13 = y > playerData.ClimbPeakY + 40f;
										if (flag13)
										{
											playerData.GroundRefY = y;
											playerData.ClimbPeakY = y;
										}
										else
										{
											bool flag14 = y > playerData.ClimbPeakY;
											if (flag14)
											{
												playerData.ClimbPeakY = y;
											}
										}
									}
								}
								// The grounded position is not updated during an active snapback,
								// so the snapback target stays at the position from before the
								// fling.
								if (flag7)
								{
									playerData.StationaryUngroundedTimer = 0f;
									if (!playerData.AirborneSnapbackActive)
									{
										playerData.LastGroundedPosition = component.Center;
										playerData.HasLastGroundedPosition = true;
									}
									playerData.FlingAirborneSuspected = false;
									if (!playerData.AirborneSnapbackActive)
									{
										playerData.AirborneSnapbackApplied = false;
										playerData.AirborneSnapbackWarned = false;
									}
								}
								// The airborne height sampler runs on every packet, with airborne
								// meaning not grounded after the stationary override.
								BadScoutWatcherPlugin.SampleAirborneHeight(playerData, !flag7);
								// Landing or becoming exempt ends the airborne run. A flagged run
								// gets its final report update before its fields are reset.
								if (flag7 || flag9)
								{
									if (playerData.AirborneFlagged)
									{
										BadScoutWatcherPlugin.UpdateAirborneReport(playerData, true);
									}
									playerData.AirborneTimer = 0f;
									playerData.AirborneStartedAt = -1f;
									playerData.AirborneFlagged = false;
									playerData.AirborneInjuryObserved = false;
									playerData.AirborneStartY = float.NaN;
									playerData.AirbornePeakY = float.NegativeInfinity;
									// Exempt movement in mid-air clears fling suspicion, unless a
									// snapback is already active, so climbing or allowed flight
									// cannot lead to a snapback.
									if (flag9 && !flag7 && !playerData.AirborneSnapbackActive)
									{
										playerData.FlingAirborneSuspected = false;
										playerData.AirborneSnapbackActive = false;
										playerData.AirborneSnapbackApplied = false;
										playerData.AirborneSnapbackWarned = false;
									}
								}
								else
								{
									// The first airborne packet of a run records the start time
									// and the starting and peak heights.
									if (playerData.AirborneStartedAt < 0f)
									{
										playerData.AirborneStartedAt = time;
										playerData.AirborneInjuryObserved = false;
										playerData.AirborneStartY = y;
										playerData.AirbornePeakY = y;
									}
									else if (y > playerData.AirbornePeakY)
									{
										playerData.AirbornePeakY = y;
									}
									playerData.AirborneTimer = Mathf.Max(0f, time - playerData.AirborneStartedAt);
									if (playerData.AirborneFlagged)
									{
										BadScoutWatcherPlugin.UpdateAirborneReport(playerData, false);
									}
									// Flags at most once per run after 10 s of continuous airborne
									// time, and not when an injury was observed during the run.
									if (playerData.AirborneTimer >= 10f && !playerData.AirborneFlagged && !playerData.AirborneInjuryObserved)
									{
										playerData.AirborneFlagged = true;
										BadScoutWatcherPlugin.FlagAirborne(playerData, actorNumber);
									}
								}
								// The extra detectors get both the raw grounded flag and the
								// adjusted one, along with the exemption result.
								BadScoutWatcher.Detectors.ExtraDetectorEngine.OnMovementPacket(component, playerData, __0, __0.isGrounded, flag7, flag9, component3);
								object obj = __0;
								// averageVelocity and its x/z are read by reflection. If the field
								// is absent, the method returns here, which also skips the speed
								// and snapback checks.
								object value = obj.GetType().GetField("averageVelocity", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(obj);
								bool flag15 = value == null;
								if (flag15)
								{
									return;
								}
								float x = Convert.ToSingle(value.GetType().GetField("x", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(value) ?? 0f);
								float z = Convert.ToSingle(value.GetType().GetField("z", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(value) ?? 0f);
								// Only horizontal speed counts, so falling fast does not raise it.
								float num2 = Mathf.Sqrt(x * x + z * z);
								bool flag16 = playerData.LastSpeedSampleFrame != Time.frameCount;
								if (flag16)
								{
									playerData.LastSpeedSampleFrame = Time.frameCount;
									playerData.RecentSpeeds.Enqueue(num2);
									while (playerData.RecentSpeeds.Count > 3)
									{
										playerData.RecentSpeeds.Dequeue();
									}
									// Needs three samples. E.g. 20, 30 and 40 average to 30 > 28,
									// which marks flinging for 1.25 s. A velocity flag is reported
									// at most every 5 s.
									bool flag17 = playerData.RecentSpeeds.Count == 3;
									if (flag17)
									{
										float num3 = playerData.RecentSpeeds.Average();
										bool flag18 = num3 > 28f;
										if (flag18)
										{
											playerData.IsFlinging = true;
											playerData.FlingingUntil = time + 1.25f;
											// Fling suspicion is set only while airborne and not
											// exempt; landing clears it again.
											bool flag19 = !flag7 && !flag9;
											if (flag19)
											{
												playerData.FlingAirborneSuspected = true;
											}
											bool flag20 = time - playerData.LastVelocityFlagTime >= 5f;
											if (flag20)
											{
												playerData.LastVelocityFlagTime = time;
												BadScoutWatcherPlugin.FlagOriginal("Velocity", actorNumber, playerData.PlayerName, playerData.PlayerId, "Velocity", "Medium risk", string.Format("Speed {0:F1} m/s sustained over 3 frames", num3));
											}
										}
									}
								}
								// Snapback requires all of the following: non-exempt airborne, a
								// known grounded position, fling suspicion, no hover item, and at
								// least 5 s of airborne time.
								bool flag21 = !flag7 && !flag9 && playerData.HasLastGroundedPosition && playerData.FlingAirborneSuspected && !BadScoutWatcherPlugin.HasHoverItem(actorNumber) && playerData.AirborneTimer >= 5f;
								if (flag21)
								{
									BadScoutWatcherPlugin.ActivateAntiFlingSnapback(playerData);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Errors are only logged, so one bad packet does not stop later packets from
					// being sampled.
					BadScoutWatcherPlugin.LogMovementDetectorFailure(ex);
				}
			}
		}
	}

	/// <summary>
	/// Keeps one log folder per room visit and appends a lobby result block when the session ends.
	/// </summary>
	internal static class LobbyLogger
	{
		private const string FolderName = "BSWLobbyLogs";

		/// <summary>
		/// Null means no session is open; Write then drops lines.
		/// </summary>
		private static string currentFile;

		private static string currentRoomName;

		private static DateTime sessionStart;

		/// <summary>
		/// Limits failure warnings to one per session; StartSession clears it.
		/// </summary>
		private static bool failureReported;

		/// <summary>
		/// Logging counts as enabled when the config entry has not been created.
		/// </summary>
		private static bool Enabled => BadScoutWatcherPlugin.ConfigSaveLobbyLogs == null || BadScoutWatcherPlugin.ConfigSaveLobbyLogs.Value;

		public static string LogDirectory => Path.Combine(Paths.BepInExRootPath, FolderName);

		/// <summary>
		/// Matches the session to the current room: it ends the session on leaving, starts one on
		/// entering, and ends then restarts it when the room name changes.
		/// </summary>
		public static void Tick()
		{
			if (!Enabled)
			{
				return;
			}
			try
			{
				Room room = PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom : null;
				if (room == null)
				{
					if (currentFile != null)
					{
						EndSession("Left the lobby");
					}
					return;
				}
				// Runs before any EndSession or StartSession below, so it acts on the folder set
				// for the current session.
				UnityLogCapture.Flush();
				string roomName = room.Name ?? "unknown";
				// Same room with an open session: nothing to do.
				if (currentFile != null && roomName == currentRoomName)
				{
					return;
				}
				if (currentFile != null)
				{
					EndSession("Switched lobby");
				}
				StartSession(roomName);
			}
			catch (Exception ex)
			{
				ReportFailure(ex);
			}
		}

		/// <summary>
		/// The folder name has minute precision. A second session in the same minute gets " (2)",
		/// then " (3)", and so on. The tallies are cleared so the summary covers only this lobby.
		/// </summary>
		private static void StartSession(string roomName)
		{
			lock (Sync)
			{
				Directory.CreateDirectory(LogDirectory);
				sessionStart = DateTime.Now;
				string folderBase = string.Format("LobbyLog {0:yyyy-MM-dd_HH-mm}", sessionStart);
				string folder = Path.Combine(LogDirectory, folderBase);
				int suffix = 2;
				while (Directory.Exists(folder))
				{
					folder = Path.Combine(LogDirectory, string.Format("{0} ({1})", folderBase, suffix++));
				}
				Directory.CreateDirectory(folder);
				currentFile = Path.Combine(folder, "BSWLogs.log");
				currentRoomName = roomName;
				failureReported = false;
				UnityLogCapture.SetLobby(folder);
				Results.Clear();
			}
			// Written after the lock is released; Write takes the lock itself.
			Write("SESSION", "BadScoutWatcher v2.0.0 | lobby \"" + roomName + "\" | you are " + (PhotonNetwork.IsMasterClient ? "the host" : "a client"));
			string unityFile = UnityLogCapture.CurrentUnityFileName;
			string bepInExFile = UnityLogCapture.CurrentBepInExFileName;
			if (unityFile != null || bepInExFile != null)
			{
				Write("SESSION", "Also in this folder: " + (unityFile ?? "(Unity log off)") + " | " + (bepInExFile ?? "(BepInEx log off)"));
			}
			// PRESENT lines also let Collect mark who is the host and who is the local player.
			foreach (Player player in PhotonNetwork.PlayerList)
			{
				if (player == null)
				{
					continue;
				}
				Write("PRESENT", string.Format("{0} (actor {1}) | id {2}{3}{4}", DisplayName(player), player.ActorNumber, IdOf(player), player.IsMasterClient ? " | host" : "", player.IsLocal ? " | you" : ""));
			}
		}

		/// <summary>
		/// The summary is written while currentFile is still set, then the session end line, and
		/// only then is the session cleared.
		/// </summary>
		public static void EndSession(string reason)
		{
			if (currentFile == null)
			{
				return;
			}
			TimeSpan duration = DateTime.Now - sessionStart;
			UnityLogCapture.Flush();
			WriteSummary();
			Write("SESSION", string.Format("Ended: {0} | duration {1}m {2}s", reason, (int)duration.TotalMinutes, duration.Seconds));
			lock (Sync)
			{
				currentFile = null;
				currentRoomName = null;
			}
			UnityLogCapture.SetLobby(null);
		}

		public static void PlayerJoined(Player player)
		{
			if (player == null)
			{
				return;
			}
			// Tick runs first, so a join in a new room goes into that room's file.
			Tick();
			Write("JOIN", string.Format("{0} (actor {1}) | id {2} | players now {3}", DisplayName(player), player.ActorNumber, IdOf(player), PhotonNetwork.PlayerList.Length));
		}

		public static void PlayerLeft(Player player)
		{
			if (player == null)
			{
				return;
			}
			BadScoutWatcherPlugin.PlayerData data;
			// The last threat score is added only when PlayerData exists for the actor.
			string threat = (BadScoutWatcherPlugin.Players.TryGetValue(player.ActorNumber, out data) && data != null) ? string.Format(" | last threat {0}%", data.ThreatScore) : string.Empty;
			Write("LEAVE", string.Format("{0} (actor {1}){2}", DisplayName(player), player.ActorNumber, threat));
		}

		/// <summary>
		/// Tick runs before the write so the line lands in the current room's session.
		/// </summary>
		public static void Record(string category, string message)
		{
			if (!Enabled)
			{
				return;
			}
			Tick();
			Write(category, message);
		}

		/// <summary>
		/// Lines are padded to an 8-character category. Tally parsing runs even if the append
		/// fails, and its errors are ignored so they cannot break logging.
		/// </summary>
		private static void Write(string category, string message)
		{
			string file = currentFile;
			if (file == null)
			{
				return;
			}
			try
			{
				string line = string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1,-8} {2}{3}", DateTime.Now, category, message, Environment.NewLine);
				lock (Sync)
				{
					File.AppendAllText(file, line);
				}
			}
			catch (Exception ex)
			{
				ReportFailure(ex);
			}
			try
			{
				Collect(category, message);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets or creates the tally for a message that starts with "Name (actor N)". E.g. "Bob
		/// (actor 7) | id x" gives actor 7 and name Bob, and the name is updated to the latest
		/// form. Returns null when there is no match.
		/// </summary>
		private static ResultStat StatFor(string message)
		{
			Match match = Regex.Match(message, "^(.*?) \\(actor (\\d+)\\)");
			int actor;
			if (!match.Success || !int.TryParse(match.Groups[2].Value, out actor))
			{
				return null;
			}
			ResultStat stat;
			if (!Results.TryGetValue(actor, out stat))
			{
				stat = new ResultStat();
				Results[actor] = stat;
			}
			stat.Name = match.Groups[1].Value;
			return stat;
		}

		/// <summary>
		/// The message is split on " | ", and parts[1] is the text after the first separator, which
		/// is the flag or marker name.
		/// </summary>
		private static void Collect(string category, string message)
		{
			string[] parts = message.Split(new string[] { " | " }, StringSplitOptions.None);
			switch (category)
			{
				case "PRESENT":
				case "JOIN":
				{
					ResultStat stat = StatFor(message);
					if (stat != null)
					{
						stat.Host |= message.Contains(" | host");
						stat.You |= message.Contains(" | you");
					}
					break;
				}
				case "FLAG":
				{
					ResultStat stat = StatFor(message);
					if (stat == null || parts.Length < 2)
					{
						return;
					}
					int count;
					// Counts each flag name per actor and keeps the latest and highest threat
					// percent.
					stat.Flags[parts[1]] = (stat.Flags.TryGetValue(parts[1], out count) ? count : 0) + 1;
					Match match = Regex.Match(message, "threat (\\d+)%");
					int threat;
					if (match.Success && int.TryParse(match.Groups[1].Value, out threat))
					{
						stat.LastThreat = threat;
						stat.MaxThreat = Math.Max(stat.MaxThreat, threat);
					}
					break;
				}
				case "EVIDENCE":
				{
					ResultStat stat = StatFor(message);
					if (stat != null)
					{
						stat.Evidence++;
					}
					break;
				}
				case "CHEATMOD":
				{
					ResultStat stat = StatFor(message);
					if (stat != null && parts.Length > 1 && !stat.CheatMods.Contains(parts[1]))
					{
						stat.CheatMods.Add(parts[1]);
					}
					break;
				}
				case "MODS":
				{
					ResultStat stat = StatFor(message);
					if (stat != null && parts.Length > 1)
					{
						stat.Mods = string.Join(" | ", parts, 1, parts.Length - 1);
					}
					break;
				}
				case "BAN":
				case "KICK":
				{
					ResultStat stat = StatFor(message);
					if (stat != null && !message.Contains("FAILED"))
					{
						stat.Kicked = true;
					}
					break;
				}
				case "LEAVE":
				{
					ResultStat stat = StatFor(message);
					Match match = Regex.Match(message, "last threat (\\d+)%");
					int threat;
					if (stat != null && match.Success && int.TryParse(match.Groups[1].Value, out threat))
					{
						stat.LastThreat = threat;
						stat.MaxThreat = Math.Max(stat.MaxThreat, threat);
					}
					break;
				}
				case "RPC":
				{
					// Only BLOCKED messages count, and the actor is read from the second segment.
					if (!message.StartsWith("BLOCKED ") || parts.Length < 2)
					{
						return;
					}
					ResultStat stat = StatFor(parts[1]);
					if (stat != null)
					{
						stat.Blocked++;
					}
					break;
				}
				case "ITEM":
				{
					if (!message.StartsWith("spawn | "))
					{
						return;
					}
					// Substring(8) removes "spawn | ". Spawns are not counted for an actor already
					// marked as host by an earlier line.
					ResultStat stat = StatFor(message.Substring(8));
					if (stat != null && !stat.Host)
					{
						stat.Spawns++;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Entries are ordered by peak threat, then name, and the local player is left out. Likely
		/// cheating means a cheat-mod marker, a kick or ban, a peak threat of at least 50, or any
		/// blocked command. Otherwise any flag makes the player flagged.
		/// </summary>
		private static void WriteSummary()
		{
			string file = currentFile;
			if (file == null)
			{
				return;
			}
			try
			{
				StringBuilder summary = new StringBuilder();
				string newLine = Environment.NewLine;
				TimeSpan duration = DateTime.Now - sessionStart;
				int flaggedCount = 0;
				int cheatingCount = 0;
				List<string> entries = new List<string>();
				foreach (ResultStat stat in Results.Values.OrderByDescending(x => x.MaxThreat).ThenBy(x => x.Name))
				{
					if (stat.You)
					{
						continue;
					}
					bool flagged = stat.Flags.Count > 0;
					bool likelyCheating = stat.CheatMods.Count > 0 || stat.Kicked || stat.MaxThreat >= 50 || stat.Blocked > 0;
					string verdict = likelyCheating ? "LIKELY CHEATING" : (flagged ? "FLAGGED" : "CLEAN");
					if (likelyCheating)
					{
						cheatingCount++;
					}
					else if (flagged)
					{
						flaggedCount++;
					}
					StringBuilder entry = new StringBuilder();
					entry.Append(string.Format("  {0}{1} -> {2} | peak threat {3}%, last {4}%", stat.Name, stat.Host ? " (host)" : "", verdict, stat.MaxThreat, stat.LastThreat)).Append(newLine);
					if (flagged)
					{
						entry.Append("      flags: ").Append(string.Join(", ", stat.Flags.OrderByDescending(k => k.Value).Select(k => k.Value > 1 ? k.Key + " x" + k.Value : k.Key).ToArray())).Append(newLine);
					}
					if (stat.CheatMods.Count > 0)
					{
						entry.Append("      cheat-mod markers: ").Append(string.Join(", ", stat.CheatMods.ToArray())).Append(newLine);
					}
					if (stat.Mods.Length > 0)
					{
						// The mod list is cut to 300 characters, with "..." added.
						entry.Append("      mods seen: ").Append(stat.Mods.Length > 300 ? stat.Mods.Substring(0, 300) + "..." : stat.Mods).Append(newLine);
					}
					if (stat.Evidence > 0)
					{
						entry.Append(string.Format("      confirmed evidence lines: {0}", stat.Evidence)).Append(newLine);
					}
					if (stat.Spawns >= 40)
					{
						entry.Append(string.Format("      created {0} items during the lobby", stat.Spawns)).Append(newLine);
					}
					if (stat.Blocked > 0)
					{
						entry.Append(string.Format("      {0} network command(s) from them were blocked (kicks, warps, host-only commands)", stat.Blocked)).Append(newLine);
					}
					if (stat.Kicked)
					{
						entry.Append("      you removed them from the lobby").Append(newLine);
					}
					entries.Add(entry.ToString());
				}
				summary.Append(newLine).Append("==================== LOBBY RESULT ====================").Append(newLine);
				// The clean count is derived: entries minus likely cheating minus flagged.
				summary.Append(string.Format("Length {0}m {1}s | other players seen: {2} | likely cheating: {3} | flagged: {4} | clean: {5}", (int)duration.TotalMinutes, duration.Seconds, entries.Count, cheatingCount, flaggedCount, entries.Count - cheatingCount - flaggedCount)).Append(newLine);
				foreach (string entry in entries)
				{
					summary.Append(entry);
				}
				summary.Append("A flag is a signal, not proof. Check the FLAG/SKIP/EVIDENCE lines above before accusing anyone.").Append(newLine);
				summary.Append("======================================================").Append(newLine);
				lock (Sync)
				{
					File.AppendAllText(file, summary.ToString());
				}
			}
			catch (Exception ex)
			{
				ReportFailure(ex);
			}
		}

		private static string DisplayName(Player p) => !string.IsNullOrEmpty(p.NickName) ? BadScoutWatcherPlugin.CleanName(p.NickName) : string.Format("Scout #{0}", p.ActorNumber);

		private static string IdOf(Player p) => BadScoutWatcherPlugin.PublicId(p.UserId);

		/// <summary>
		/// Only the first failure is reported until the next session starts.
		/// </summary>
		private static void ReportFailure(Exception ex)
		{
			if (failureReported)
			{
				return;
			}
			failureReported = true;
			UnityEngine.Debug.LogWarning("[BadScoutWatcher] Lobby log could not be written: " + ex.Message);
		}

		/// <summary>
		/// Guards the session fields and file appends shared by StartSession, EndSession, Write and
		/// WriteSummary.
		/// </summary>
		private static readonly object Sync = new object();

		/// <summary>
		/// Tallies keyed by actor number; cleared at each session start.
		/// </summary>
		private static readonly Dictionary<int, ResultStat> Results = new Dictionary<int, ResultStat>();

		private sealed class ResultStat
		{
			public bool Host;

			public bool You;

			public bool Kicked;

			public int MaxThreat;

			public int LastThreat;

			public int Evidence;

			public int Spawns;

			public int Blocked;

			public string Name = "";

			public readonly Dictionary<string, int> Flags = new Dictionary<string, int>();

			public readonly List<string> CheatMods = new List<string>();

			public string Mods = "";
		}
	}
}
