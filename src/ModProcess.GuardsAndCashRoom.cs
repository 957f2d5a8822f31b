/*
 * Spawns and sets up the casino guards for the heist, and runs the repeated per-call logic for the
 * cash room vault door, guard damage sounds and loot minigames. InitGuards creates each group of
 * guards through EnemyHandler from fixed position and heading tables. It then walks the whole
 * EnemyHandler list to turn the guards into zombies when IsHalloween is set, or to arm them
 * otherwise, so that pass has to follow the creation of every group. ProcessDailyStorage is a
 * state machine driven by CashRoomPushButtonIndex: it plays button animations through a shared
 * SynchronizedScene and swings the vault door open and closed. ProcessDailyStorage, ProcessGuards
 * and ProcessMinigames are built to be called repeatedly, since each call performs one step or
 * retries a pending request.
 */
using System;
using System.Runtime.CompilerServices;

using GTA;
using GTA.Native;
using GTA.Math;
using GTA.UI;

using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using BillsyLiamGTA.Common.SHVDN.Ped;

using DorbeRex.Particles;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        /// <summary>
        /// Creates the main entrance guards (main entrance approach only), then the staff lobby
        /// guards, then the vault guards, and afterwards post-processes every enemy in
        /// EnemyHandler. modelNames index 0 is the generic guard model and index 1 the scripted
        /// one. When IsHalloween is true both slots are replaced, so index 0 becomes
        /// G_M_M_Zombie_01 and index 1 becomes G_M_M_Zombie_02.
        /// </summary>
        private void InitGuards()
        {
            // Make sure the guards weapons are loaded into the game
            string[] modelNames =
            {
                "S_M_Y_WestSec_02", // Generic Casino guards if IsHalloween == false
                "S_M_Y_Casino_01" // All of the scripted stuff on the staff side uses this model regardless
            };
            if (IsHalloween)
            {
                modelNames = new string[]
                {
                    "G_M_M_Zombie_01", // BUT if IsHalloween == true then the generic guards will be zombies
                    "G_M_M_Zombie_02" // However, the scripted zombies will use this model
                };
            }

            #region Main Entrance Guards
            
            // Only this group depends on the approach; the staff lobby and vault groups below are
            // created for every approach.
            if (Approach == Approaches.MainEntrance)
            {
                var positions = new Vector3[]
                {
                    new Vector3(2503.1309f, -257.8272f, -59.7043f),
                    new Vector3(2502.0835f, -256.5526f, -59.7043f),
                    new Vector3(2503.0547f, -255.7790f, -59.7043f),
                    new Vector3(2504.2000f, -257.0413f, -59.7043f),
                    new Vector3(2497.7388f, -252.8917f, -59.7043f),
                    new Vector3(2498.8733f, -251.9557f, -59.7043f),
                    new Vector3(2499.2110f, -253.7931f, -59.7043f),
                    new Vector3(2499.8398f, -252.6223f, -59.7043f)
                };

                // Headings pair with positions by index: the first four guards face 130 degrees
                // and the last four face 150 degrees.
                var headings = new float[]
                {
                    130.0000f,
                    130.0000f,
                    130.0000f,
                    130.0000f,
                    150.0000f,
                    150.0000f,
                    150.0000f,
                    150.0000f
                };

                // The two tables are read by the same index, so a length mismatch after editing
                // one of them throws before any guard of this group is spawned. As written, both
                // tables have eight entries.
                if (positions.Length == headings.Length)
                {
                    for (int i = 0; i < positions.Length; i++)
                    {
                        // If IsHalloween == true, each enemy in the main entrance lobby has a small random chance to use the second model
                        int modelNamesIndex = 0;
                        if (IsHalloween)
                        {
                            // A float from 0 to 100 exceeding 95 gives each guard roughly a 5
                            // percent chance of the G_M_M_Zombie_02 model; across eight guards
                            // that averages 0.4 guards per spawn.
                            if (Function.Call<float>(Hash.GET_RANDOM_FLOAT_IN_RANGE, 0.0f, 100.0f) > 95.0f)
                            {
                                modelNamesIndex = 1;
                            }
                        }

                        // The final false is the same argument that the vault guards receive as
                        // isLucky; the entrance and staff groups always pass false.
                        EnemyHandler.CreateEnemyPed(modelNames[modelNamesIndex],
                            positions[i],
                            headings[i],
                            false);
                    }
                }
                else
                {
                    throw new Exception(
                        "[ModProcess]: Main Entrance enemy positions and headings arrays are not the same length.");
                }
            }

            #endregion

            #region Staff Lobby Guards

            {
                // This block runs for every approach; its braces only scope positions and headings
                // so the same names can be reused.
                var positions = new Vector3[]
                {
                    new Vector3(2535.0955f, -272.0500f, -58.7229f),
                    new Vector3(2533.7000f, -275.9368f, -58.7212f),
                    new Vector3(2525.8933f, -281.4616f, -58.7094f),
                    new Vector3(2538.2634f, -276.5517f, -58.7230f),
                    new Vector3(2534.0210f, -287.8042f, -58.7230f),
                    new Vector3(2534.0532f, -286.4472f, -58.7230f)
                };

                var headings = new float[]
                {
                    0.0f,
                    0.0f,
                    90.0f,
                    -65.0f,
                    0.0f,
                    -180.0f
                };

                if (positions.Length == headings.Length)
                {
                    for (int i = 0; i < positions.Length; i++)
                    {
                        // The first three enemies in the staff lobby use the second model, the rest use the first
                        int modelNamesIndex = 1;
                        // Traced: i = 0, 1 and 2 use index 1 (S_M_Y_Casino_01, or G_M_M_Zombie_02
                        // at Halloween), and i = 3, 4 and 5 use index 0. Outside Halloween, the
                        // index-1 guards later also receive the MicroSMG in the officer section.
                        if (i > 2)
                        {
                            modelNamesIndex = 0;
                        }

                        EnemyHandler.CreateEnemyPed(modelNames[modelNamesIndex],
                            positions[i],
                            headings[i],
                            false);
                    }
                }
                else
                {
                    throw new Exception(
                        "[ModProcess]: Staff Lobby enemy positions and headings arrays are not the same length.");
                }
            }

            #endregion

            #region Vault Guards

            {
                // isLucky is passed to EnemyHandler for every vault guard, including the Halloween
                // player clone.
                var isLucky = Approach == Approaches.Lucky;

                var positions = new Vector3[]
                {
                    new Vector3(2489.5450f, -281.7440f, -70.6943f),
                    new Vector3(2471.7500f, -270.8940f, -70.6943f),
                    new Vector3(2487.9558f, -275.0339f, -70.6942f),
                    new Vector3(2491.5603f, -261.7614f, -70.6942f),
                    new Vector3(2522.0217f, -279.2001f, -70.7169f)
                };

                var headings = new float[]
                {
                    -40.0f,
                    -180.0f,
                    -95.0f,
                    165.0f,
                    0.0f
                };

                if (positions.Length == headings.Length)
                {
                    for (int i = 0; i < positions.Length; i++)
                    {
                        // If IsHalloween == true the last of the vault guards will be a clone of the player
                        if (IsHalloween && i == 4)
                        {
                            // The clone is placed and turned by hand, then handed to
                            // EnemyHandler.FromPed, because CreateEnemyPed only takes a model
                            // name.
                            Ped clone = Game.Player.Character.Clone(false);
                            clone.Position = positions[i];
                            clone.Heading = headings[i];
                            EnemyHandler.FromPed(clone, isLucky);
                        }
                        else
                        {
                            // Outside Halloween all five vault guards use modelNames[0]; at
                            // Halloween the first four are G_M_M_Zombie_01 and the fifth is the
                            // clone.
                            EnemyHandler.CreateEnemyPed(modelNames[0], // All other vault guards use the same model
                                positions[i],
                                headings[i],
                                isLucky);
                        }
                    }
                }
                else
                {
                    throw new Exception(
                        "ERROR: Vault enemy positions and headings arrays are not the same length.");
                }
            }

            #endregion
            
            #region Zombie Enemies

            // Runs after all three groups exist because it iterates EnemyHandler.ToList(); an
            // enemy created after this point would not get the zombie clip sets, relationship
            // group or health.
            if (IsHalloween)
            {
                var clipsetWalking = "clipset@anim@ingame@move_m@zombie@core";
                var clipsetStrafe = "clipset@anim@ingame@move_m@zombie@strafe";
                var clipsetActionMode = "clipset@anim@ingame@move_m@zombie@core";
                
                // Make sure the relevant enemy ped animation clipsets are in memory
                LoadClipSet(clipsetWalking, 2000);
                LoadClipSet(clipsetStrafe, 2000);
                LoadClipSet(clipsetActionMode, 2000);

                // The group name is hashed once and the same value is applied to every enemy
                // through SET_PED_RELATIONSHIP_GROUP_HASH.
                var zombieRelationship = Function.Call<int>(Hash.GET_HASH_KEY, "ZOMBIE");

                foreach (var enemy in EnemyHandler.ToList())
                {
                    var ped = enemy.Handle;

                    // Pain audio is switched off on each zombie; ProcessGuards plays the zombie
                    // pain and death sounds instead when one is damaged.
                    ped.IsPainAudioEnabled = false;
                    Function.Call(Hash.SET_PED_MOVEMENT_CLIPSET, ped, clipsetWalking, 0.25f);
                    Function.Call(Hash.SET_PED_STRAFE_CLIPSET, ped, clipsetStrafe);
                    Function.Call(Hash.SET_PED_USING_ACTION_MODE, ped, true, -1, clipsetActionMode);
                    Function.Call(Hash.SET_PED_RELATIONSHIP_GROUP_HASH, ped, zombieRelationship);

                    // Health is chosen by model: G_M_M_Zombie_01 gets 1000, G_M_M_Zombie_02 gets
                    // 500, and any other model falls through with 100. For example, a staff lobby
                    // guard at i = 0 is G_M_M_Zombie_02 at Halloween and ends with 500 of 500
                    // health.
                    var pedModelHash = Function.Call<int>(Hash.GET_ENTITY_MODEL, ped);
                    var pedMaxHealth = 100;
                    var pedHealth = 100;
                    switch (pedModelHash)
                    {
                        case -1739285308: // G_M_M_Zombie_01
                        {
                            pedMaxHealth = 1000;
                            pedHealth = 1000;
                        }
                            break;
                        case -971278255: // G_M_M_Zombie_02
                        {
                            pedMaxHealth = 500;
                            pedHealth = 500;
                        }
                            break;
                    }

                    // The maximum is set first and the current health second, so the new current
                    // value lies within the new maximum.
                    Function.Call(Hash.SET_PED_MAX_HEALTH, ped, pedMaxHealth);
                    ped.Health = pedHealth;
                }

                // Removal comes after the loop, so the clip sets stay requested while they are
                // being assigned to each enemy.
                Function.Call(Hash.REMOVE_CLIP_SET, clipsetWalking);
                Function.Call(Hash.REMOVE_CLIP_SET, clipsetStrafe);
                Function.Call(Hash.REMOVE_CLIP_SET, clipsetActionMode);
            }
            
            #endregion
            
            #region Officer Enemies

            // Outside Halloween every enemy gets a pistol with 2000 rounds, and those whose model
            // equals modelNames[1] (S_M_Y_Casino_01) also get a MicroSMG. Zombies get no weapons
            // from this method.
            if (!IsHalloween)
            {
                foreach (var enemy in EnemyHandler.ToList())
                {
                    enemy.Handle.Weapons.Give(WeaponHash.Pistol, 2000, true, true);
                    if (enemy.Handle.Model == modelNames[1])
                    {
                        enemy.Handle.Weapons.Give(WeaponHash.MicroSMG, 2000, false, true);
                    }
                }
            }
            
            #endregion
        }

        /// <summary>
        /// A state machine stepped by CashRoomPushButtonIndex, advancing at most one step per call.
        /// Going in: 0 waits at the Open button, 1 walks, 2 starts the enter scene, 3 switches to
        /// the loop, 4 opens the door, 5 ends the scene and returns control, and 6 closes the door
        /// after 8 seconds and returns to 0. Going out: 0 jumps to 7 at the Exit button, 8 and 9
        /// play push_button, then 9 jumps to 4, which sees ExitingCashRoomVault and skips to 6. Any
        /// index outside 0 to 9 does nothing.
        /// </summary>
        private void ProcessDailyStorage()
        {
            switch (CashRoomPushButtonIndex)
            {
                default: break;
                case 0: // Wait for the player to approach either button to operate the vault
                {
                    // Both buttons and the door handle must exist before any prompt shows; until
                    // they do, the else branch searches for the door again on every call.
                    if (OpenDailyStorageButton != null && OpenDailyStorageButton.Exists() &&
                        ExitDailyStorageButton != null && ExitDailyStorageButton.Exists() &&
                        Function.Call<bool>(Hash.DOES_ENTITY_EXIST, CashRoomVaultDoor))
                    {
                        // Each trigger point lies 0.5 units along the negative local Y axis of its
                        // button, and the player must be within 1.0 of that point to see the
                        // prompt.
                        var offsets = new Vector3[]
                        {
                            OpenDailyStorageButton.GetOffsetPosition(new Vector3(0, -0.5f, 0)),
                            ExitDailyStorageButton.GetOffsetPosition(new Vector3(0, -0.5f, 0))
                        };

                        var distances = new float[]
                        {
                            Game.Player.Character.Position.DistanceTo(offsets[0]),
                            Game.Player.Character.Position.DistanceTo(offsets[1])
                        };
                        if (distances[0] < 1.0f) // Entering the vault
                        {
                            Screen.ShowHelpTextThisFrame(
                                "Press ~INPUT_CONTEXT~ to open the door.");
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                Screen.ClearHelpText();
                                // Player control is taken away here and only returned in step 5
                                // when entering or step 9 when exiting; the camera stays usable
                                // meanwhile.
                                Game.Player.SetControlState(false, SetPlayerControlFlags.LeaveCameraControlOn);
                                Function.Call(Hash.SET_MOVEMENT_MODE_OVERRIDE,
                                    Function.Call<int>(Hash.PLAYER_PED_ID),
                                    "DEFAULT_ACTION");
                                // Resetting the elapsed time makes the door interpolation in step
                                // 4 start from the beginning of its swing.
                                CashRoomVaultDoorElapsed = 0.0f;
                                // In step 4, ExitingCashRoomVault decides whether the exit
                                // animation still has to play (false) or the door can go straight
                                // to the closing wait (true).
                                ExitingCashRoomVault = false;
                                CashRoomPushButtonIndex++;
                            }
                        }
                        if (distances[1] < 1.0f) // Exiting the vault
                        {
                            Screen.ShowHelpTextThisFrame(
                                "Press ~INPUT_CONTEXT~ to open the door.");
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                Screen.ClearHelpText();
                                Game.Player.SetControlState(false, SetPlayerControlFlags.LeaveCameraControlOn);
                                Function.Call(Hash.SET_MOVEMENT_MODE_OVERRIDE,
                                    Function.Call<int>(Hash.PLAYER_PED_ID),
                                    "DEFAULT_ACTION");
                                CashRoomVaultDoorElapsed = 0.0f;
                                ExitingCashRoomVault = true;
                                // Exiting skips steps 1 to 6 and goes to the Exit button walk; the
                                // break leaves the switch, so nothing else runs during this call.
                                CashRoomPushButtonIndex = 7;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Look up the Daily Storage vault door if it has not been found yet
                        CashRoomVaultDoor = Function.Call<int>(Hash.GET_CLOSEST_OBJECT_OF_TYPE,
                            DailyStorageVaultDoorPosition.X,
                            DailyStorageVaultDoorPosition.Y,
                            DailyStorageVaultDoorPosition.Z,
                            1.5f, // Probably large enough
                            Extensions.GetHashKey("ch_prop_ch_vault_d_door_01a"),
                            false,
                            false,
                            false);
                    }
                    break;
                }
                case 1: // Walk to the Open button
                {
                    // The anim dict and ScriptAudioBanks[0] are requested on every call until both
                    // report ready, and only then does the step advance, so this step can take
                    // several calls.
                    Extensions.RequestAnimDict(AnimDicts[1]);
                    // The initial offset natives give the start pose of the enter clip when it is
                    // played at the button's position and rotation. The walk task below heads to
                    // that position at speed 1.0, arrives facing the rotation's Z, and gives up
                    // after 20 * 1000 ms.
                    if (Extensions.HasAnimDictLoaded(AnimDicts[1]) &&
                        Function.Call<bool>(Hash.REQUEST_SCRIPT_AUDIO_BANK,
                            this.ScriptAudioBanks[0],
                            false,
                            -1))
                    {
                        // Calculate the initial player position/rotation
                        Vector3[] initialOffset = new Vector3[]
                        {
                            Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION,
                                AnimDicts[1],
                                "enter",
                                OpenDailyStorageButton.Position.X,
                                OpenDailyStorageButton.Position.Y,
                                OpenDailyStorageButton.Position.Z,
                                OpenDailyStorageButton.Rotation.X,
                                OpenDailyStorageButton.Rotation.Y,
                                OpenDailyStorageButton.Rotation.Z,
                                0.0f,
                                2),
                            Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION,
                                AnimDicts[1],
                                "enter",
                                OpenDailyStorageButton.Position.X,
                                OpenDailyStorageButton.Position.Y,
                                OpenDailyStorageButton.Position.Z,
                                OpenDailyStorageButton.Rotation.X,
                                OpenDailyStorageButton.Rotation.Y,
                                OpenDailyStorageButton.Rotation.Z,
                                0.0f,
                                2),
                        };

                        // Give the player the task to walk to the requested position
                        Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD,
                            Game.Player.Character,
                            initialOffset[0].X,
                            initialOffset[0].Y,
                            initialOffset[0].Z,
                            1.0f,
                            20 * 1000,
                            initialOffset[1].Z,
                            0.75f);
                            
                        // The walk was only issued on this call; step 2 waits until it finishes.
                        CashRoomPushButtonIndex++;
                    }
                    break;
                }
                case 2: // Play the synchronized scene animation between the player and the Open button
                {
                    // Finished is taken as the walk task having ended; only then is the scene
                    // started, so the player is in position before the animation.
                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS,
                            Game.Player.Character,
                            Function.Call<int>(Hash.GET_HASH_KEY,
                                "SCRIPT_TASK_GO_STRAIGHT_TO_COORD")) == (int)ScriptTaskStatus.Finished)
                    {
                        // The scene is anchored on the same button pose that the initial offset
                        // was computed from, so the enter clip starts where the walk ended. The
                        // player and the button prop play matching enter clips in this one scene.
                        CashRoomPushButtonScene = new SynchronizedScene(OpenDailyStorageButton.Position, OpenDailyStorageButton.Rotation);
                        CashRoomPushButtonScene.Generate(2000);
                        CashRoomPushButtonScene.PlayPed(Game.Player.Character,
                            AnimDicts[1],
                            "enter",
                            8.0f,
                            8.0f,
                            SynchronizedScene.PlaybackFlags.HideWeapon);
                        CashRoomPushButtonScene.PlayEntity(OpenDailyStorageButton,
                            AnimDicts[1],
                            "enter_ch_prop_ch_casino_button_01a",
                            8.0f,
                            8.0f);
                        CashRoomPushButtonIndex++;
                        break;
                    }
                    break;
                }
                case 3: // Wait for the scene/player animation to complete
                {
                    // The button sound plays once, on the first call where the scene phase reaches
                    // 0.85. CashRoomDoorButtonSound blocks repeats and is reset when the clip
                    // ends, ready for the next press.
                    if (CashRoomPushButtonScene != null && CashRoomPushButtonScene.Phase >= 0.85f && !CashRoomDoorButtonSound)
                    {
                        Function.Call(Hash.PLAY_SOUND_FROM_ENTITY,
                            -1,
                            "cash_room_door_button",
                            Game.Player.Character,
                            "dlc_ch_heist_finale_sounds",
                            true,
                            0);
                        CashRoomDoorButtonSound = true;
                    }
                    
                    if (CashRoomPushButtonScene != null && CashRoomPushButtonScene.IsFinished) // So the player's arm doesn't clip back on itself . . .
                    {
                        CashRoomDoorButtonSound = false;
                        // The same scene object is regenerated with the loop clips and marked as
                        // looped, so it keeps playing through step 4 until the door has opened.
                        CashRoomPushButtonScene.Generate(2000);
                        CashRoomPushButtonScene.PlayPed(Game.Player.Character,
                            AnimDicts[1],
                            "loop",
                            8.0f,
                            8.0f,
                            SynchronizedScene.PlaybackFlags.HideWeapon);
                        CashRoomPushButtonScene.PlayEntity(OpenDailyStorageButton,
                            AnimDicts[1],
                            "loop_ch_prop_ch_casino_button_01a",
                            8.0f,
                            8.0f);
                        CashRoomPushButtonScene.IsLooped = true;
                        CashRoomPushButtonIndex++;
                    }
                    break;
                }
                case 4: // Open the vault door and continue to play the looping player animation
                {
                    // CashRoomVaultDoorOpeningSound limits the opening sound to the first call of
                    // this step; it is cleared once the door is fully open.
                    if (!CashRoomVaultDoorOpeningSound)
                    {
                        Function.Call(Hash.PLAY_SOUND_FROM_COORD,
                            -1,
                            "cash_room_door_open",
                            DailyStorageVaultDoorPosition.X,
                            DailyStorageVaultDoorPosition.Y,
                            DailyStorageVaultDoorPosition.Z,
                            "dlc_ch_heist_finale_sounds",
                            true,
                            0,
                            false);
                        CashRoomVaultDoorOpeningSound = true;
                    }

                    // This rotates the door from 180 to 100 degrees over 10 seconds and returns true
                    // when it is done; the elapsed time is reset again for the closing swing.
                    if (this.InterpCashRoomVaultDoorHeading(180.0f, 100.0f, 10.0f))
                    {
                        CashRoomVaultDoorElapsed = 0.0f;
                        CashRoomVaultDoorOpeningSound = false;
                        // When entering, the player is still in the looping button scene and needs
                        // the exit clip. When exiting, step 9 has already disposed the scene and
                        // set it to null, so this branch must not touch it.
                        if (!ExitingCashRoomVault)
                        {
                            CashRoomPushButtonScene.Generate(2000);
                            CashRoomPushButtonScene.PlayPed(Game.Player.Character,
                                AnimDicts[1],
                                "exit",
                                8.0f, // Make the animation transition fast enough that there is not floating prop
                                8.0f, // Make the animation transition fast enough that there is not floating hand
                                SynchronizedScene.PlaybackFlags.HideWeapon);
                            CashRoomPushButtonScene.PlayEntity(OpenDailyStorageButton,
                                AnimDicts[1],
                                "exit_ch_prop_ch_casino_button_01a",
                                8.0f,
                                8.0f);
                            CashRoomPushButtonIndex++;
                        }
                        else
                        {
                            // This skips step 5, so the eight second countdown starts here.
                            CashRoomVaultDoorOpenedGameTime = Game.GameTime;
                            CashRoomPushButtonIndex = 6;
                        }
                    }
                    break;
                }
                case 5: // Wait for the scene/player animation to complete
                {
                    // Cleanup gives control back, clears the player's tasks, disposes the scene
                    // and removes its anim dict. The door time is taken here, so the 8 second wait
                    // counts from the end of the exit clip rather than from the door opening.
                    if (CashRoomPushButtonScene != null && CashRoomPushButtonScene.IsFinished)
                    {
                        Game.Player.SetControlState(true, SetPlayerControlFlags.None);
                        Game.Player.Character.Task.ClearAll();
                        CashRoomPushButtonScene?.Dispose();
                        CashRoomPushButtonScene = null;
                        Extensions.RemoveAnimDict(AnimDicts[1]);
                        CashRoomVaultDoorOpenedGameTime = Game.GameTime;
                        CashRoomPushButtonIndex++;
                    }
                    break;
                }
                case 6: // Wait 8 seconds and then close the daily storage vault door
                {
                    // Example: if the door time was stored at 120000 ms, closing starts on the
                    // first call where Game.GameTime passes 128000.
                    if (Game.GameTime - this.CashRoomVaultDoorOpenedGameTime > 8 * 1000)
                    {
                        if (!CashRoomVaultDoorClosingSound)
                        {
                            Function.Call(Hash.PLAY_SOUND_FROM_ENTITY,
                                -1,
                                "cash_room_door_close_end",
                                Game.Player.Character,
                                "dlc_ch_heist_finale_sounds",
                                true,
                                0);
                            CashRoomVaultDoorClosingSound = true;
                        }
                        
                        // Closing swings the door from 100 back to 180 degrees over 10 seconds,
                        // the reverse of step 4.
                        if (this.InterpCashRoomVaultDoorHeading(100.0f, 180.0f, 10.0f))
                        {
                            CashRoomVaultDoorElapsed = 0.0f;
                            CashRoomVaultDoorClosingSound = false;
                            // The audio bank requested in step 1 or step 7 is released only after
                            // the door has closed; the machine then waits again at step 0.
                            Extensions.ReleaseNamedScriptAudioBank(this.ScriptAudioBanks[0]);
                            CashRoomPushButtonIndex = 0;
                        }
                    }
                    break;
                }
                case 7: // Walk to the Exit button from the vault
                {
                    // This step uses the same request-and-retry pattern as step 1, but with
                    // AnimDicts[2] and the push_button clip at the Exit button. Here the
                    // Extensions helpers take the position and rotation vectors directly.
                    Extensions.RequestAnimDict(AnimDicts[2]); // PUSH_BUTTON 
                    if (Extensions.HasAnimDictLoaded(AnimDicts[2]) &&
                        Function.Call<bool>(Hash.REQUEST_SCRIPT_AUDIO_BANK,
                            ScriptAudioBanks[0],
                            false,
                            -1))
                    {
                        // Calculate the initial player position/rotation
                        var initialOffset = new Vector3[]
                        {
                            Extensions.GetAnimInitialOffsetPosition(AnimDicts[2],
                                "push_button",
                                ExitDailyStorageButton.Position,
                                ExitDailyStorageButton.Rotation,
                                0.0f),
                            Extensions.GetAnimInitialOffsetRotation(AnimDicts[2],
                                "push_button",
                                ExitDailyStorageButton.Position,
                                ExitDailyStorageButton.Rotation,
                                0.0f)
                        };
                        
                        // Give the player the task to walk to the requested position
                        Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD,
                            Game.Player.Character,
                            initialOffset[0].X,
                            initialOffset[0].Y,
                            initialOffset[0].Z,
                            1.0f,
                            20 * 1000,
                            initialOffset[1].Z,
                            0.75f);
                            
                        CashRoomPushButtonIndex++;
                    }
                    break;
                }
                case 8: // Play the synchronized scene animation between the player and the Exit button
                {
                    // As in step 2, the scene starts only once the walk task reports Finished.
                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS,
                            Game.Player.Character,
                            Function.Call<int>(Hash.GET_HASH_KEY,
                                "SCRIPT_TASK_GO_STRAIGHT_TO_COORD")) == (int)ScriptTaskStatus.Finished)
                    {
                        CashRoomPushButtonScene = new SynchronizedScene(ExitDailyStorageButton.Position, ExitDailyStorageButton.Rotation);
                        CashRoomPushButtonScene.Generate(2000);
                        CashRoomPushButtonScene.PlayPed(Game.Player.Character,
                            AnimDicts[2],
                            "push_button",
                            8.0f,
                            8.0f,
                            SynchronizedScene.PlaybackFlags.HideWeapon);
                        CashRoomPushButtonScene.PlayEntity(ExitDailyStorageButton,
                            AnimDicts[2],
                            "push_button_ch_prop_ch_casino_button_01b",
                            8.0f,
                            8.0f);
                        CashRoomPushButtonIndex++;
                    }
                    break;
                }
                case 9: // Wait for the scene/player animation to complete and enable user input
                {
                    // The press sound is timed to phase 0.257 of push_button and uses the same
                    // once-only flag as step 3.
                    if (CashRoomPushButtonScene != null && CashRoomPushButtonScene.Phase >= 0.257f && !CashRoomDoorButtonSound)
                    {
                        Function.Call(Hash.PLAY_SOUND_FROM_ENTITY,
                            -1,
                            "cash_room_door_button",
                            Game.Player.Character,
                            "dlc_ch_heist_finale_sounds",
                            true,
                            0);
                        CashRoomDoorButtonSound = true;
                    }
                    
                    if (CashRoomPushButtonScene != null && CashRoomPushButtonScene.IsFinished)
                    {
                        CashRoomDoorButtonSound = false;
                        // Unlike the entrance path, control and the scene are released before the
                        // door moves. Setting the index to 4 reuses the door opening step, which
                        // then jumps to 6 because ExitingCashRoomVault is true.
                        Game.Player.SetControlState(true, SetPlayerControlFlags.None);
                        Game.Player.Character.Task.ClearAll();
                        CashRoomPushButtonScene?.Dispose();
                        CashRoomPushButtonScene = null;
                        Extensions.RemoveAnimDict(AnimDicts[2]);
                        CashRoomPushButtonIndex = 4;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Plays zombie pain and death sounds for enemies that have taken damage from a ped.
        /// Nothing happens until ScriptAudioBanks[2] and ScriptAudioBanks[3] both report loaded;
        /// both are requested again on every call until then.
        /// </summary>
        private void ProcessGuards()
        {
            if (Function.Call<bool>(Hash.REQUEST_SCRIPT_AUDIO_BANK,
                    ScriptAudioBanks[2],
                    false,
                    -1) &&
                Function.Call<bool>(Hash.REQUEST_SCRIPT_AUDIO_BANK,
                    ScriptAudioBanks[3],
                    false,
                    -1))
            {
                foreach (var enemy in EnemyHandler.ToList())
                {
                    var ped = enemy.Handle;
                    if (Function.Call<bool>(Hash.HAS_ENTITY_BEEN_DAMAGED_BY_ANY_PED, ped))
                    {
                        var model = Function.Call<int>(Hash.GET_ENTITY_MODEL, ped);

                        if (model == -1739285308 || // G_M_M_Zombie_01
                            model == -971278255) // G_M_M_Zombie_02
                        {
                            if (Function.Call<bool>(Hash.HAS_SOUND_FINISHED, -1))
                            {
                                // A living zombie gets the pain sound from its own entity. A dead
                                // one gets a death sound at its position, using the fire variant
                                // if it is burning.
                                if (ped.IsAlive)
                                {
                                    Function.Call(Hash.PLAY_SOUND_FROM_ENTITY,
                                        -1,
                                        "Undead_Pain",
                                        ped,
                                        "DLC_24-1_YK_Survival_Sounds",
                                        true,
                                        0);
                                }
                                else if (ped.IsOnFire)
                                {
                                    Function.Call(Hash.PLAY_SOUND_FROM_COORD,
                                        -1,
                                        "Undead_Death_Fire",
                                        ped.Position.X,
                                        ped.Position.Y,
                                        ped.Position.Z,
                                        "DLC_24-1_YK_Survival_Sounds",
                                        true,
                                        0,
                                        false);
                                }
                                else
                                {
                                    Function.Call(Hash.PLAY_SOUND_FROM_COORD,
                                        -1,
                                        "Undead_Death",
                                        ped.Position.X,
                                        ped.Position.Y,
                                        ped.Position.Z,
                                        "DLC_24-1_YK_Survival_Sounds",
                                        true,
                                        0,
                                        false);
                                }
                            }
                        }

                        // This runs for every damaged enemy, zombie or not, and even when no sound
                        // was played, so a hit is acted on once rather than on each later call.
                        Function.Call(Hash.CLEAR_ENTITY_LAST_DAMAGE_ENTITY, ped);
                    }
                }
            }
        }

        /// <summary>
        /// Updates every non-null minigame on each call and starts the banknotes particle effect
        /// once any TrollyGrab reports IsLooted. A null or empty Minigames does nothing.
        /// </summary>
        private void ProcessMinigames()
        {
            if (Minigames?.Count > 0)
            {
                var banknotesEffect = false;
                foreach (var minigame in Minigames)
                {
                    if (minigame != null)
                    {
                        minigame.Update();
                        // Every minigame is still updated after a looted trolley is found; a
                        // single looted trolley is enough to set the flag.
                        if (minigame is TrollyGrab tg && tg.IsLooted)
                        {
                            banknotesEffect = true;
                        }
                    }
                }

                if (banknotesEffect)
                {
                    // The effect is created on the first call that finds a looted trolley and is
                    // only processed from the next call on. After that, Process is given the
                    // player's character on every call while any trolley stays looted.
                    if (BanknotesEffect == null)
                    {
                        BanknotesEffect = new BanknotesEffect();
                    }
                    else
                    {
                        BanknotesEffect.Process(Game.Player.Character);
                    }
                }
            }
        }
    }
}
