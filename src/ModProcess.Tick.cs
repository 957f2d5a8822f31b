/*
 * Runs the heist mod as a per-tick state machine keyed on Index. The stages are: idle near an
 * entry marker, a lobby menu, loading interiors and music, playing an intro cutscene chosen by
 * approach, and finally handing every tick to HeistFinaleControl. Each case does one tick of work
 * and advances Index only once its conditions hold, so the loading stages poll until the game
 * reports assets ready. Fields such as EntryBlip, EntryCam, FrontendLobbyMenu, Interiors,
 * PrefetchedSrl and CutsceneInit carry state between ticks. Index normally steps forward by one,
 * except that the lobby's Closed handler sets it back to 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Diagnostics;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars;
using BillsyLiamGTA.Common.SHVDN.Player;
using BillsyLiamGTA.Common.SHVDN.Scaleform;
using BillsyLiamGTA.Common.SHVDN.Scaleform.Frontend;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        /// <summary>
        /// Called once per tick. It is unsafe because case 1 passes the address of a local int to
        /// the sequence-task natives.
        /// </summary>
        private unsafe void OnTick(object sender, EventArgs e)
        {
            // Index selects the current stage. Any value outside 0 to 7 falls to default and does
            // nothing.
            switch (Index)
            {
                default:

                    break;

                // Idle stage: it keeps the entry blip in step with the mission flag, draws the
                // marker, and starts the lobby when the player presses the context control at the
                // marker.
                case 0:

                    // The mission flag gates the whole stage. While another mission runs, the blip
                    // is deleted and no marker or prompt is shown.
                    bool onMission = Function.Call<bool>(Hash.GET_MISSION_FLAG);

                    // The blip is created on the first tick with no mission active. It is created
                    // again whenever EntryBlip has been nulled, whether by a mission or by
                    // entering the lobby and later returning to Index 0.
                    if (EntryBlip == null && !onMission)
                    {
                        EntryBlip = World.CreateBlip(EntryMarkerPosition);

                        EntryBlip.Sprite = (BlipSprite)617;
                        EntryBlip.Color = (BlipColor)50;
                        EntryBlip.Name = "Belle's Diamond Casino Heist";
                        // A short-range blip only shows on the radar when the player is nearby.
                        EntryBlip.IsShortRange = true;
                    }
                    else if (EntryBlip != null && EntryBlip.Exists() && !onMission)
                    {
                        // One distance drives two thresholds: under 300 shows the help text and
                        // the marker, and under 1.5 shows the start prompt.
                        float distEntry = Game.Player.Character.Position.DistanceTo(EntryMarkerPosition);

                        if (distEntry < 300f)
                        {
                            // Nothing here clears ShownNearbyHelpText, so the availability message
                            // appears only the first time the player comes within 300 in a
                            // session.
                            if (!ShownNearbyHelpText)
                            {
                                Screen.ShowHelpText
                                (
                                    $"Belle's Diamond Casino Heist is now available at ~HUD_COLOUR_PURPLE~~BLIP_BAT_HACK_JEWEL~.", 8000, true, false
                                );
                                ShownNearbyHelpText = true;
                            }
                            // World.DrawMarker lasts a single frame, so it has to be drawn again
                            // on every tick while the player is in range.
                            World.DrawMarker(MarkerType.VerticalCylinder, EntryMarkerPosition, Vector3.Zero, Vector3.Zero, new Vector3(1f, 1f, 0.8f), Color.FromArgb(255, 114, 204, 114));
                        }
                        // The prompt appears only when the player is standing still enough (not
                        // sprinting or jumping) and the screen is fully faded in. This keeps the
                        // lobby from starting mid-fade or mid-leap.
                        if (distEntry < 1.5f && !Game.Player.Character.IsSprinting && !Game.Player.Character.IsJumping && Screen.IsFadedIn)
                        {
                            Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to start Belle's Diamond Casino Heist.");

                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                // Passing false freezes the rendered frame. The camera change and
                                // the teleport in case 1 are therefore hidden until case 1 passes
                                // true again.
                                Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);

                                // Nulling the blip after deleting it lets case 0 build a fresh one
                                // if the player backs out of the lobby.
                                EntryBlip.Delete();
                                EntryBlip = null;

                                Screen.ClearHelpText();

                                // The HUD and radar stay hidden through the lobby and loading. The
                                // Closed handler or the end of the cutscene turns them back on.
                                Function.Call(Hash.DISPLAY_HUD, false);
                                Function.Call(Hash.DISPLAY_RADAR, false);

                                {
                                    // The current outfit and weapons are saved so the Closed
                                    // handler can restore them with the matching Get calls. The
                                    // two flags record that a saved copy exists.
                                    PlayerManager.SetPreviousPlayerPedOutfit();
                                    HasPreviousPlayerPedOutfitSet = true;

                                    PlayerManager.SetPreviousPlayerPedWeapons();
                                    HasPreviousPlayerPedWeaponsSet = true;

                                    Model entryModel = Game.Player.Character.Model;

                                    // Only the two freemode models can wear heist outfits. A
                                    // random index from 0 up to but not including
                                    // OutfitOptions.Length is chosen; with four outfits that is 0
                                    // to 3. The same value later becomes the outfit slider's
                                    // starting position.
                                    if (entryModel == PedHash.FreemodeMale01 || entryModel == PedHash.FreemodeFemale01)
                                    {
                                        ScriptOutfitSelection = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, OutfitOptions.Length);

                                        SetPlayerPedHeistOutfit(ScriptOutfitSelection);
                                    }
                                    else
                                    {
                                        // Any other model gets only a bag variant, since the
                                        // outfit slider is not offered to it.
                                        BagManager.SetBagFromVariantType(Game.Player.Character, BagManager.BagVariantTypes.PillBox);
                                    }
                                }

                                // A fixed scripted camera becomes the lobby backdrop. It is
                                // deleted by the Closed handler or in case 4.
                                EntryCam = Camera.Create(ScriptedCameraNameHash.DefaultScriptedCamera, new Vector3(930.28f, 43.84f, 81.6f), new Vector3(0f, 0f, -130f), 50f, true, EulerRotationOrder.YXZ);
                                ScriptCameraDirector.StartRendering();

                                // Setup continues on the next tick, in case 1.
                                Index++;
                            }
                        }
                    }

                    else if (EntryBlip != null && EntryBlip.Exists() && onMission)
                    {
                        EntryBlip.Delete();
                        EntryBlip = null;
                    }

                    break;

                // Requests the pose animation dictionary every tick. The rest runs once, only
                // after it has loaded and the player is alive.
                case 1:

                    Extensions.RequestAnimDict(AnimDicts[0]);

                    if (Extensions.HasAnimDictLoaded(AnimDicts[0]) && Game.Player.Character.IsAlive)
                    {
                        {
                            // Control is taken away and the player is forced unarmed for the
                            // lobby. Control is given back in the Closed handler or after the
                            // cutscene.
                            Game.Player.SetControlState(false, SetPlayerControlFlags.None);
                            Game.Player.Character.CanSwitchWeapons = false;
                            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                        }

                        Game.Player.Character.Position = PlayerPosePosition;
                        Game.Player.Character.Rotation = PlayerPoseRotation;

                        // The lobby colour grade is applied at full strength. The ready and Closed
                        // handlers both clear it.
                        Function.Call(Hash.SET_TIMECYCLE_MODIFIER, "MP_corona_selection");
                        Function.Call(Hash.SET_TIMECYCLE_MODIFIER_STRENGTH, 1f);

                        // OPEN_SEQUENCE_TASK writes a new sequence id into this local through its
                        // address. Tasks given to ped 0 are added to the open sequence: the intro
                        // animation, then a looping idle. The sequence is then closed and
                        // performed by the player, and CLEAR_SEQUENCE_TASK releases the id.
                        int sequence = 0;
                        Function.Call(Hash.OPEN_SEQUENCE_TASK, (void*)&sequence);

                        Function.Call(Hash.TASK_PLAY_ANIM_ADVANCED, 0, AnimDicts[0], "single_team_intro_boss", PlayerPosePosition.X, PlayerPosePosition.Y, PlayerPosePosition.Z, PlayerPoseRotation.X, PlayerPoseRotation.Y, PlayerPoseRotation.Z, 8f, 8f, -1, 0, 2, 0);

                        Function.Call(Hash.TASK_PLAY_ANIM, 0, AnimDicts[0], "single_team_loop_boss", 8f, 8f, -1, 1, 1f, true, true, true);

                        Function.Call(Hash.CLOSE_SEQUENCE_TASK, sequence);

                        Function.Call(Hash.TASK_PERFORM_SEQUENCE, Game.Player.Character, sequence);

                        Function.Call(Hash.CLEAR_SEQUENCE_TASK, (void*)&sequence);

                        // Rendering resumes only now, so the player first appears already posed in
                        // front of the lobby camera.
                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);

                        {
                            string frontendTitle = "Belle's Diamond Casino Heist (Legacy)";

                            // The title checks for GTA5_Enhanced.exe by a relative path, so the
                            // result depends on the working directory.
                            if (File.Exists("GTA5_Enhanced.exe"))
                            {
                                frontendTitle = "Belle's Diamond Casino Heist (Enhanced)";
                            }

                            FrontendLobbyMenu = new FrontendLobbyMenu(frontendTitle, "Pull off the most sophisticated and daring robbery the city of Los Santos has ever seen in Belle's Diamond Casino Heist.", new Dictionary<int, int>
                            {
                                { 1, 21 }
                            });

                            FrontendLobbyMenu.AddHeading(new FrontendMenuHeading("OPTIONS", 1f));
                            FrontendLobbyMenu.AddHeading(new FrontendMenuHeading("PLAYER", 2f));

                            // ScriptApproachSelection is written only when the slider changes,
                            // even though the slider starts at index 0.
                            FrontendLobbyMenuSliderItem<string> approachItem = new FrontendLobbyMenuSliderItem<string>
                            (
                                "Approach", "Choose your Approach.", ApproachOptions.ToList(), 0
                            );
                            approachItem.ValueChanged += (object s, FrontendMenuSliderItemValueChangedArgs<string> args) =>
                            {
                                ScriptApproachSelection = args.Index;
                            };

                            // The slider starts at the outfit chosen at random in case 0. Every
                            // change dresses the player again at once.
                            FrontendLobbyMenuSliderItem<string> outfitItem = new FrontendLobbyMenuSliderItem<string>
                            (
                                "Outfit", "Choose your Outfit. Only works with Freemode Multiplayer Models.", OutfitOptions.ToList(), ScriptOutfitSelection
                            );
                            outfitItem.ValueChanged += (object s, FrontendMenuSliderItemValueChangedArgs<string> args) =>
                            {
                                ScriptOutfitSelection = args.Index;

                                SetPlayerPedHeistOutfit(ScriptOutfitSelection);
                            };

                            // FrontendWLDescriptions is indexed in step with WeaponLoadoutOptions,
                            // so it needs at least as many entries. The description is rebuilt on
                            // every change.
                            FrontendLobbyMenuSliderItem<string> weaponItem = new FrontendLobbyMenuSliderItem<string>
                            (
                                "Weapon Loadout",
                                $"Weapon Loadout: {FrontendWLDescriptions[0]}",
                                WeaponLoadoutOptions.ToList(), 0
                            );
                            weaponItem.ValueChanged += (object s, FrontendMenuSliderItemValueChangedArgs<string> args) =>
                            {
                                ScriptWeaponLoadoutSelection = args.Index;

                                weaponItem.Description = $"Weapon Loadout: {FrontendWLDescriptions[args.Index]}";
                            };

                            // IsHalloween selects the music in case 3, plus the clock, weather and
                            // celebration colours in case 6. The label flips to show what the next
                            // press will do.
                            FrontendLobbyMenuItem halloweenItem = new FrontendLobbyMenuItem("Enable Halloween Mode", "Toggles the Halloween mode.");
                            halloweenItem.Activated += (object s, FrontendMenuItemActivatedArgs args) =>
                            {
                                IsHalloween = !IsHalloween;

                                halloweenItem.Text = IsHalloween ? "Disable Halloween Mode" : "Enable Halloween Mode";
                            };

                            FrontendLobbyMenuItem readyItem = new FrontendLobbyMenuItem("Ready to Play", "Once you're ready, click here to start the Heist Finale.");
                            readyItem.Color = HudColor.Purple;
                            // The ready handler runs during FrontendLobbyMenu.Process in case 2.
                            // It tears down the lobby and moves Index from 2 to 3.
                            readyItem.Activated += (object s, FrontendMenuItemActivatedArgs args) =>
                            {
                                Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);

                                Function.Call
                                (
                                    Hash.ANIMPOSTFX_PLAY, "MP_job_load", 0, false
                                );
                                Extensions.StartAudioScene("CREATOR_SCENES_AMBIENCE");
                                Function.Call
                                (
                                    Hash.PLAY_SOUND_FRONTEND, -1, "SCREEN_FLASH", "CELEBRATION_SOUNDSET", false
                                );

                                Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);
                                
                                // A selection of 5 means a random approach from 0 to 4, since the
                                // upper bound is excluded. Any other selection is cast directly;
                                // for example, 2 becomes (Approaches)2.
                                Approach = ScriptApproachSelection == 5 ? (Approaches)Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 5) : (Approaches)ScriptApproachSelection;

                                // Loadouts 0, 1 and 2 each give a fixed set of weapons. Any other
                                // value gives none.
                                switch (ScriptWeaponLoadoutSelection)
                                {
                                    case 0:

                                        Game.Player.Character.Weapons.Give(WeaponHash.StunGunMultiplayer, 20000, true, true);
                                        Game.Player.Character.Weapons.Give(WeaponHash.Pistol, 2000, true, true);
                                        // Each suppressor is attached after its weapon is given,
                                        // because the component belongs to a weapon the ped must
                                        // already hold.
                                        Function.Call(Hash.GIVE_WEAPON_COMPONENT_TO_PED, Game.Player.Character, (uint)WeaponHash.Pistol, Extensions.GetHashKey("COMPONENT_AT_PI_SUPP_02"));
                                        Game.Player.Character.Weapons.Give(WeaponHash.MicroSMG, 2000, true, true);
                                        Function.Call(Hash.GIVE_WEAPON_COMPONENT_TO_PED, Game.Player.Character, (uint)WeaponHash.MicroSMG, Extensions.GetHashKey("COMPONENT_AT_AR_SUPP_02"));

                                        break;

                                    case 1:

                                        Game.Player.Character.Weapons.Give(WeaponHash.CeramicPistol, 2000, true, true);
                                        Game.Player.Character.Weapons.Give(WeaponHash.MicroSMG, 2000, true, true);

                                        break;

                                    case 2:

                                        Game.Player.Character.Weapons.Give(WeaponHash.Molotov, 15, true, true);
                                        Game.Player.Character.Weapons.Give(WeaponHash.SMG, 2000, true, true);
                                        Game.Player.Character.Weapons.Give(WeaponHash.PumpShotgun, 2000, true, true);

                                        break;
                                }

                                FuckOffFrontend();

                                // Script.Wait pauses this script for 500 to 1000 ms inside the
                                // handler before the loading prompt appears.
                                Script.Wait(Extensions.GetRandomIntInRange(500, 1000));

                                Extensions.RemoveAnimDict(AnimDicts[0]);

                                // Any prompt still showing is hidden first, so only the new
                                // message is displayed.
                                if (LoadingPrompt.IsActive)
                                {
                                    LoadingPrompt.Hide();
                                }
                                LoadingPrompt.Show("Initializing Heist Finale", LoadingSpinnerType.RegularClockwise);

                                // LoadMPData is requested here. Case 3 sets it again on every tick
                                // where its load check still reports false.
                                Audio.SetAudioFlag(AudioFlags.LoadMPData, true);
                                Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
                                Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);

                                Respawn.SetRespawnStat(false);

                                // This timestamp starts the 30-second limit that case 3 enforces.
                                InitializeFinaleGameTime = Game.GameTime;

                                Script.Wait(500);

                                // The player is moved to the position given for the chosen
                                // approach and frozen there while the interiors load.
                                Game.Player.Character.Position = GetPlayerPedHeistInitializePosition();
                                Game.Player.Character.IsPositionFrozen = true;

                                // A fresh eight-slot array is made for the interior handles. Case
                                // 4 throws unless its length matches InteriorCoords and IPLs.
                                Interiors = new int[8];

                                // Advancing Index here ends case 2's menu processing, and the next
                                // tick runs case 3.
                                Index++;
                            };

                            FrontendLobbyMenuItem discordItem = new FrontendLobbyMenuItem("Discord", "Need support with the mod? Or just want to join my server.");
                            discordItem.Color = HudColor.Blue;
                            // Opens the support link in the default browser through shell
                            // execution and shows a note in the item description.
                            discordItem.Activated += (object s, FrontendMenuItemActivatedArgs args) =>
                            {
                                discordItem.Description = "Opening your browser.";

                                ProcessStartInfo psi = new ProcessStartInfo
                                {
                                    FileName = "https://invite.example/support",
                                    UseShellExecute = true
                                };
                                System.Diagnostics.Process.Start(psi);
                            };

                            FrontendLobbyMenu.AddItem(approachItem);

                            // The outfit item is added only for freemode models, matching the
                            // check in case 0. The order of the AddItem calls sets the menu order.
                            if (Game.Player.Character.Model == PedHash.FreemodeMale01 || Game.Player.Character.Model == PedHash.FreemodeFemale01)
                            {
                                FrontendLobbyMenu.AddItem(outfitItem);
                            }

                            FrontendLobbyMenu.AddItem(weaponItem);
                            FrontendLobbyMenu.AddItem(halloweenItem);
                            FrontendLobbyMenu.AddItem(readyItem);
                            FrontendLobbyMenu.AddItem(discordItem);

                            // Backing out of the lobby undoes everything from cases 0 and 1 and
                            // ends with Index at 0.
                            FrontendLobbyMenu.Closed += (object s, FrontendLobbyMenuClosedArgs args) =>
                            {
                                Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);

                                ResetFrontendScriptGlobals();

                                // Nulling the menu, and the Index reset below, keep case 2 from
                                // processing a closed menu.
                                FrontendLobbyMenu = null;

                                Game.Player.Character.Task.ClearAllImmediately();

                                Extensions.RemoveAnimDict(AnimDicts[0]);

                                // The fade starts only if one is not already under way.
                                // Script.Wait(0) then yields a frame before the player is moved.
                                if (!Screen.IsFadingOut && !Screen.IsFadedOut)
                                {
                                    Screen.FadeOut(0);
                                }
                                Script.Wait(0);

                                // The player is put back on the entry marker, inside the 1.5
                                // range, so case 0 offers the prompt again once the screen is
                                // faded in.
                                Game.Player.Character.Position = EntryMarkerPosition;
                                Game.Player.Character.Heading = 0f;

                                {
                                    GameplayCamera.RelativeHeading = 0f;
                                    GameplayCamera.RelativePitch = 1f;
                                }

                                ScriptCameraDirector.StopRendering(false);

                                if (EntryCam != null && EntryCam.Exists())
                                {
                                    EntryCam.Delete();
                                    EntryCam = null;
                                }

                                Function.Call(Hash.DISPLAY_HUD, true);
                                Function.Call(Hash.DISPLAY_RADAR, true);

                                // Restores the outfit and weapons saved in case 0.
                                PlayerManager.GetPreviousPlayerPedOutfit();
                                PlayerManager.GetPreviousPlayerPedWeapons();

                                Script.Wait(2000);

                                Function.Call((Hash)0x477D5D63E63ECA5D, Function.Call<int>(Hash.PLAYER_ID), 1f, 2000, 1f, 1, 0);

                                // The script fades in over 500 ms and yields one frame at a time
                                // until the fade finishes, before handing back control.
                                if (!Screen.IsFadingIn && !Screen.IsFadedIn)
                                {
                                    Screen.FadeIn(500);
                                }
                                while (!Screen.IsFadedIn)
                                {
                                    Script.Wait(0);
                                }

                                Game.Player.SetControlState(true, SetPlayerControlFlags.None);
                                Game.Player.Character.CanSwitchWeapons = true;

                                Index = 0;
                            };

                            // Another pause-menu screen that is not the corona version is closed
                            // first, so the lobby can open.
                            if (Function.Call<bool>(Hash.IS_PAUSE_MENU_ACTIVE) && Function.Call<int>(Hash.GET_CURRENT_FRONTEND_MENU_VERSION) != Extensions.GetHashKey("FE_MENU_VERSION_CORONA"))
                            {
                                Function.Call(Hash.SET_PAUSE_MENU_ACTIVE, false);
                            }

                            FrontendLobbyMenu.Show();

                            // Index moves to 2 only after the menu is shown. If the dictionary
                            // never loads or the player is dead, this stage simply repeats.
                            Index++;
                        }
                    }

                    break;

                // Feeds input to the lobby every tick until the ready or Closed handler changes
                // Index.
                case 2:

                    FrontendLobbyMenu.Process();

                    break;

                // Waits for audio data, interiors and the first music event. It gives up after
                // 30000 ms; with a start time of 100000, the throw happens at GameTime 130001.
                case 3:

                    if (Game.GameTime - InitializeFinaleGameTime > 30000)
                    {
                        throw new TimeoutException("[ModProcess]: Timed out while initializing Heist Finale. If this issue persists, please report it.");
                    }
                    
                    // While this check reports false, LoadMPData is requested again and the stage
                    // cannot advance.
                    bool loaded = Function.Call<bool>((Hash)0x544810ED9DB6BBE6);

                    if (!loaded)
                    {
                        Audio.SetAudioFlag(AudioFlags.LoadMPData, true);
                    }

                    {
                        // The pair of music events depends on IsHalloween. Only the first must be
                        // prepared; both are triggered together.
                        string[] soundEvents = new string[2];

                        if (IsHalloween)
                        {
                            soundEvents[0] = "SMG_MP_INFERNO_START_MUSIC";
                            soundEvents[1] = "SMG_MP_INFERNO_START_MD";
                        }
                        else
                        {
                            soundEvents[0] = "MP_CHF_START";
                            soundEvents[1] = "MP_CHF_SUSPENSE_LOW";
                        }

                        // PrepareInteriors is called on every tick before anything else. Because
                        // of short-circuiting, the music event is prepared only on ticks where
                        // PrepareInteriors and the audio check both succeed.
                        if (PrepareInteriors() && loaded && Extensions.PrepareMusicEvent(soundEvents[0]))
                        {
                            LoadInteriors();

                            Extensions.TriggerMusicEvent(soundEvents[0]);

                            Extensions.TriggerMusicEvent(soundEvents[1]);

                            Index++;
                        }
                    }

                    break;

                // Checks the interior arrays, waits for every interior to be ready, then dresses
                // the vault and spawns the scene.
                case 4:

                    if (Interiors != null)
                    {
                        if (Interiors.Length == InteriorCoords.Length && InteriorCoords.Length == IPLs.Length)
                        {
                            // TrueForAll needs every one of the handles in Interiors to report
                            // ready. Otherwise this tick breaks out and the check repeats on the
                            // next.
                            if (Array.TrueForAll(Interiors, p => Function.Call<bool>(Hash.IS_INTERIOR_READY, p)))
                            {
                                // The vault entity set is applied to the handle in slot 4, and the
                                // interior is refreshed so the change appears.
                                Function.Call(Hash.ACTIVATE_INTERIOR_ENTITY_SET, Interiors[4], "set_vault_dressing");
                                Function.Call(Hash.REFRESH_INTERIOR, Interiors[4]);

                                // Hides the vault wall damage model within a 25-unit radius of the
                                // point. CreatedWallDamageHide records that the hide was created.
                                Function.Call(Hash.CREATE_MODEL_HIDE, 2504.961f, -240.3102f, -70.07f, 25f, Extensions.GetHashKey("ch_prop_ch_vault_wall_damage"), true);
                                CreatedWallDamageHide = true;

                                // SpawnEntities runs before SetupGroup.
                                SpawnEntities();

                                SetupGroup();

                                // After a random 3 to 6 second wait, the lobby camera is removed.
                                // Clearing tasks ends the looping lobby pose.
                                Script.Wait(Extensions.GetRandomIntInRange(3000, 6000));

                                ScriptCameraDirector.StopRendering(false);

                                if (EntryCam != null && EntryCam.Exists())
                                {
                                    EntryCam.Delete();
                                    EntryCam = null;
                                }

                                Game.Player.Character.Task.ClearAllImmediately();

                                if (LoadingPrompt.IsActive)
                                {
                                    LoadingPrompt.Hide();
                                }
                                LoadingPrompt.Show("Loading Cutscene", LoadingSpinnerType.RegularClockwise);

                                Index++;
                            }

                            // This break is reached only when the lengths match. The two throws
                            // cover a length mismatch and a null array.
                            break;
                        }
                        else
                        {
                            throw new InvalidOperationException("[ModProcess]: Interiors, InteriorCoords and IPLs arrays are not the same length. If this issue persists, please report it.");
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("[ModProcess]: Interiors array is null. If this issue persists, please report it.");
                    }

                // Loads the approach's intro cutscene and its streaming list, sets up the peds and
                // starts the cutscene.
                case 5:

                    {
                        string cutsceneString = GetIntroCutsceneString();

                        // The string "INVALID" is treated as a failure and throws.
                        if (cutsceneString == "INVALID")
                        {
                            throw new InvalidOperationException("[ModProcess]: Intro cutscene string equals 'INVALID'. If this issue persists, please report it.");
                        }

                        // PrefetchedSrl makes this cleanup and prefetch run once per cutscene: any
                        // loaded cutscene or streaming list is dropped first. Case 6 clears the
                        // flag again.
                        if (!PrefetchedSrl)
                        {
                            if (Function.Call<bool>(Hash.HAS_CUTSCENE_LOADED))
                            {
                                Function.Call(Hash.REMOVE_CUTSCENE);
                            }

                            if (Function.Call<bool>(Hash.IS_SRL_LOADED))
                            {
                                Function.Call(Hash.END_SRL);
                            }

                            Function.Call(Hash.PREFETCH_SRL, cutsceneString);

                            Function.Call(Hash.BEGIN_SRL, cutsceneString);

                            PrefetchedSrl = true;
                        }

                        // The cutscene is requested on every tick until the check below succeeds.
                        Function.Call(Hash.REQUEST_CUTSCENE, cutsceneString, 8);

                        // Starts only once the named cutscene and the streaming list are both
                        // loaded.
                        if (Function.Call<bool>(Hash.HAS_THIS_CUTSCENE_LOADED, cutsceneString) && PrefetchedSrl && Function.Call<bool>(Hash.IS_SRL_LOADED))
                        {
                            if (LoadingPrompt.IsActive)
                            {
                                LoadingPrompt.Hide();
                            }

                            {
                                CutsceneTools.PlayerPedModelSet();
                            }

                            {
                                // The outfits of MP_1 and MP_2 are set up for the cutscene.
                                // CutsceneShouldSetModelBack tells case 6 to undo this exactly
                                // once.
                                CutsceneTools.InitCutscenePedCompArrays();

                                CutsceneTools.SetPedOutfitCutscene("MP_1", Game.Player.Character);
                                CutsceneTools.SetPedOutfitCutscene("MP_2", Belle);

                                CutsceneShouldSetModelBack = true;
                            }

                            {
                                // Each known cutscene registers its own extra named entities.
                                // HS3F_SUB_VLT registers the vault door only if it exists; any
                                // other string adds nothing.
                                switch (cutsceneString)
                                {
                                    case "HS3F_MUL_RP1":

                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "Player_Rope_3", 3, 0, 64);
                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "Player_Rope_4", 3, 0, 64);
                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "Player_Pulley_3", 3, 0, 64);
                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "Player_Pulley_4", 3, 0, 64);

                                        break;


                                    case "HS3F_DIR_ENT":

                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "Player_SMG_3", 3, 0, 64);
                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "Player_SMG_4", 3, 0, 64);
                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "Player_Mag_3", 3, 0, 64);
                                        Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "Player_Mag_4", 3, 0, 64);

                                        break;

                                    case "HS3F_SUB_VLT":

                                        if (VaultDoor != null && VaultDoor.Exists())
                                        {
                                            Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, VaultDoor, "vault_door", 0, 0, 64);
                                        }

                                        break;
                                }

                                // The player and Belle are registered under MP_1 and MP_2,
                                // matching the outfit calls above. MP_3 and MP_4 get no entity.
                                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, Game.Player.Character, "MP_1", 0, 0, 64);
                                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, Belle, "MP_2", 0, 0, 64);
                                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "MP_3", 3, 0, 64);
                                Function.Call(Hash.REGISTER_ENTITY_FOR_CUTSCENE, 0, "MP_4", 3, 0, 64);

                                Function.Call(Hash.START_CUTSCENE, 8);

                                Index++;
                            }
                        }

                        break;
                    }

                // While the cutscene runs, skipping is blocked and one-time setup happens.
                // Separately, every tick checks whether the cutscene should end.
                case 6:

                    if (Function.Call<bool>(Hash.IS_CUTSCENE_ACTIVE))
                    {
                        Game.DisableControlThisFrame(Control.SkipCutscene);

                        // CutsceneInit keeps this block to one run per cutscene and is cleared
                        // when the cutscene ends.
                        if (!CutsceneInit)
                        {
                            if (CutsceneShouldSetModelBack)
                            {
                                {
                                    CutsceneTools.PlayerPedModelSetBack();
                                }

                                {
                                    CutsceneTools.GetPedOutfitCutscene("MP_1", Game.Player.Character);
                                    CutsceneTools.GetPedOutfitCutscene("MP_2", Belle);

                                    CutsceneTools.ResetCutscenePedCompArrays();

                                    // The player and Belle are each kept in the interior they are
                                    // in.
                                    Function.Call((Hash)0x82EBB79E258FA2B7, Game.Player.Character, Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character));
                                    Function.Call((Hash)0x82EBB79E258FA2B7, Belle, Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Belle));
                                }

                                CutsceneShouldSetModelBack = false;
                            }

                            // Halloween mode sets the clock to 21:00 and a persisting Halloween
                            // weather.
                            if (IsHalloween)
                            {
                                Function.Call(Hash.SET_CLOCK_TIME, 21, 0, 0);
                                Function.Call((Hash)0x4055E40BD2DBEC1D, true);
                                Function.Call(Hash.SET_WEATHER_TYPE_OVERTIME_PERSIST, "HALLOWEEN");
                            }

                            // Rendering is resumed, and the post effect and audio scene started by
                            // the ready handler are stopped.
                            Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);

                            Function.Call(Hash.ANIMPOSTFX_STOP_ALL);

                            Extensions.StopAudioScene("CREATOR_SCENES_AMBIENCE");

                            // The celebration intro is shown, and the reference is dropped as soon
                            // as ShowIntro returns.
                            CelebrationScaleform = new Celebration();
                            CelebrationScaleform.ShowIntro("HEIST", "Belle's Diamond Casino Heist", IsHalloween ? "HALLOWEEN" : string.Empty, 2, IsHalloween ? "HUD_COLOUR_ORANGE" : "HUD_COLOUR_PURPLEDARK", "HUD_COLOUR_PURE_WHITE", Celebration.Textures.GoldMedal);
                            CelebrationScaleform = null;

                            CutsceneInit = true;
                        }
                    }

                    // The end check runs every tick, whether or not the cutscene is active.
                    if (GetIntroCutsceneShouldEnd())
                    {
                        string cutsceneString = GetIntroCutsceneString();

                        // For these two cutscenes the screen is fully faded out before the
                        // cutscene is stopped.
                        if (cutsceneString == "HS3F_MUL_RP1" || cutsceneString == "HS3F_DIR_ENT")
                        {
                            if (!Screen.IsFadingOut && !Screen.IsFadedOut)
                            {
                                Screen.FadeOut(500);
                            }
                            while (!Screen.IsFadedOut)
                            {
                                Script.Wait(0);
                            }
                        }

                        // Rendering is frozen while the cutscene is stopped and the peds are
                        // moved. It is resumed further down.
                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, false);

                        Function.Call(Hash.STOP_CUTSCENE_IMMEDIATELY);

                        Function.Call(Hash.REMOVE_CUTSCENE);
                        Function.Call(Hash.END_SRL);

                        // Both flags are reset so a later run loads and sets up the cutscene
                        // again.
                        CutsceneInit = false;

                        PrefetchedSrl = false;

                        Game.Player.Character.Task.ClearAllImmediately();
                        if (Belle != null && Belle.Exists())
                        {
                            Belle.Task.ClearAllImmediately();
                        }
                        
                        Function.Call(Hash.DISPLAY_HUD, true);
                        Function.Call(Hash.DISPLAY_RADAR, true);

                        string sound = string.Empty;
                        bool alarmsOn = false;

                        // Each approach sets the music event, the spawn point, the respawn point
                        // and where Belle stands. Only entrance and sewer turn the alarms on.
                        switch (Approach)
                        {
                            case Approaches.Rappel:

                                sound = "MP_CHF_SUSPENSE_HIGH";

                                // Rappel creates two Rappelling objects and does not move the
                                // player or Belle.
                                Rappels = new Rappelling[2];
                                Rappels[0] = new Rappelling();
                                Rappels[1] = new Rappelling();

                                break;

                            case Approaches.Lucky:

                                sound = "MP_CHF_SUSPENSE_HIGH";

                                Extensions.SetPlayerPedLocation(new Vector3(2508.8503f, -238.3682f, -70.7463f), -99.4589f, true);
                                Respawn.SetCustomRespawnPoint(new Vector3(2508.8503f, -238.3682f, -70.7463f), true);

                                Extensions.SetPedLocation(Belle, new Vector3(2507.145f, -237.7658f, -70.3372f), -109f, true);

                                // Lucky turns the vault door to a fixed heading and freezes it, if
                                // the door exists.
                                if (VaultDoor != null && VaultDoor.Exists())
                                {
                                    VaultDoor.Heading = 168.8704f;
                                    VaultDoor.IsPositionFrozen = true;
                                }

                                break;

                            case Approaches.MainEntrance:

                                sound = "MP_CHF_ACTION";

                                Extensions.SetPlayerPedLocation(new Vector3(2488.784f, -288.2874f, -58.7079f), 44.9368f, true);
                                Respawn.SetCustomRespawnPoint(new Vector3(2488.784f, -288.2874f, -58.7079f), true);

                                Function.Call((Hash)0x332B562EB20B5999, Game.Player.Character, true);
                                // The call repeats every frame until the check reports true or
                                // 20000 ms pass. With a start time of 50000, it stops by 70000.
                                int timestamp = Game.GameTime;
                                while (!Function.Call<bool>((Hash)0x60DFD0691A170B88, Game.Player.Character) && Game.GameTime - timestamp < 20000)
                                {
                                    Function.Call((Hash)0x4172393E6BE1FECE, Game.Player.Character, 2488.784f, -288.2874f, -58.7079f, -1, false, 0f, false, false, 0, false);
                                    Script.Wait(0);
                                }
                                Function.Call((Hash)0x2208438012482A1A, Game.Player.Character, true, false);
                                // alarmsOn is true only for the entrance and sewer
                                // approaches and is passed to SetCasinoAlarms.
                                alarmsOn = true;

                                break;

                            case Approaches.Sewer:

                                sound = "MP_CHF_ACTION";

                                Extensions.SetPlayerPedLocation(new Vector3(2487.2795f, -288.8508f, -70.6943f), -80f, true);
                                Respawn.SetCustomRespawnPoint(new Vector3(2487.2795f, -288.8508f, -70.6943f), true);

                                Extensions.SetPedLocation(Belle, new Vector3(2486.2795f, -288.8508f, -70.6943f), -109f, true);
                                alarmsOn = true;

                                break;

                            case Approaches.Celebrity:

                                sound = "MP_CHF_SUSPENSE_LOW";

                                Extensions.SetPlayerPedLocation(new Vector3(2504.3838f, -237.4914f, -55.1322f), -85.7443f, true);
                                Respawn.SetCustomRespawnPoint(new Vector3(2504.3838f, -237.4914f, -55.1322f), true);

                                Extensions.SetPedLocation(Belle, new Vector3(2503.6992f, -237.8779f, -55.1322f), -60.67f, true);
                                
                                break;
                        }

                        // The player is forced into the room they now stand in, so the
                        // interior draws at once after the teleports.
                        Function.Call(Hash.FORCE_ROOM_FOR_ENTITY, Game.Player.Character, Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, Game.Player.Character), Function.Call<int>(Hash.GET_ROOM_KEY_FROM_ENTITY, Game.Player.Character));
                        Function.Call(Hash.TRIGGER_MUSIC_EVENT, sound);


                        // Every approach gets the take bar. Entrance and sewer also get a thermal
                        // charges bar starting at 2, which is added to the pool before the take
                        // bar.
                        TakeTimerBar = new NumberTimerBar("TAKE", true);

                        if (Approach == Approaches.MainEntrance || Approach == Approaches.Sewer)
                        {
                            ThermalChargesBar = new NumberTimerBar("THERMAL CHARGES", false);
                            ThermalChargesBar.Value = 2;
                            TimerBarPool.Add(ThermalChargesBar);
                        }

                        TimerBarPool.Add(TakeTimerBar);

                        Function.Call(Hash.TOGGLE_PAUSED_RENDERPHASES, true);

                        // For the rappel cutscene the screen is not faded in here.
                        if (cutsceneString != "HS3F_MUL_RP1" && !Screen.IsFadingIn && !Screen.IsFadedIn)
                        {
                            Screen.FadeIn(500);
                        }

                        Game.Player.SetControlState(true, SetPlayerControlFlags.None);
                        Game.Player.Character.CanSwitchWeapons = true;

                        // Guards are set up before the alarm state is applied.
                        InitGuards();

                        SetCasinoAlarms(alarmsOn);

                        // Index becomes 7, and from then on every tick runs the finale.
                        Index++;
                    }

                    break;

                case 7: // Casino Finale

                    // From here on, all per-tick work is handed to HeistFinaleControl.
                    HeistFinaleControl();

                    break;
            }
        }
    }
}
