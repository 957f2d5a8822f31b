// The stand-in game itself: an in-memory world advanced frame by frame, with the scripts ticked each frame.
// Nothing is drawn; what the game would show is printed as "[game time] kind: text" when it changes.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA.StandIn
{
    public static class Sim
    {
        /// <summary>
        /// Each frame always advances game time by exactly 33 ms, whereas the real game's frame
        /// time varies with the frame rate, so waits here always end on a multiple of 33 ms.
        /// </summary>
        public const int FrameMs = 33;

        /// <summary>A task given to a ped by a native; go-to tasks move the ped, the others just run until cleared.</summary>
        public sealed class PedTask
        {
            public int Kind;
            public Vector3 Target;
            public float TargetHeading;
            public int EndTime = int.MaxValue;
            public int RopeHandle;
        }

        /// <summary>A synchronized scene: its phase runs from 0 to 1 over two seconds and wraps when looped.</summary>
        public sealed class Scene
        {
            public int Handle;
            public Vector3 Position, Rotation;
            public float Phase;
            public bool Looped;
            public readonly List<(Entity entity, string dict, string clip)> Members = new List<(Entity, string, string)>();
        }

        public sealed class GameState
        {
            public Action<string> Out = Console.WriteLine;
            public Random Random = new Random();
            public HashSet<string> MissingDlcs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public int GameTime, FrameCount, NextHandle = 1;
            public readonly List<Script> Scripts = new List<Script>();
            public readonly HashSet<Script> Busy = new HashSet<Script>(), AbortedScripts = new HashSet<Script>();
            public Player Player;
            public readonly Dictionary<int, Entity> Entities = new Dictionary<int, Entity>();
            public readonly Dictionary<int, Blip> Blips = new Dictionary<int, Blip>();
            public readonly Dictionary<int, Camera> Cameras = new Dictionary<int, Camera>();
            public readonly Dictionary<int, Scene> Scenes = new Dictionary<int, Scene>();
            public readonly HashSet<int> Ropes = new HashSet<int>(), Sequences = new HashSet<int>();
            public readonly Dictionary<int, string> LoopedEffects = new Dictionary<int, string>();
            public HashSet<Control> JustPressed = new HashSet<Control>(), PendingPresses = new HashSet<Control>();
            public readonly HashSet<Control> DisabledControls = new HashSet<Control>();
            public List<Vector3> Bullets = new List<Vector3>(), PendingBullets = new List<Vector3>();
            public readonly HashSet<AudioFlags> AudioFlags = new HashSet<AudioFlags>();
            public Dictionary<string, string> MarkersThisFrame = new Dictionary<string, string>(), MarkersLastFrame = new Dictionary<string, string>();
            public readonly Dictionary<string, int> Streamed = new Dictionary<string, int>();
            public readonly Dictionary<string, (int id, Vector3 position)> Interiors = new Dictionary<string, (int, Vector3)>(StringComparer.OrdinalIgnoreCase);
            public readonly Dictionary<int, int> PinnedInteriors = new Dictionary<int, int>();
            public readonly HashSet<string> InvalidInteriors = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public readonly HashSet<(int interior, string set)> EntitySets = new HashSet<(int, string)>();
            public readonly Dictionary<int, (int model, Vector3 position, int state)> Doors = new Dictionary<int, (int, Vector3, int)>();
            public readonly HashSet<string> ModelHides = new HashSet<string>();
            public readonly HashSet<string> AmbientZones = new HashSet<string>();
            public string Srl;
            public bool MinimapAngleLocked;
            public int MaxWantedLevel = 5, PendingWantedLevel, OpenSequence;
            public string HelpText, SubtitleText, LoadingText, Cutscene, AudioScene, Timecycle, Weather = "EXTRASUNNY";
            public bool HelpThisFrame, HelpRefreshed, FadeOut, ScriptCamsRendering, GameplayCamShaking, HudHidden, RadarHidden;
            public bool MissionFlag, RenderPhasesPaused, EveryoneIgnoresPlayer, Blackout, ClockPaused, OutfitChanged;
            public int HelpEnd, SubtitleEnd, FadeEnd, CutsceneStart = -1, DeathTime = -1, FakeWantedLevel, ClockHour = 12;
            public Vector3 RespawnPosition = new Vector3(357.4f, -593.1f, 28.8f);
        }

        public static GameState State { get; private set; } = new GameState();
        public static Dictionary<int, Entity> Entities => State.Entities;
        public static Dictionary<int, Blip> Blips => State.Blips;
        public static Dictionary<int, Camera> Cameras => State.Cameras;

        private static readonly Dictionary<int, string> ModelNames = new Dictionary<int, string>();

        /// <summary>Starts a fresh game: the player away from the casino and the fixed objects of the casino map.</summary>
        public static void Reset(int? seed = null, IEnumerable<string> missingDlcs = null, Action<string> output = null)
        {
            // The scripts of a game still running are aborted first, as ScriptHookVDotNet does before it loads scripts again.
            foreach (Script script in State.Scripts.ToList()) Abort(script);
            State = new GameState();
            foreach (string name in new[] { "mp_m_freemode_01", "mp_f_freemode_01" }) HashKey(name);
            if (seed.HasValue) State.Random = new Random(seed.Value);
            if (output != null) State.Out = output;
            foreach (string dlc in missingDlcs ?? Enumerable.Empty<string>()) State.MissingDlcs.Add(dlc);
            var character = World.CreatePed("player_zero", new Vector3(900.0f, 0.0f, 80.0f));
            State.Player = new Player { Character = character };
            character.Group = NextHandle();
            World.CreatePropNoOffset("ch_prop_ch_vault_d_door_01a", new Vector3(2522.89f, -285.465f, -58.4732f), new Vector3(0f, 0f, 180f));
            World.CreatePropNoOffset("ch_prop_ch_vault_slide_door_lrg", new Vector3(2533.5598f, -239.6175f, -71.7423f), Vector3.Zero).IsPositionFrozen = true;
            World.CreatePropNoOffset("ch_prop_ch_vault_slide_door_sm", new Vector3(2536.1848f, -232.2094f, -71.7423f), Vector3.Zero).IsPositionFrozen = true;
            World.CreatePropNoOffset("ch_prop_ch_vault_slide_door_sm", new Vector3(2536.1836f, -244.8697f, -71.7423f), Vector3.Zero).IsPositionFrozen = true;
            World.CreatePropNoOffset("ch_prop_ch_vault_slide_door_sm", new Vector3(2514.6958f, -253.6722f, -71.7423f), Vector3.Zero).IsPositionFrozen = true;
        }

        public static void Print(string kind, string text) => State.Out($"[{State.GameTime}] {kind}: {text}");

        /// <summary>The game's hash: Jenkins one-at-a-time of the lower-cased name, as a signed int.</summary>
        public static int HashKey(string name)
        {
            uint h = 0;
            foreach (char c in name.ToLowerInvariant())
            {
                h += (byte)c;
                h += h << 10;
                h ^= h >> 6;
            }
            h += h << 3;
            h ^= h >> 11;
            h += h << 15;
            int hash = unchecked((int)h);
            lock (ModelNames) ModelNames[hash] = name;
            return hash;
        }

        public static string ModelName(int hash)
        {
            lock (ModelNames) return ModelNames.TryGetValue(hash, out string name) ? name : hash.ToString();
        }

        public static int NextHandle() => State.NextHandle++;

        public static T Add<T>(T entity) where T : Entity
        {
            entity.Handle = NextHandle();
            State.Entities[entity.Handle] = entity;
            return entity;
        }

        public static void Remove(Entity entity)
        {
            if (!entity.Exists()) return;
            State.Entities.Remove(entity.Handle);
            foreach (Blip blip in State.Blips.Values.Where(b => b.entity == entity).ToList()) Remove(blip);
        }

        public static Blip AddBlip(Vector3 position, Entity entity, float radius = 0f)
        {
            var blip = new Blip { Handle = NextHandle(), position = position, entity = entity, radius = radius };
            State.Blips[blip.Handle] = blip;
            return blip;
        }

        public static void Remove(Blip blip)
        {
            if (!blip.Exists()) return;
            State.Blips.Remove(blip.Handle);
            if (blip.announced) Print("blip removed", $"\"{blip.Name}\"");
        }

        /// <summary>A position set by a script; the player's teleports are printed.</summary>
        public static void Move(Entity entity, Vector3 position)
        {
            if (State.Player != null && entity == State.Player.Character && entity.position.DistanceTo(position) > 1f)
                Print("player", $"moved to {position}");
            entity.position = position;
        }

        public static Vector3 Rotate(Vector3 offset, float headingDegrees)
        {
            double h = headingDegrees * System.Math.PI / 180.0;
            float c = (float)System.Math.Cos(h), s = (float)System.Math.Sin(h);
            return new Vector3(offset.X * c - offset.Y * s, offset.X * s + offset.Y * c, offset.Z);
        }

        /// <summary>
        /// The bone is ignored apart from SkelSpine0, which only lifts the point by 0.2 m, whereas
        /// the game gives the bone's actual position on the ped's skeleton.
        /// </summary>
        public static Vector3 BonePosition(Ped ped, Bone bone, Vector3 offset) =>
            ped.GetOffsetPosition(offset) + new Vector3(0f, 0f, bone == Bone.SkelSpine0 ? 0.2f : 0f);

        public static void ClearTasks(Ped ped)
        {
            ped.task = null;
            ped.Speed = 0f;
            foreach (Scene scene in State.Scenes.Values) scene.Members.RemoveAll(m => m.entity == ped);
        }

        public static void Subtitle(string message, int duration)
        {
            if (message != State.SubtitleText || State.GameTime >= State.SubtitleEnd) Print("subtitle", message);
            State.SubtitleText = message;
            State.SubtitleEnd = State.GameTime + duration;
        }

        public static void Help(string text, int duration, bool thisFrame)
        {
            if (text != State.HelpText) Print("help", text);
            State.HelpText = text;
            State.HelpThisFrame = thisFrame;
            State.HelpRefreshed = true;
            State.HelpEnd = duration > 0 ? State.GameTime + duration : int.MaxValue;
        }

        public static void ClearHelp()
        {
            if (State.HelpText != null) Print("help cleared", State.HelpText);
            State.HelpText = null;
        }

        public static void Fade(bool fadeOut, int ms)
        {
            Print("fade", $"{(fadeOut ? "out" : "in")} over {ms} ms");
            State.FadeOut = fadeOut;
            State.FadeEnd = State.GameTime + ms;
        }

        // Streaming: anything requested is loaded on the frame after the request, until removed.
        public static void Request(string kind, string name)
        {
            string key = kind + ":" + name.ToLowerInvariant();
            // Anything requested here is loaded on the next frame, even a name the game does not
            // know; the real game streams assets in over a varying number of frames, and a request
            // for an unknown asset never loads.
            if (!State.Streamed.ContainsKey(key)) State.Streamed[key] = State.FrameCount;
        }

        public static bool IsLoaded(string kind, string name) =>
            name != null && State.Streamed.TryGetValue(kind + ":" + name.ToLowerInvariant(), out int frame) && State.FrameCount > frame;

        public static bool Unload(string kind, string name) => name != null && State.Streamed.Remove(kind + ":" + name.ToLowerInvariant());

        // The frame loop.
        public static void AddScript(Script script) => State.Scripts.Add(script);

        /// <summary>One frame: every script not already inside a tick is ticked, then the world advances by 33 ms.</summary>
        public static void Frame()
        {
            GameState s = State;
            s.JustPressed = s.PendingPresses;
            s.PendingPresses = new HashSet<Control>();
            s.Bullets = s.PendingBullets;
            s.PendingBullets = new List<Vector3>();
            foreach (Script script in s.Scripts.ToList())
            {
                if (s.Busy.Contains(script) || s.AbortedScripts.Contains(script)) continue;
                s.Busy.Add(script);
                try
                {
                    script.RaiseTick();
                }
                catch (Exception e)
                {
                    Print("error", $"{script.GetType().FullName}: {Describe(e)}");
                    Abort(script);
                }
                finally
                {
                    s.Busy.Remove(script);
                }
            }
            Advance();
        }

        public static string Describe(Exception e)
        {
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            return $"{e.GetType().Name}: {e.Message}";
        }

        /// <summary>Raises a script's Aborted once and stops ticking it.</summary>
        public static void Abort(Script script)
        {
            if (!State.AbortedScripts.Add(script)) return;
            try
            {
                script.RaiseAborted();
            }
            catch (Exception e)
            {
                Print("error", $"{script.GetType().FullName} while aborting: {Describe(e)}");
            }
        }

        public static void WaitFrames(int ms)
        {
            int until = State.GameTime + ms;
            do Frame(); while (State.GameTime < until);
        }

        private static void Advance()
        {
            GameState s = State;
            s.GameTime += FrameMs;
            s.FrameCount++;
            s.DisabledControls.Clear();

            if (s.HelpText != null && ((s.HelpThisFrame && !s.HelpRefreshed) || s.GameTime > s.HelpEnd)) ClearHelp();
            s.HelpRefreshed = false;

            foreach (var marker in s.MarkersThisFrame.Where(m => !s.MarkersLastFrame.ContainsKey(m.Key)))
                Print("marker", $"shown {marker.Key} {marker.Value}");
            foreach (string key in s.MarkersLastFrame.Keys.Where(k => !s.MarkersThisFrame.ContainsKey(k)))
                Print("marker", $"gone {key}");
            s.MarkersLastFrame = s.MarkersThisFrame;
            s.MarkersThisFrame = new Dictionary<string, string>();

            foreach (Blip blip in s.Blips.Values.Where(b => !b.announced))
            {
                blip.announced = true;
                Print("blip added", blip.ToString());
            }

            foreach (Ped ped in s.Entities.Values.OfType<Ped>().Where(p => p.task != null).ToList()) AdvanceTask(ped);
            FollowLeader(s.Player.Character);

            foreach (Scene scene in s.Scenes.Values)
            {
                // The phase always runs over a fixed two seconds, and members are placed exactly
                // on the scene origin, whereas in the game the phase rate follows the length of
                // the animation and each member follows its clip's offsets.
                scene.Phase += FrameMs / 2000f;
                if (scene.Phase >= 1f) scene.Phase = scene.Looped ? scene.Phase - 1f : 1f;
                foreach (var member in scene.Members) member.entity.position = scene.Position;
            }

            if (s.Cutscene != null && s.CutsceneStart >= 0 && s.GameTime - s.CutsceneStart >= Natives.CutsceneDuration)
                EndCutscene();

            if (s.OutfitChanged)
            {
                s.OutfitChanged = false;
                Print("player", "outfit " + string.Join(" ", s.Player.Character.components.OrderBy(c => c.Key).Select(c => $"{c.Key}:{c.Value.drawable}/{c.Value.texture}")));
            }

            Ped player = s.Player.Character;
            if (player.IsDead && s.DeathTime < 0) s.DeathTime = s.GameTime;
            if (s.DeathTime >= 0 && s.GameTime - s.DeathTime >= 5000)
            {
                s.DeathTime = -1;
                player.health = 200f;
                ClearTasks(player);
                Print("player", $"respawned at {s.RespawnPosition}");
                player.position = s.RespawnPosition;
            }
        }

        public static void EndCutscene()
        {
            if (State.Cutscene != null && State.CutsceneStart >= 0) Print("cutscene", $"ended {State.Cutscene}");
            State.CutsceneStart = -1;
        }

        /// <summary>Members of the player's group with nothing else to do run after the player, stopping 2 m short.</summary>
        private static void FollowLeader(Ped leader)
        {
            foreach (Ped ped in State.Entities.Values.OfType<Ped>().Where(p => p != leader && p.Group != 0 && p.Group == leader.Group && p.task == null && p.IsAlive))
            {
                if (State.Scenes.Values.Any(scene => scene.Members.Any(m => m.entity == ped))) continue;
                Vector3 to = leader.position - ped.position;
                float step = 5f * FrameMs / 1000f;
                ped.Speed = to.Length() > 2f ? 5f : 0f;
                if (to.Length() > 2f) ped.position += (System.Math.Min(step, to.Length() - 2f) / to.Length()) * to;
            }
        }

        private static void AdvanceTask(Ped ped)
        {
            PedTask task = ped.task;
            if (State.GameTime >= task.EndTime)
            {
                ped.task = null;
                ped.Speed = 0f;
                return;
            }
            if (task.Kind == Natives.RappelDownWall)
            {
                // The ped is lowered down its rope at 2 m/s until it reaches the ground height the task names.
                bool roped = State.Ropes.Contains(task.RopeHandle);
                float step = 2f * FrameMs / 1000f;
                if (!roped || ped.position.Z - step <= task.Target.Z)
                {
                    if (roped) ped.position.Z = task.Target.Z;
                    ped.task = null;
                    ped.Speed = 0f;
                }
                else
                {
                    ped.position.Z -= step;
                    ped.Speed = 2f;
                }
            }
            else if (task.Kind == Natives.GoStraightToCoord)
            {
                Vector3 to = task.Target - ped.position;
                float step = 1.4f * FrameMs / 1000f;
                if (to.Length() <= step)
                {
                    ped.position = task.Target;
                    ped.Heading = task.TargetHeading;
                    ped.task = null;
                    ped.Speed = 0f;
                }
                else
                {
                    ped.position += (step / to.Length()) * to;
                    ped.Speed = 1.4f;
                }
            }
        }
    }
}
