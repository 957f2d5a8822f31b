// The stand-in game's native table: each native the mod calls, answered from the stand-in's state.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using GTA.Math;
using GTA.Native;

namespace GTA.StandIn
{
    public static class Natives
    {
        public const int CutsceneDuration = 10000;
        public static readonly int GoStraightToCoord = Sim.HashKey("SCRIPT_TASK_GO_STRAIGHT_TO_COORD");
        public static readonly int PerformSequence = Sim.HashKey("SCRIPT_TASK_PERFORM_SEQUENCE");
        public static readonly int RappelDownWall = Sim.HashKey("SCRIPT_TASK_RAPPEL_DOWN_WALL_USING_CLIPSET_OVERRIDE");
        public static readonly int PlayAnim = Sim.HashKey("SCRIPT_TASK_PLAY_ANIM");

        private static Sim.GameState S => Sim.State;

        private static object A(InputArgument[] a, int i) => i < a.Length ? a[i].Value : null;
        private static int I(InputArgument[] a, int i) => A(a, i) is Entity e ? e.Handle : Convert.ToInt32(A(a, i) ?? 0);
        private static float F(InputArgument[] a, int i) => Convert.ToSingle(A(a, i) ?? 0f);
        private static bool B(InputArgument[] a, int i) => A(a, i) is bool b ? b : Convert.ToInt32(A(a, i) ?? 0) != 0;
        private static string Str(InputArgument[] a, int i) => A(a, i) as string;
        private static Vector3 V(InputArgument[] a, int i) => new Vector3(F(a, i), F(a, i + 1), F(a, i + 2));

        private static Entity E(InputArgument[] a, int i) =>
            A(a, i) as Entity ?? (Sim.Entities.TryGetValue(I(a, i), out Entity e) ? e : null);

        private static Ped P(InputArgument[] a, int i) => E(a, i) as Ped;

        private static int ReadPointer(InputArgument[] a, int i) => A(a, i) is IntPtr p ? Marshal.ReadInt32(p) : I(a, i);

        private static void WritePointer(InputArgument[] a, int i, int value)
        {
            if (A(a, i) is IntPtr p) Marshal.WriteInt32(p, value);
        }

        private static void Sound(string name, string set) => Sim.Print("sound", $"{name} ({set})");

        private static int StartEffect(string name, string where, bool looped)
        {
            int handle = Sim.NextHandle();
            if (looped) S.LoopedEffects[handle] = name;
            Sim.Print("effect", $"{name} {where}" + (looped ? " (looped)" : ""));
            return handle;
        }

        private static void SetTask(Ped ped, int kind, int duration)
        {
            if (ped == null) return;
            ped.task = new Sim.PedTask { Kind = kind, EndTime = duration > 0 ? S.GameTime + duration : int.MaxValue };
        }

        /// <summary>The interior whose coordinates are nearest the entity, within 100 m; a metre of height counts
        /// as ten across, since the casino's interiors are floors stacked over one another.</summary>
        private static int InteriorAt(Entity entity)
        {
            if (entity == null) return 0;
            Vector3 at = entity.Position;
            var nearest = S.Interiors.Values.OrderBy(i => new Vector3(i.position.X - at.X, i.position.Y - at.Y, 10f * (i.position.Z - at.Z)).Length()).FirstOrDefault();
            return nearest.id != 0 && nearest.position.DistanceTo(entity.Position) <= 100f ? nearest.id : 0;
        }

        public static object Invoke(Hash hash, InputArgument[] a)
        {
            switch (hash)
            {
                // Game, player and world state
                case Hash.GET_HASH_KEY: return Sim.HashKey(Str(a, 0) ?? "");
                // Every DLC counts as present unless its name was given to the driver as missing,
                // matched by hash, whereas the game checks what is installed.
                case Hash.IS_DLC_PRESENT: return !S.MissingDlcs.Any(d => Sim.HashKey(d) == I(a, 0));
                case Hash.ON_ENTER_MP: S.Streamed["mp:map"] = -1; return null;
                case Hash.PLAYER_ID: return 0;
                case Hash.PLAYER_PED_ID: return S.Player.Character.Handle;
                case Hash.GET_RANDOM_INT_IN_RANGE: return S.Random.Next(I(a, 0), I(a, 1));
                case Hash.GET_RANDOM_FLOAT_IN_RANGE: return F(a, 0) + (float)S.Random.NextDouble() * (F(a, 1) - F(a, 0));
                case Hash.GET_MISSION_FLAG: return S.MissionFlag;
                case Hash.SET_MISSION_FLAG: S.MissionFlag = B(a, 0); return null;
                case Hash.IS_MISSION_FLAG: return false;
                case Hash.IS_PLAYER_CONTROL_ON: return S.Player.controlOn;
                case Hash.SET_EVERYONE_IGNORE_PLAYER: S.EveryoneIgnoresPlayer = B(a, 1); return null;
                case Hash.DISPLAY_HUD: S.HudHidden = !B(a, 0); return null;
                case Hash.DISPLAY_RADAR: S.RadarHidden = !B(a, 0); return null;
                case Hash.IS_HUD_HIDDEN: return S.HudHidden;
                case Hash.IS_RADAR_HIDDEN: return S.RadarHidden;
                // The pause menu never opens here: the query is always false, and
                // SET_PAUSE_MENU_ACTIVE on the next line does nothing.
                case Hash.IS_PAUSE_MENU_ACTIVE: return false;
                case Hash.SET_PAUSE_MENU_ACTIVE: case Hash.SET_TIMECYCLE_MODIFIER_STRENGTH: return null;
                case Hash.GET_CURRENT_FRONTEND_MENU_VERSION: return 0;
                case Hash.TOGGLE_PAUSED_RENDERPHASES: S.RenderPhasesPaused = !B(a, 0); return null;
                case Hash.GET_TOGGLE_PAUSED_RENDERPHASES_STATUS: return !S.RenderPhasesPaused;
                case Hash.SET_CLOCK_TIME: S.ClockHour = I(a, 0); return null;
                case Hash.PAUSE_CLOCK: S.ClockPaused = B(a, 0); return null;
                case Hash.SET_WEATHER_TYPE_OVERTIME_PERSIST: S.Weather = Str(a, 0); return null;
                case Hash.SET_ARTIFICIAL_LIGHTS_STATE: S.Blackout = B(a, 0); return null;
                case Hash.SET_TIMECYCLE_MODIFIER: case Hash.SET_TRANSITION_TIMECYCLE_MODIFIER: S.Timecycle = Str(a, 0); return null;
                case Hash.CLEAR_TIMECYCLE_MODIFIER: case Hash.SET_TRANSITION_OUT_OF_TIMECYCLE_MODIFIER: S.Timecycle = null; return null;
                case Hash.SHAKE_GAMEPLAY_CAM: S.GameplayCamShaking = true; return null;
                case Hash.STOP_GAMEPLAY_CAM_SHAKING: S.GameplayCamShaking = false; return null;
                // Duration and looping are ignored: the effect stays on until ANIMPOSTFX_STOP_ALL,
                // while in the game a non-looped effect ends by itself.
                case Hash.ANIMPOSTFX_PLAY: S.Streamed["postfx:" + Str(a, 0)] = -1; return null;
                case Hash.ANIMPOSTFX_STOP_ALL:
                    foreach (string key in S.Streamed.Keys.Where(k => k.StartsWith("postfx:")).ToList()) S.Streamed.Remove(key);
                    return null;
                case Hash.HAS_LOADED_MP_DATA_SET: return S.AudioFlags.Contains(AudioFlags.LoadMPData);

                // Wanted level
                case Hash.GET_PLAYER_WANTED_LEVEL: return S.Player.Wanted.WantedLevel;
                case Hash.SET_PLAYER_WANTED_LEVEL: S.PendingWantedLevel = I(a, 1); return null;
                case Hash.SET_PLAYER_WANTED_LEVEL_NOW: S.Player.Wanted.WantedLevel = S.PendingWantedLevel; return null;
                case Hash.GET_FAKE_WANTED_LEVEL: return S.FakeWantedLevel;
                case Hash.SET_FAKE_WANTED_LEVEL:
                    if (S.FakeWantedLevel != I(a, 0)) Sim.Print("wanted", $"fake level {I(a, 0)}");
                    S.FakeWantedLevel = I(a, 0);
                    return null;
                case Hash.GET_MAX_WANTED_LEVEL: return S.MaxWantedLevel;
                case Hash.SET_MAX_WANTED_LEVEL: S.MaxWantedLevel = I(a, 0); return null;
                case Hash.SET_WANTED_LEVEL_MULTIPLIER: return null;

                // Streaming
                case Hash.REQUEST_IPL: Sim.Request("ipl", Str(a, 0)); return null;
                case Hash.IS_IPL_ACTIVE: return Sim.IsLoaded("ipl", Str(a, 0));
                case Hash.REMOVE_IPL: Sim.Unload("ipl", Str(a, 0)); return null;
                case Hash.REQUEST_CLIP_SET: Sim.Request("clipset", Str(a, 0)); return null;
                case Hash.HAS_CLIP_SET_LOADED: return Sim.IsLoaded("clipset", Str(a, 0));
                case Hash.REMOVE_CLIP_SET: Sim.Unload("clipset", Str(a, 0)); return null;
                case Hash.REQUEST_NAMED_PTFX_ASSET: Sim.Request("ptfx", Str(a, 0)); return null;
                case Hash.HAS_NAMED_PTFX_ASSET_LOADED: return Sim.IsLoaded("ptfx", Str(a, 0));
                case Hash.REMOVE_NAMED_PTFX_ASSET: Sim.Unload("ptfx", Str(a, 0)); return null;
                case Hash.REQUEST_SCRIPT_AUDIO_BANK: Sim.Request("audiobank", Str(a, 0)); return Sim.IsLoaded("audiobank", Str(a, 0));
                case Hash.HAS_MODEL_LOADED: return Sim.IsLoaded("model", Sim.ModelName(I(a, 0))) || Sim.Entities.Values.Any(e => e.model.Hash == I(a, 0));
                case Hash.PREPARE_MUSIC_EVENT: Sim.Request("music", Str(a, 0)); return Sim.IsLoaded("music", Str(a, 0));
                case Hash.TRIGGER_MUSIC_EVENT: Sim.Print("music", Str(a, 0)); return true;
                case Hash.HAS_SCALEFORM_MOVIE_LOADED: return Sim.IsLoaded("scaleform", I(a, 0).ToString());
                case Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED: Sim.Unload("scaleform", ReadPointer(a, 0).ToString()); WritePointer(a, 0, 0); return null;

                // Interiors
                case Hash.GET_INTERIOR_AT_COORDS_WITH_TYPE:
                    {
                        string type = Str(a, 3) ?? "";
                        if (!S.Interiors.TryGetValue(type, out var interior))
                            S.Interiors[type] = interior = (Sim.HashKey("interior:" + type) & 0x7FFFFF | 0x10000, V(a, 0));
                        return interior.id;
                    }
                case Hash.IS_VALID_INTERIOR:
                    return S.Interiors.Any(i => i.Value.id == I(a, 0) && !S.InvalidInteriors.Contains(i.Key));
                case Hash.PIN_INTERIOR_IN_MEMORY:
                    if (!S.PinnedInteriors.ContainsKey(I(a, 0))) S.PinnedInteriors[I(a, 0)] = S.FrameCount;
                    return null;
                case Hash.UNPIN_INTERIOR: S.PinnedInteriors.Remove(I(a, 0)); return null;
                // An interior counts as ready once a frame has passed since it was pinned; in the
                // game, readiness waits on streaming.
                case Hash.IS_INTERIOR_READY: return S.PinnedInteriors.TryGetValue(I(a, 0), out int pinned) && S.FrameCount > pinned;
                case Hash.REFRESH_INTERIOR: return null;
                case Hash.ACTIVATE_INTERIOR_ENTITY_SET: S.EntitySets.Add((I(a, 0), Str(a, 1))); return null;
                case Hash.DEACTIVATE_INTERIOR_ENTITY_SET: S.EntitySets.Remove((I(a, 0), Str(a, 1))); return null;
                case Hash.IS_INTERIOR_ENTITY_SET_ACTIVE: return S.EntitySets.Contains((I(a, 0), Str(a, 1)));
                case Hash.GET_INTERIOR_FROM_ENTITY: return InteriorAt(E(a, 0));
                // Rooms are not modelled: the room key is always 0 and forcing or retaining a room
                // does nothing.
                case Hash.GET_ROOM_KEY_FROM_ENTITY: return 0;
                case Hash.FORCE_ROOM_FOR_ENTITY: case Hash.RETAIN_ENTITY_IN_INTERIOR: return null;
                case Hash.CREATE_MODEL_HIDE: S.ModelHides.Add($"{V(a, 0)} {I(a, 4)}"); return null;
                case Hash.REMOVE_MODEL_HIDE: S.ModelHides.Remove($"{V(a, 0)} {I(a, 4)}"); return null;

                // Doors system
                case Hash.ADD_DOOR_TO_SYSTEM: S.Doors[I(a, 0)] = (I(a, 1), V(a, 2), 1); return null;
                case Hash.IS_DOOR_REGISTERED_WITH_SYSTEM: return S.Doors.ContainsKey(I(a, 0));
                case Hash.REMOVE_DOOR_FROM_SYSTEM: S.Doors.Remove(I(a, 0)); return null;
                case Hash.DOOR_SYSTEM_SET_DOOR_STATE:
                    if (S.Doors.TryGetValue(I(a, 0), out var door)) S.Doors[I(a, 0)] = (door.model, door.position, I(a, 1));
                    return null;
                case Hash.DOOR_SYSTEM_SET_AUTOMATIC_DISTANCE: return null;

                // Entities
                case Hash.DOES_ENTITY_EXIST: return E(a, 0)?.Exists() ?? false;
                case Hash.GET_ENTITY_MODEL: return E(a, 0)?.model.Hash ?? 0;
                case Hash.GET_CLOSEST_OBJECT_OF_TYPE:
                    {
                        Vector3 at = V(a, 0);
                        Prop prop = Sim.Entities.Values.OfType<Prop>().Where(p => p.model.Hash == I(a, 4) && p.position.DistanceTo(at) <= F(a, 3))
                            .OrderBy(p => p.position.DistanceTo(at)).FirstOrDefault();
                        return prop?.Handle ?? 0;
                    }
                case Hash.SET_ENTITY_HEADING: if (E(a, 0) is Entity h) h.Heading = F(a, 1); return null;
                case Hash.FREEZE_ENTITY_POSITION: if (E(a, 0) is Entity f) f.IsPositionFrozen = B(a, 1); return null;
                case Hash.SET_ENTITY_COLLISION: case Hash.SET_ENTITY_COMPLETELY_DISABLE_COLLISION:
                    if (E(a, 0) is Entity c) c.IsCollisionEnabled = B(a, 1);
                    return null;
                case Hash.SET_ENTITY_CAN_BE_DAMAGED: if (E(a, 0) is Entity d) d.IsInvincible = !B(a, 1); return null;
                case Hash.SET_ENTITY_DYNAMIC: if (E(a, 0) is Entity y) y.dynamic = B(a, 1); return null;
                case Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_PED: return E(a, 0)?.damaged ?? false;
                case Hash.CLEAR_ENTITY_LAST_DAMAGE_ENTITY: if (E(a, 0) is Entity l) l.damaged = false; return null;
                // Physics, attachments, forced AI and animation updates and decals are not
                // modelled, so these natives do nothing here.
                case Hash.SET_USE_KINEMATIC_PHYSICS: case Hash.PROCESS_ENTITY_ATTACHMENTS: case Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE:
                case Hash.FORCE_PED_AI_AND_ANIMATION_UPDATE: case Hash.REMOVE_DECALS_IN_RANGE:
                    return null;

                // Peds
                case Hash.SET_PED_COMPONENT_VARIATION:
                    {
                        Ped ped = P(a, 0);
                        if (ped == null) return null;
                        ped.components[I(a, 1)] = (I(a, 2), I(a, 3));
                        if (ped == S.Player.Character) S.OutfitChanged = true;
                        return null;
                    }
                case Hash.SET_PED_PROP_INDEX:
                    if (P(a, 0) is Ped pp) pp.components[100 + I(a, 1)] = (I(a, 2), I(a, 3));
                    return null;
                case Hash.SET_PED_MAX_HEALTH: if (P(a, 0) is Ped mh) mh.MaxHealth = I(a, 1); return null;
                case Hash.SET_PED_MOVEMENT_CLIPSET: if (P(a, 0) is Ped mc) mc.MovementClipSet = Str(a, 1); return null;
                case Hash.SET_PED_STRAFE_CLIPSET: if (P(a, 0) is Ped sc) sc.StrafeClipSet = Str(a, 1); return null;
                case Hash.SET_PED_RELATIONSHIP_GROUP_HASH: if (P(a, 0) is Ped rg) rg.RelationshipGroup = new RelationshipGroup { Hash = I(a, 1) }; return null;
                // Combat settings, keep-task, movement overrides and simulated input gait have no
                // effect here.
                case Hash.SET_PED_COMBAT_ABILITY: case Hash.SET_PED_COMBAT_ATTRIBUTES: case Hash.SET_PED_USING_ACTION_MODE:
                case Hash.SET_PED_KEEP_TASK: case Hash.SET_MOVEMENT_MODE_OVERRIDE: case Hash.SIMULATE_PLAYER_INPUT_GAIT:
                    return null;
                case Hash.GET_PED_GROUP_INDEX: return P(a, 0)?.Group ?? 0;
                case Hash.SET_PED_AS_GROUP_LEADER: case Hash.SET_PED_AS_GROUP_MEMBER:
                    if (P(a, 0) is Ped gm) gm.Group = I(a, 1);
                    return null;
                case Hash.SET_PED_CAN_TELEPORT_TO_GROUP_LEADER: case Hash.SET_PED_NEVER_LEAVES_GROUP: case Hash.SET_GROUP_FORMATION_SPACING:
                    return null;
                case Hash.GIVE_WEAPON_COMPONENT_TO_PED:
                    if (P(a, 0) is Ped wp)
                    {
                        wp.Weapons.components.Add((unchecked((uint)I(a, 1)), I(a, 2)));
                        if (wp == S.Player.Character) Sim.Print("player", $"weapon component {Sim.ModelName(I(a, 2))} on {(WeaponHash)unchecked((uint)I(a, 1))}");
                    }
                    return null;
                case Hash.GET_PED_BONE_COORDS: return P(a, 0) is Ped bp ? Sim.BonePosition(bp, (Bone)I(a, 1), V(a, 2)) : Vector3.Zero;
                // The movement of the ped's animation this frame: a ped on its rope goes straight down.
                case Hash.GET_PED_EXTRACTED_DISPLACEMENT: return P(a, 0) is Ped xp && xp.task?.Kind == RappelDownWall ? new Vector3(0f, 0f, -xp.Speed * Sim.FrameMs / 1000f) : Vector3.Zero;
                case Hash.IS_PED_IN_COVER: return P(a, 0)?.inCover ?? false;
                case Hash.TASK_PUT_PED_DIRECTLY_INTO_COVER: if (P(a, 0) is Ped cp) cp.inCover = true; return null;
                case Hash.GET_ANIM_INITIAL_OFFSET_POSITION:
                    {
                        // Each clip starts at its own spot beside the scene: up to 1.5 m to either side, 0.6 m in front.
                        float side = (((uint)Sim.HashKey(Str(a, 0) + "/" + Str(a, 1)) >> 20 & 0xFF) / 255f - 0.5f) * 3f;
                        return V(a, 2) + Sim.Rotate(new Vector3(side, -0.6f, 0f), F(a, 7));
                    }
                // The clip's starting rotation is the scene rotation unchanged, whereas the game
                // reads it from the clip.
                case Hash.GET_ANIM_INITIAL_OFFSET_ROTATION: return V(a, 5);
                case Hash.IS_BULLET_IN_AREA: return S.Bullets.Any(b => b.DistanceTo(V(a, 0)) <= F(a, 3));

                // Tasks and sequences
                case Hash.GET_SCRIPT_TASK_STATUS: return P(a, 0)?.task?.Kind == I(a, 1) ? 1 : 7;
                case Hash.TASK_GO_STRAIGHT_TO_COORD:
                    if (P(a, 0) is Ped gp)
                    {
                        SetTask(gp, GoStraightToCoord, I(a, 5));
                        gp.task.Target = V(a, 1);
                        gp.task.TargetHeading = F(a, 6);
                    }
                    return null;
                case Hash.OPEN_SEQUENCE_TASK:
                    S.OpenSequence = Sim.NextHandle();
                    S.Sequences.Add(S.OpenSequence);
                    WritePointer(a, 0, S.OpenSequence);
                    return null;
                case Hash.CLOSE_SEQUENCE_TASK: S.OpenSequence = 0; return null;
                case Hash.CLEAR_SEQUENCE_TASK: S.Sequences.Remove(ReadPointer(a, 0)); WritePointer(a, 0, 0); return null;
                // With a duration of 0 the task has no time limit here, whereas in the game it
                // ends when the sequence's last step does.
                case Hash.TASK_PERFORM_SEQUENCE: SetTask(P(a, 0), PerformSequence, 0); return null;
                // The duration argument is ignored: every clip lasts 2000 ms here, whereas the
                // game uses the given duration or the clip's own length.
                case Hash.TASK_PLAY_ANIM: case Hash.TASK_PLAY_ANIM_ADVANCED:
                    // Ped 0 means a step of the open sequence, which the ped performs as one task.
                    if (I(a, 0) != 0) SetTask(P(a, 0), PlayAnim, 2000);
                    return null;

                // Cutscenes and SRLs
                case Hash.REQUEST_CUTSCENE:
                    if (S.Cutscene != Str(a, 0)) Sim.Unload("cutscene", S.Cutscene);
                    S.Cutscene = Str(a, 0);
                    Sim.Request("cutscene", S.Cutscene);
                    return null;
                case Hash.HAS_CUTSCENE_LOADED: return Sim.IsLoaded("cutscene", S.Cutscene);
                case Hash.HAS_THIS_CUTSCENE_LOADED: case Hash.HAS_CUT_FILE_LOADED: return Sim.IsLoaded("cutscene", Str(a, 0));
                case Hash.REMOVE_CUT_FILE: Sim.Unload("cutscene", Str(a, 0)); return null;
                case Hash.REMOVE_CUTSCENE:
                    Sim.EndCutscene();
                    Sim.Unload("cutscene", S.Cutscene);
                    S.Cutscene = null;
                    return null;
                case Hash.REGISTER_ENTITY_FOR_CUTSCENE: return null;
                case Hash.START_CUTSCENE: case Hash.START_CUTSCENE_AT_COORDS:
                    if (Sim.IsLoaded("cutscene", S.Cutscene))
                    {
                        S.CutsceneStart = S.GameTime;
                        Sim.Print("cutscene", $"started {S.Cutscene}");
                    }
                    return null;
                case Hash.IS_CUTSCENE_ACTIVE: case Hash.IS_CUTSCENE_PLAYING: return S.CutsceneStart >= 0;
                case Hash.GET_CUTSCENE_TIME: return S.CutsceneStart >= 0 ? S.GameTime - S.CutsceneStart : 0;
                // Every cutscene lasts CutsceneDuration, 10 seconds, here, whereas the game gives
                // each cutscene its own length.
                case Hash.GET_CUTSCENE_TOTAL_DURATION: return Sim.IsLoaded("cutscene", S.Cutscene) ? CutsceneDuration : 0;
                case Hash.STOP_CUTSCENE_IMMEDIATELY: Sim.EndCutscene(); return null;
                case Hash.PREFETCH_SRL: case Hash.BEGIN_SRL: Sim.Request("srl", Str(a, 0)); S.Srl = Str(a, 0); return null;
                case Hash.IS_SRL_LOADED: return Sim.IsLoaded("srl", S.Srl);
                case Hash.END_SRL: Sim.Unload("srl", S.Srl); S.Srl = null; return null;

                // Audio
                case Hash.PLAY_SOUND_FRONTEND: Sound(Str(a, 1), Str(a, 2)); return null;
                case Hash.PLAY_SOUND_FROM_ENTITY: Sound(Str(a, 1), Str(a, 3)); return null;
                case Hash.PLAY_SOUND_FROM_COORD: Sound(Str(a, 1), Str(a, 5)); return null;
                // Sounds finish at once here; the game answers false while a sound is still
                // playing.
                case Hash.HAS_SOUND_FINISHED: return true;
                case Hash.START_AUDIO_SCENE: S.AudioScene = Str(a, 0); return true;
                case Hash.STOP_AUDIO_SCENE: if (S.AudioScene == Str(a, 0)) S.AudioScene = null; return null;
                case Hash.SET_AMBIENT_ZONE_STATE_PERSISTENT:
                    if (B(a, 1) ? S.AmbientZones.Add(Str(a, 0)) : S.AmbientZones.Remove(Str(a, 0)))
                        Sim.Print("sound", $"{Str(a, 0)} {(B(a, 1) ? "on" : "off")}");
                    return null;
                case Hash.SET_CONTROL_SHAKE: return null;

                // Particle effects
                case Hash.USE_PARTICLE_FX_ASSET: return null;
                case Hash.START_PARTICLE_FX_LOOPED_AT_COORD: return StartEffect(Str(a, 0), $"at {V(a, 1)}", true);
                case Hash.START_PARTICLE_FX_NON_LOOPED_AT_COORD: StartEffect(Str(a, 0), $"at {V(a, 1)}", false); return true;
                case Hash.START_PARTICLE_FX_NON_LOOPED_ON_ENTITY: StartEffect(Str(a, 0), $"on {E(a, 1)}", false); return true;
                case Hash.DOES_PARTICLE_FX_LOOPED_EXIST: return S.LoopedEffects.ContainsKey(I(a, 0));
                case Hash.STOP_PARTICLE_FX_LOOPED:
                    if (S.LoopedEffects.TryGetValue(I(a, 0), out string effect)) Sim.Print("effect", $"stopped {effect}");
                    S.LoopedEffects.Remove(I(a, 0));
                    return null;
                // Evolution, colour and alpha of looped effects are not modelled.
                case Hash.SET_PARTICLE_FX_LOOPED_EVOLUTION: case Hash.SET_PARTICLE_FX_LOOPED_COLOUR: case Hash.SET_PARTICLE_FX_LOOPED_ALPHA:
                    return null;

                // Blips, cameras, minimap, ropes
                case Hash.ADD_BLIP_FOR_RADIUS: return Sim.AddBlip(V(a, 0), null, F(a, 3)).Handle;
                case Hash.HIDE_MINIMAP_EXTERIOR_MAP_THIS_FRAME: return null;
                case Hash.UNLOCK_MINIMAP_ANGLE: S.MinimapAngleLocked = false; return null;
                case Hash.IS_MP_HEIST_CAM_ACTIVE: return false;
                case Hash.DEACTIVATE_MP_HEIST_CAM: return null;
                case Hash.LOCK_MINIMAP_ANGLE: S.MinimapAngleLocked = true; return null;
                case Hash.ADD_ROPE:
                    {
                        int rope = Sim.NextHandle();
                        S.Ropes.Add(rope);
                        return rope;
                    }
                case Hash.TASK_RAPPEL_DOWN_WALL_USING_CLIPSET_OVERRIDE:
                    if (P(a, 0) is Ped rp)
                    {
                        SetTask(rp, RappelDownWall, 0);
                        rp.task.Target = new Vector3(rp.position.X, rp.position.Y, F(a, 7));
                        rp.task.RopeHandle = I(a, 8);
                    }
                    return null;
                case Hash.DOES_ROPE_EXIST: return S.Ropes.Contains(ReadPointer(a, 0));
                case Hash.DELETE_ROPE: S.Ropes.Remove(ReadPointer(a, 0)); WritePointer(a, 0, 0); return null;
            }

            if ((ulong)hash == 0x332B562EB20B5999) return null; // the cover entry set-up before TASK_PUT_PED_DIRECTLY_INTO_COVER
            // Any native without a case throws here, where the game would run it, so each new
            // native the mod calls needs a case above.
            throw new NotSupportedException($"native {hash} (0x{(ulong)hash:X16}) is not in the stand-in game");
        }
    }
}
