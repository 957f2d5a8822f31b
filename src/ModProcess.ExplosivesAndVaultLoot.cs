/*
 * Runs a frame-by-frame state machine that walks the player to a spot in front of VaultDoor and
 * plays a synchronized scene in which three explosive props are planted, one per prompt, before
 * the player's bag and controls are restored. Its progress is held in
 * PlantRightVaultExplosiveIndex, and its props in Bag, Explosives and PlantExplosiveScene, which
 * are fields shared with the rest of the partial class. SetCasinoBlackout switches sound, lights,
 * audio scene and timecycle together and records the result in ScriptCasinoBlackout.
 * GetCabinetLocation returns fixed coordinates for 42 indexed slots, and RandomCabinetModel picks
 * one of five cabinet models at random. SpawnVaultTrollies creates seven vault trollies of one
 * randomly chosen model plus one extra cash trolly, and registers them with the VaultTrollies and
 * Minigames lists.
 */
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using BillsyLiamGTA.Common.SHVDN.Ped;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        /// <summary>
        /// Advances at most one step per call, chosen by PlantRightVaultExplosiveIndex. States 0 to
        /// 8 run the sequence, and any other value, including the -1 written at the end, makes the
        /// call do nothing. Prompts use ShowHelpTextThisFrame and inputs use IsControlJustPressed,
        /// so it has to be called every frame while the sequence is active.
        /// </summary>
        public void PlantRightVaultExplosiveControl()
        {
            // The same 0.2 Y offset from VaultDoor.Position is used for the walk target and for
            // the scene origin. This keeps the start position and rotation read from the enter
            // clip consistent with where the scene is later created.
            float sceneOffsetY = 0.2f;
            switch (PlantRightVaultExplosiveIndex)
            {
                case 0:
                    {
                        // Asks where the ped must stand, and which way it must face, for the first
                        // frame of the enter clip with the scene at that origin. Both values are
                        // recomputed on every call while this state runs.
                        Vector3 enterPosition = Extensions.GetAnimInitialOffsetPosition(AnimDicts[5], "player_ig8_vault_explosive_enter", VaultDoor.Position + new Vector3(0f, sceneOffsetY, 0f), Vector3.Zero);
                        Vector3 enterRotation = Extensions.GetAnimInitialOffsetRotation(AnimDicts[5], "player_ig8_vault_explosive_enter", VaultDoor.Position + new Vector3(0f, sceneOffsetY, 0f), Vector3.Zero);
                        // The first call only creates the green blip at the start point. The
                        // prompt branch is an else-if, so proximity is checked from the next call
                        // on.
                        if (PlantRightVaultExplosiveBlip == null)
                        {
                            PlantRightVaultExplosiveBlip = World.CreateBlip(enterPosition);
                            PlantRightVaultExplosiveBlip.Sprite = BlipSprite.Standard;
                            PlantRightVaultExplosiveBlip.Color = BlipColor.Green;
                        }
                        else if (PlantRightVaultExplosiveBlip.Exists() && Game.Player.Character.Position.DistanceTo(enterPosition) < 1f)
                        {
                            Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to plant explosives on the right side.");
                            if (Game.IsControlJustPressed(GTA.Control.Context))
                            {
                                Screen.ClearHelpText();
                                // Movement input is taken away but the camera stays free, so the
                                // player cannot walk off the mark before the scene starts; case 8
                                // gives control back.
                                Game.Player.SetControlState(setControlOn: false, SetPlayerControlFlags.LeaveCameraControlOn);
                                Function.Call(Hash.SET_MOVEMENT_MODE_OVERRIDE, Function.Call<int>(Hash.PLAYER_ID), "DEFAULT_ACTION");
                                // Walks the ped straight to the start point at speed 1, with 20000
                                // as the timeout argument, and ends facing the clip's Z rotation
                                // so the enter animation begins without a snap.
                                Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, Game.Player.Character, enterPosition.X, enterPosition.Y, enterPosition.Z, 1f, 20000, enterRotation.Z, 0.75f);
                                PlantRightVaultExplosiveIndex++;
                            }
                        }
                        break;
                    }
                case 1:
                    // Waits until the go-straight task reports Finished, which the code treats as
                    // the walk having ended. Only then are props spawned and the scene started, so
                    // the animation does not begin mid-walk.
                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Game.Player.Character, "SCRIPT_TASK_GO_STRAIGHT_TO_COORD".GetHashKey()) == (int)ScriptTaskStatus.Finished)
                    {
                        // Remembered so that case 8 can put the same bag variant back on the ped
                        // after the prop bag is deleted.
                        PreviousBagType = BagManager.GetBagVariantTypeFromPed(Game.Player.Character);
                        // The bag prop starts hidden, without collision and invincible. It stays
                        // hidden until case 2 swaps it in for the bag the ped is wearing, so two
                        // bags are not shown at once.
                        Bag = BagManager.CreateBagPropFromPed(Game.Player.Character);
                        if (Bag != null && Bag.Exists())
                        {
                            Bag.IsVisible = false;
                            Bag.IsCollisionEnabled = false;
                            Bag.IsInvincible = true;
                        }
                        // The explosives are spawned at the player's position with collision off;
                        // the spawn spot matters little because the scene moves them onto their
                        // tracks. Slots 2, 3 and 4 go with the semtex_a, semtex_b and semtex_c
                        // clips all through this method.
                        Explosives[2] = World.CreateProp("ch_prop_ch_explosive_01a", Game.Player.Character.Position, dynamic: false, placeOnGround: false);
                        if (Explosives[2] != null && Explosives[2].Exists())
                        {
                            Explosives[2].IsCollisionEnabled = false;
                            Explosives[2].IsInvincible = true;
                        }
                        Explosives[3] = World.CreateProp("ch_prop_ch_explosive_01a", Game.Player.Character.Position, dynamic: false, placeOnGround: false);
                        if (Explosives[3] != null && Explosives[3].Exists())
                        {
                            Explosives[3].IsCollisionEnabled = false;
                            Explosives[3].IsInvincible = true;
                        }
                        Explosives[4] = World.CreateProp("ch_prop_ch_explosive_01a", Game.Player.Character.Position, dynamic: false, placeOnGround: false);
                        if (Explosives[4] != null && Explosives[4].Exists())
                        {
                            Explosives[4].IsCollisionEnabled = false;
                            Explosives[4].IsInvincible = true;
                        }
                        // Generate creates the scene at the shared origin. The ped, the bag and
                        // the three charges are then added with clips from the same dictionary so
                        // that they play in step.
                        PlantExplosiveScene = new SynchronizedScene(VaultDoor.Position + new Vector3(0f, sceneOffsetY, 0f), Vector3.Zero);
                        PlantExplosiveScene.Generate();
                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[5], "player_ig8_vault_explosive_enter");
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[5], "bag_ig8_vault_explosive_enter");
                        PlantExplosiveScene.PlayEntity(Explosives[2], AnimDicts[5], "semtex_a_ig8_vault_explosive_enter", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics | SynchronizedScene.PlaybackFlags.DontInterrupt | SynchronizedScene.PlaybackFlags.HideWeapon | SynchronizedScene.PlaybackFlags.AbortOnDeath | SynchronizedScene.PlaybackFlags.NetDisregardAttachmentChecks);
                        PlantExplosiveScene.PlayEntity(Explosives[3], AnimDicts[5], "semtex_b_ig8_vault_explosive_enter", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics | SynchronizedScene.PlaybackFlags.DontInterrupt | SynchronizedScene.PlaybackFlags.HideWeapon | SynchronizedScene.PlaybackFlags.AbortOnDeath | SynchronizedScene.PlaybackFlags.NetDisregardAttachmentChecks);
                        PlantExplosiveScene.PlayEntity(Explosives[4], AnimDicts[5], "semtex_c_ig8_vault_explosive_enter", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics | SynchronizedScene.PlaybackFlags.DontInterrupt | SynchronizedScene.PlaybackFlags.HideWeapon | SynchronizedScene.PlaybackFlags.AbortOnDeath | SynchronizedScene.PlaybackFlags.NetDisregardAttachmentChecks);
                        PlantRightVaultExplosiveIndex++;
                    }
                    break;
                case 2:
                    // A phase above zero shows the scene has begun, so the bag prop already sits
                    // on its track. The !Bag.IsVisible test makes the swap happen once, even
                    // though this state is checked every frame.
                    if (PlantExplosiveScene != null && PlantExplosiveScene.Phase > 0f && Bag != null && Bag.Exists() && !Bag.IsVisible)
                    {
                        BagManager.RemoveBag(Game.Player.Character);
                        if (Bag != null && Bag.Exists())
                        {
                            Bag.IsVisible = true;
                            // Forces an immediate animation update so the newly shown prop is
                            // drawn in its animated pose rather than at its spawn spot for a
                            // frame.
                            Function.Call(Hash.FORCE_ENTITY_AI_AND_ANIMATION_UPDATE, Bag);
                        }
                    }
                    // When the enter clip ends, the same scene object is regenerated with idle
                    // clips and set to loop, holding the pose until the player presses attack in
                    // case 3.
                    if (PlantExplosiveScene != null && PlantExplosiveScene.IsFinished)
                    {
                        PlantExplosiveScene.Generate();
                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[5], "player_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[5], "bag_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Explosives[2], AnimDicts[5], "semtex_a_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Explosives[3], AnimDicts[5], "semtex_b_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Explosives[4], AnimDicts[5], "semtex_c_ig8_vault_explosive_idle");
                        PlantExplosiveScene.IsLooped = true;
                        PlantRightVaultExplosiveIndex++;
                    }
                    break;
                case 3:
                    // Cases 3 to 8 use PlantExplosiveScene without a null check and rely on the
                    // scene created in case 1 still existing.
                    Screen.ShowHelpTextThisFrame("Press ~INPUT_ATTACK~ to plant the first explosive.");
                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                    {
                        Screen.ClearHelpText();
                        PlantExplosiveScene.Generate();
                        // Each plant step regenerates the scene with a new clip set for every
                        // actor. The index moves on at once, and the next state waits for
                        // IsFinished before looping the idle clips again.
                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[5], "player_ig8_vault_explosive_plant_a");
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[5], "bag_ig8_vault_explosive_plant_a");
                        PlantExplosiveScene.PlayEntity(Explosives[2], AnimDicts[5], "semtex_a_ig8_vault_explosive_plant_a");
                        PlantExplosiveScene.PlayEntity(Explosives[3], AnimDicts[5], "semtex_b_ig8_vault_explosive_plant_a");
                        PlantExplosiveScene.PlayEntity(Explosives[4], AnimDicts[5], "semtex_c_ig8_vault_explosive_plant_a");
                        PlantRightVaultExplosiveIndex++;
                    }
                    break;
                case 4:
                    if (PlantExplosiveScene != null && PlantExplosiveScene.IsFinished)
                    {
                        // The idle loop after plant_a leaves out Explosives[2], so no idle clip
                        // drives that charge afterwards. Case 6 likewise drops Explosives[3],
                        // leaving only Explosives[4] idling.
                        PlantExplosiveScene.Generate();
                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[5], "player_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[5], "bag_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Explosives[3], AnimDicts[5], "semtex_b_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Explosives[4], AnimDicts[5], "semtex_c_ig8_vault_explosive_idle");
                        PlantExplosiveScene.IsLooped = true;
                        PlantRightVaultExplosiveIndex++;
                    }
                    break;
                case 5:
                    Screen.ShowHelpTextThisFrame("Press ~INPUT_ATTACK~ to plant the next explosive.");
                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                    {
                        Screen.ClearHelpText();
                        PlantExplosiveScene.Generate();
                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[5], "player_ig8_vault_explosive_plant_b");
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[5], "bag_ig8_vault_explosive_plant_b");
                        // The plant clips give each charge only the UsePhysics flag, unlike the
                        // wider flag set used for the enter clip in case 1.
                        PlantExplosiveScene.PlayEntity(Explosives[2], AnimDicts[5], "semtex_a_ig8_vault_explosive_plant_b", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics);
                        PlantExplosiveScene.PlayEntity(Explosives[3], AnimDicts[5], "semtex_b_ig8_vault_explosive_plant_b", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics);
                        PlantExplosiveScene.PlayEntity(Explosives[4], AnimDicts[5], "semtex_c_ig8_vault_explosive_plant_b", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics);
                        PlantRightVaultExplosiveIndex++;
                    }
                    break;
                case 6:
                    if (PlantExplosiveScene != null && PlantExplosiveScene.IsFinished)
                    {
                        PlantExplosiveScene.Generate();
                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[5], "player_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[5], "bag_ig8_vault_explosive_idle");
                        PlantExplosiveScene.PlayEntity(Explosives[4], AnimDicts[5], "semtex_c_ig8_vault_explosive_idle");
                        PlantExplosiveScene.IsLooped = true;
                        PlantRightVaultExplosiveIndex++;
                    }
                    break;
                case 7:
                    Screen.ShowHelpTextThisFrame("Press ~INPUT_ATTACK~ to plant the final explosive.");
                    if (Game.IsControlJustPressed(GTA.Control.Attack))
                    {
                        Screen.ClearHelpText();
                        PlantExplosiveScene.Generate();
                        PlantExplosiveScene.PlayPed(Game.Player.Character, AnimDicts[5], "player_ig8_vault_explosive_plant_c");
                        PlantExplosiveScene.PlayEntity(Bag, AnimDicts[5], "bag_ig8_vault_explosive_plant_c");
                        PlantExplosiveScene.PlayEntity(Explosives[2], AnimDicts[5], "semtex_a_ig8_vault_explosive_plant_c", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics);
                        PlantExplosiveScene.PlayEntity(Explosives[3], AnimDicts[5], "semtex_b_ig8_vault_explosive_plant_c", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics);
                        PlantExplosiveScene.PlayEntity(Explosives[4], AnimDicts[5], "semtex_c_ig8_vault_explosive_plant_c", -1000f, 1000f, SynchronizedScene.PlaybackFlags.UsePhysics);
                        PlantRightVaultExplosiveIndex++;
                    }
                    break;
                case 8:
                    if (PlantExplosiveScene != null && PlantExplosiveScene.IsFinished)
                    {
                        // Teardown removes the blip and disposes of the scene first. It then
                        // deletes the prop bag before the remembered variant is restored on the
                        // ped, so only one bag exists at a time.
                        if (PlantRightVaultExplosiveBlip != null && PlantRightVaultExplosiveBlip.Exists())
                        {
                            PlantRightVaultExplosiveBlip.Delete();
                            PlantRightVaultExplosiveBlip = null;
                        }
                        PlantExplosiveScene.Dispose();
                        PlantExplosiveScene = null;
                        if (Bag != null && Bag.Exists())
                        {
                            Bag.Delete();
                            Bag = null;
                        }
                        BagManager.SetBagFromVariantType(Game.Player.Character, PreviousBagType);
                        // Control returns and ClearAll drops any remaining task. The explosive
                        // props are not deleted here and stay referenced in Explosives.
                        Game.Player.SetControlState(setControlOn: true);
                        Game.Player.Character.Task.ClearAll();
                        // -1 matches no case, so later calls return without effect until the index
                        // is set to a valid state again.
                        PlantRightVaultExplosiveIndex = -1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Switches the blackout on or off as a unit: an optional frontend sound, the artificial
        /// light state, the named audio scene and the Casino_Lightsoff timecycle modifier. Passing
        /// playSound as false changes the state without the sound.
        /// </summary>
        public void SetCasinoBlackout(bool toggle, bool playSound = true)
        {
            if (playSound)
            {
                // The sound is picked by toggle: emp_activate when switching on and power_on when
                // switching off, both from the same sound set.
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, toggle ? "emp_activate" : "power_on", "dlc_ch_heist_finale_sounds", true);
            }
            Function.Call(Hash.SET_ARTIFICIAL_LIGHTS_STATE, toggle);
            string audioScene = "dlc_ch_heist_finale_emp_scene";
            if (toggle)
            {
                Function.Call(Hash.START_AUDIO_SCENE, audioScene);
                Function.Call(Hash.SET_TIMECYCLE_MODIFIER, "Casino_Lightsoff");
                // The modifier is applied at full strength 1. Switching off clears the modifier
                // instead of lowering its strength.
                Function.Call(Hash.SET_TIMECYCLE_MODIFIER_STRENGTH, 1f);
            }
            else
            {
                Function.Call(Hash.STOP_AUDIO_SCENE, audioScene);
                Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);
            }
            // Records the last requested state so it can be read without querying the game.
            ScriptCasinoBlackout = toggle;
        }

        /// <summary>
        /// Returns fixed X, Y and Z values plus a W value for slots 0 to 41. Any other index,
        /// negatives included, returns Vector4.Zero. All slots share Z -71.7371 and lie along a
        /// curve, and W falls by 7.5 between most neighbours, for example 63.75 at slot 0 and 56.25
        /// at slot 1.
        /// </summary>
        public Vector4 GetCabinetLocation(int index)
        {
            switch (index)
            {
                case 0:
                    return new Vector4(2502.754f, -229.5215f, -71.7371f, 63.75f);
                case 1:
                    return new Vector4(2504.088f, -227.211f, -71.7371f, 56.25f);
                case 2:
                    return new Vector4(2505.711f, -225.0942f, -71.7371f, 48.75f);
                case 3:
                    return new Vector4(2507.597f, -223.2075f, -71.7371f, 41.25f);
                case 4:
                    return new Vector4(2509.713f, -221.583f, -71.7371f, 33.75f);
                case 5:
                    return new Vector4(2512.023f, -220.2487f, -71.7371f, 26.25f);
                case 6:
                    return new Vector4(2514.488f, -219.2273f, -71.7371f, 18.75f);
                case 7:
                    return new Vector4(2517.064f, -218.5364f, -71.7371f, 11.25f);
                case 8:
                    return new Vector4(2519.709f, -218.1877f, -71.7371f, 3.75f);
                case 9:
                    return new Vector4(2522.377f, -218.1871f, -71.7371f, -3.75f);
                case 10:
                    return new Vector4(2525.022f, -218.5348f, -71.7371f, -11.25f);
                case 11:
                    return new Vector4(2527.599f, -219.2248f, -71.7371f, -18.75f);
                case 12:
                    return new Vector4(2530.064f, -220.2452f, -71.7371f, -26.25f);
                case 13:
                    return new Vector4(2532.375f, -221.5786f, -71.7371f, -33.75f);
                case 14:
                    return new Vector4(2534.491f, -223.2022f, -71.7371f, -41.25f);
                case 15:
                    return new Vector4(2536.338f, -225.0882f, -71.7371f, -48.75f);
                case 16:
                    return new Vector4(2538.002f, -227.2043f, -71.7371f, -56.25f);
                case 17:
                    return new Vector4(2539.337f, -229.5144f, -71.7371f, -63.25f);
                case 18:
                    return new Vector4(2540.358f, -231.9789f, -71.7371f, -71.25f);
                case 19:
                    return new Vector4(2541.049f, -234.5555f, -71.7371f, -78.75f);
                case 20:
                    return new Vector4(2541.398f, -237.2004f, -71.7371f, -86.25f);
                case 21:
                    return new Vector4(2541.398f, -239.8681f, -71.7371f, -93.75f);
                case 22:
                    return new Vector4(2541.051f, -242.5131f, -71.7371f, -101.25f);
                case 23:
                    return new Vector4(2540.361f, -245.09f, -71.7371f, -108.75f);
                case 24:
                    return new Vector4(2539.304f, -247.5415f, -71.7371f, -117.77f);
                case 25:
                    return new Vector4(2538.007f, -249.8654f, -71.7371f, -123.75f);
                case 26:
                    return new Vector4(2536.383f, -251.9822f, -71.7371f, -131.25f);
                case 27:
                    return new Vector4(2534.497f, -253.869f, -71.7371f, -138.75f);
                case 28:
                    return new Vector4(2532.381f, -255.4934f, -71.7371f, -146.25f);
                case 29:
                    return new Vector4(2530.051f, -256.7952f, -71.7371f, -154.27f);
                case 30:
                    return new Vector4(2527.606f, -257.8491f, -71.7371f, -161.25f);
                case 31:
                    return new Vector4(2525.03f, -258.54f, -71.7371f, -168.75f);
                case 32:
                    return new Vector4(2522.385f, -258.8888f, -71.7371f, -176.25f);
                case 33:
                    return new Vector4(2519.717f, -258.8893f, -71.7371f, 176.25f);
                case 34:
                    return new Vector4(2517.072f, -258.5416f, -71.7371f, 168.75f);
                case 35:
                    return new Vector4(2514.495f, -257.8516f, -71.7371f, 161.25f);
                case 36:
                    return new Vector4(2512.031f, -256.8312f, -71.7371f, 153.75f);
                case 37:
                    return new Vector4(2509.72f, -255.4978f, -71.7371f, 146.25f);
                case 38:
                    return new Vector4(2507.603f, -253.8742f, -71.7371f, 138.75f);
                case 39:
                    return new Vector4(2505.717f, -251.9882f, -71.7371f, 131.25f);
                case 40:
                    return new Vector4(2504.092f, -249.8721f, -71.7371f, 123.75f);
                case 41:
                    return new Vector4(2502.758f, -247.562f, -71.7371f, 116.25f);
                default:
                    return Vector4.Zero;
            }
        }

        /// <summary>
        /// GET_RANDOM_INT_IN_RANGE with 0 and 10 gives a value from 0 to 9. Each consecutive pair
        /// maps to one model, so each of the five cabinet models has a 2 in 10 chance. The result
        /// is that model's GetHashKey hash, and the default of 0 covers any value outside those
        /// ten.
        /// </summary>
        private int RandomCabinetModel()
        {
            switch (Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 10))
            {
                default:
                    return 0;
                case 0:
                case 1:
                    return "ch_prop_ch_sec_cabinet_02a".GetHashKey();
                case 2:
                case 3:
                    return "ch_prop_ch_sec_cabinet_04a".GetHashKey();
                case 4:
                case 5:
                    return "ch_prop_ch_sec_cabinet_01b".GetHashKey();
                case 6:
                case 7:
                    return "ch_prop_ch_sec_cabinet_01e".GetHashKey();
                case 8:
                case 9:
                    return "ch_prop_ch_sec_cabinet_01h".GetHashKey();
            }
        }

        /// <summary>
        /// Does nothing unless both VaultTrollies and Minigames are non-null.
        /// </summary>
        private void SpawnVaultTrollies()
        {
            if (VaultTrollies != null && Minigames != null)
            {
                // The type starts as -1 and is passed by ref so that GetRandomTrollyModel can set
                // it. The value afterwards becomes VaultType and the type of every trolly made in
                // the loop, so all seven vault trollies share one model and type.
                TrollyGrab.TrollyGrabTypes type = (TrollyGrab.TrollyGrabTypes)(-1);
                Model randomTrollyModel = GetRandomTrollyModel(ref type);
                VaultType = type;
                Vector3[] positions = new Vector3[7]
                {
                    new Vector3(2518.9f, -238.63f, -71.2624f),
                    new Vector3(2523.6f, -232.2945f, -71.2624f),
                    new Vector3(2523.165f, -244.7f, -71.2624f),
                    new Vector3(2525.94f, -222.6826f, -71.2624f),
                    new Vector3(2529.2f, -249.2447f, -71.2624f),
                    new Vector3(2532.2664f, -250.8647f, -71.2624f),
                    new Vector3(2516.2803f, -253.5642f, -71.2624f)
                };
                // headings[i] pairs with positions[i], so both arrays must stay the same length.
                // The loop bound comes from positions, so a shorter headings array would throw.
                // Each heading becomes the Z of the rotation passed to CreatePropNoOffset.
                float[] headings = new float[7] { 90f, 140f, 60f, 60f, -120f, -40f, -130f };
                for (int i = 0; i < positions.Length; i++)
                {
                    // Each vault trolly is added to both lists, VaultTrollies and Minigames, so
                    // both hold the same object.
                    TrollyGrab item = new TrollyGrab(World.CreatePropNoOffset(randomTrollyModel, positions[i], new Vector3(0f, 0f, headings[i])), type);
                    VaultTrollies.Add(item);
                    Minigames.Add(item);
                }
                // This extra trolly at a separate location is added only to Minigames and not to
                // VaultTrollies. Its type is fixed to Cash whatever random type the vault
                // received.
                Minigames.Add(new TrollyGrab(World.CreatePropNoOffset("ch_prop_cash_low_trolly_01a", new Vector3(2520.7f, -288.1288f, -59.249f), Vector3.Zero), TrollyGrab.TrollyGrabTypes.Cash));
            }
        }
    }
}
