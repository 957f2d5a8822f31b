/*
 * Runs one part of a casino heist as a Script that game ticks drive. The constructor checks that
 * every required DLC pack is installed, requests three map IPLs and then attaches the Tick and
 * Aborted handlers. The fields hold the shared heist state: step indices for each stage, blips,
 * props, cameras, synchronized scenes, timer bars and fixed world positions. The card swipe at the
 * mantrap is a state machine held in MantrapSwipeIndex. Each call to MantrapSwipeControl advances
 * it at most one step, so it has to be called again and again. It relies on the four entries of
 * FingerprintScanners, on the Belle ped and on SetMantrapTunnelDoors to open the tunnel doors.
 */
using System;
using System.Linq;
using GTA;
using GTA.UI;
using GTA.Math;
using GTA.Native;
using System.Collections.Generic;
using Control = GTA.Control;
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Ped;
using BillsyLiamGTA.Common.SHVDN.Elements;
using BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using static BillsyLiamGTA.Common.SHVDN.Minigames.TrollyGrab;
using BillsyLiamGTA.Common.SHVDN.Minigames.Fingerprint;
using BillsyLiamGTA.Common.SHVDN.Graphics;
using BillsyLiamGTA.Common.SHVDN.Scaleform;
using static BillsyLiamGTA.Common.SHVDN.BagManager;
using DorbeRex.Particles;
using BillsyLiamGTA.Common.SHVDN.Scaleform.Frontend;
using static BillsyLiamGTA.Common.SHVDN.BagManager.BagVariantTypes;
using static BillsyLiamGTA.Common.SHVDN.Minigames.TrollyGrab.TrollyGrabTypes;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        private int Index = 0;
        private int FinaleIndex;
        
        private Approaches Approach = Approaches.Invalid;

        private TrollyGrabTypes VaultType;
        
        private bool IsHalloween;
        
        private bool TriggeredActionScore = false;
        private bool Alerted;

        private bool HasTransToStaffLobby = false;
        private bool ToBasementObjective;

        private int CashRoomPushButtonIndex;
        /// <summary>
        /// Native entity handle of the cash room vault door; InterpCashRoomVaultDoorHeading does
        /// nothing while DOES_ENTITY_EXIST reports it missing.
        /// </summary>
        private int CashRoomVaultDoor;
        /// <summary>
        /// Seconds of door swing gone by so far, added up across calls;
        /// InterpCashRoomVaultDoorHeading never resets it, so it has to go back to zero before a
        /// new swing starts.
        /// </summary>
        private float CashRoomVaultDoorElapsed;
        private int CashRoomVaultDoorOpenedGameTime;
        private bool CashRoomVaultDoorOpeningSound;
        private bool CashRoomVaultDoorClosingSound;
        private bool ExitingCashRoomVault;
        private bool CashRoomDoorButtonSound;

        /// <summary>
        /// Current step of MantrapSwipeControl, from 0 to 8; step 5 is the shared cleanup step,
        /// reached both from a cancel and after the doors unlock.
        /// </summary>
        private int MantrapSwipeIndex;
        /// <summary>
        /// Game.GameTime taken when the success loop starts; step 7 waits until more than 5000 ms
        /// have passed since this value.
        /// </summary>
        private int SwipedMantrapGameTime;
        /// <summary>
        /// Set only by SetMantrapTunnelDoors, to true once state 0 has been applied to all four
        /// registered doors; while it is true, step 0 of the swipe no longer offers the keypads.
        /// </summary>
        private bool UnlockedMantrap;

        private int PlantLeftVaultExplosiveIndex;
        private int PlantRightVaultExplosiveIndex;

        private int UsePowerBoxIndex;
        private int UsedPowerBoxGameTime;
        private bool ScriptCasinoBlackout;
        private int WaitForBelleAtVaultGameTime;
        private bool AddedTimeLeftTimerBar;
        
        private int GasControlIndex;
        private bool AlreadyLeftVaultOnce;
        private bool SetOffPoisonGas;
        private float HazeEvolution;
        private bool GasEffectsTriggered;

        private bool ShownNearbyHelpText;
        private bool CreatedWallDamageHide = false;

        private bool CutsceneInit = false;
        private bool CutsceneShouldSetModelBack = false;
        private bool PrefetchedSrl = false;

        private int NooseCutsceneControlIndex;
        private int BuyerCutsceneControlIndex;

        private int ScriptApproachSelection;
        private int ScriptOutfitSelection;
        private int ScriptWeaponLoadoutSelection;

        private BagVariantTypes PreviousBagType;
        private BanknotesEffect BanknotesEffect;
        private int InitializeFinaleGameTime;

        private int[] Interiors;

        /// <summary>
        /// Eight points that line up by index with IPLs, going by the matching labels: entry 0 is
        /// the tunnel, entry 4 the vault, and so on.
        /// </summary>
        private readonly Vector3[] InteriorCoords = [
            // Tunnel
            new Vector3(2497.7f, -312.8f, -69.9f),
            
            // Casino Back
            new Vector3(2523.4f, -270.0f, -58.7f),
            
            // Casino Hotel
            new Vector3(2504.4f, -257.2f, -39.1f),
            
            // Casino Loading
            new Vector3(2554.0f, -281.4f, -64.7f),
            
            // Casino Vault
            new Vector3(2488.3f, -267.4f, -70.6f),
            
            // Casino Utility
            new Vector3(2519.9f, -255.3f, -24.1f),
            
            // Casino Shaft
            new Vector3(2572.9f, -253.4f, -64.7f),
            
            // Casino Heist
            new Vector3(2479.3f, -273.9f, -58.0f)
        ];

        /// <summary>
        /// Eight map IPL names in the same order as InteriorCoords.
        /// </summary>
        private readonly string[] IPLs = [
            "ch_DLC_Tunnel",
            "ch_DLC_Casino_Back",
            "ch_DLC_Casino_Hotel",
            "ch_DLC_Casino_Loading",
            "ch_DLC_Casino_Vault",
            "ch_DLC_Casino_Utility",
            "ch_dlc_casino_shaft",
            "ch_DLC_Casino_Heist"
        ];

        private readonly string[] ScriptAudioBanks = [
            "DLC_HEIST3\\CASINO_HEIST_FINALE_GENERAL_01",
            "DLC_HEIST3\\CASINO_HEIST_FINALE_GENERAL_02",
            "DLC_24-1/YK_Survival",
            "DLC_24-1/YK_Survival_02"
        ];

        private readonly string[] PtfxAssets = [
            "scr_ch_finale",
            "cut_hs3f"
        ];

        private Camera EntryCam;
        private Camera DrillCam;

        private Blip EntryBlip;
        private Blip ElevatorBlip;
        private Blip StairsBlip;
        private Blip OuterMantrapLeftKeypadBlip;
        private Blip OuterMantrapRightKeypadBlip;
        private Blip InnerMantrapLeftKeypadBlip;
        private Blip InnerMantrapRightKeypadBlip;
        private Blip EnterMantrapBlip;
        private Blip GoToVaultBlip;
        private Blip PlantLeftVaultExplosiveBlip;
        private Blip PlantRightVaultExplosiveBlip;
        private Blip ExplosiveRadiusBlip;
        private Blip LeaveVaultBlip;
        private Blip ExitBlip;
        private Blip DeliverToBuyerBlip;
        private Blip BelleBlip;
        private Blip GoToStaffLobbyBlip;

        private Ped Belle;
        private bool HasPreviousPlayerPedOutfitSet;
        private bool HasPreviousPlayerPedWeaponsSet;
        private int GroupId;

        private Prop Bag;
        private Prop VaultDoor;
        private Prop DesVault;
        private Prop DesVault2;
        private Prop OpenDailyStorageButton;
        private Prop ExitDailyStorageButton;
        private List<Prop> Cabinets;
        /// <summary>
        /// Must hold at least four scanner props before GetMantrapCardSwipeData or
        /// MantrapSwipeControl runs, because both index it from 0 to 3.
        /// </summary>
        private Prop[] FingerprintScanners;
        private Prop[] Explosives;
        private Prop PowerBox;

        private Vehicle PodiumVehicle;
        private Vehicle BuyerVehicle;

        private Vehicle PreviousCurrentVehicle;

        private Rappelling[] Rappels;

        private SynchronizedScene CashRoomPushButtonScene;

        private List<TrollyGrab> VaultTrollies;
        private List<BaseMinigame> Minigames;
        private List<FingerprintScanner> lFingerprintScanners;

        /// <summary>
        /// Swipe data for the keypad the player chose and for its paired keypad used by Belle; step
        /// 0 sets both, and step 5 disposes of both.
        /// </summary>
        private MantrapCardSwipeData PlayerMantrapCardSwipeData;
        private MantrapCardSwipeData BelleMantrapCardSwipeData;
        private SynchronizedScene PlantExplosiveScene;
        private SynchronizedScene DrillScene;
        private SynchronizedScene VaultExplosionScene;
        private SynchronizedScene HingeScene;
        private SynchronizedScene UsePowerBoxScene;

        private int[] GasPtfxEffects;
        private int HazePtfxEffect;

        private Celebration CelebrationScaleform;
        private HeistCelebration HeistCelebrationScaleform;
        private int DrillScaleform;
        private NumberTimerBar TakeTimerBar;
        private NumberTimerBar ThermalChargesBar;
        private CountdownTimerBar TimeLeftTimerBar;
        private FrontendLobbyMenu FrontendLobbyMenu;

        /// <summary>
        /// Four description lines for the lobby menu, one for each choice page in order: approach,
        /// outfit, loadout, confirm.
        /// </summary>
        private string[] FrontendDescriptions = [
            "Choose a Approach.",
            "Pick a Outfit.",
            "Weapon Loadout: ",
            "Feeling ready to start?"
        ];

        /// <summary>
        /// Three loadout item lists that line up by index with WeaponLoadoutOptions; each "~n~" is
        /// a line break in the game's text formatting.
        /// </summary>
        private string[] FrontendWLDescriptions = [
            "~n~- Stun Gun~n~- Pistol~n~- Micro SMG",
            "~n~- Ceramic Pistol~n~ - Micro SMG",
            "~n~- SMG~n~- Pump Shotgun~n~- Molotov (10x)"
        ];

        /// <summary>
        /// Six approach labels, the last of which is a "Random" choice.
        /// </summary>
        private string[] ApproachOptions = [
            "Rappel (Silent & Sneaky)",
            "Lucky (Big Con)",
            "Main Entrance (Aggressive)",
            "Sewer (Aggressive)",
            "Celebrity (Big Con)",
            "Random"
        ];

        private string[] OutfitOptions = [
            "The Creeper",
            "The Lifter",
            "The Pilferer",
            "The Skulker",
            "The Slinker",
            "The Sneaker",
            "The Bagger",
            "The Compressor",
            "The Debugger",
            "The Depositor",
            "The Eradicator",
            "The Sprayer",
            "The Desert",
            "The Glacier",
            "The Grassland",
            "The Icefield",
            "The Swamp",
            "The Woods",
            "The Defender",
            "The Enactor",
            "The Imposer",
            "The Rigid",
            "The Shatterproof",
            "The Unbreakable"
        ];

        private string[] WeaponLoadoutOptions = [
            "Supressed",
            "Conned",
            "Guns Blazing"
        ];

        private Vector3 EntryMarkerPosition = new Vector3(
            923.5f, // X
            47.4f,  // Y
            80.1f   // Z
        );

        /// <summary>
        /// Four door system names that line up by index with the models and positions arrays in
        /// SetMantrapTunnelDoors; entries 0 and 1 form one right/left pair and entries 2 and 3 the
        /// other. RemoveDoorsFromSystem uses the same names.
        /// </summary>
        private string[] DoorHashNames =
        {
            "ch_tunnel_r_01",
            "ch_tunnel_l_01",
            "ch_tunnel_r_02",
            "ch_tunnel_l_02"
        };

        private Vector3 PlayerPosePosition = new Vector3(
            931.43f, // X
            42.50f,  // Y
            81.1f    // Z
        );

        private Vector3 PlayerPoseRotation = new Vector3(
            0.0f,  // Pitch
            0.0f,  // Roll
            50.0f  // Yaw
        );

        private Vector3 TransToStaffLobbyMarkerPosition = new Vector3(
            2525.8f,     // X Pos 
            -251.8675f,  // Y Pos
            -61.2886f    // Z Pos.
        );

        private Vector3 DailyStorageVaultDoorPosition = new Vector3(
            2522.89f,  // X Pos
            -285.465f, // Y Pos
            -58.4732f  // Z Pos
        );

        private Vector3 DailyStorageVaultDoorRotation = new Vector3(
            0.0f, // Pitch
            0.0f, // Roll
            180.0f             // Heading
        );

        private Vector3 ElevatorPosition = new Vector3(
            2518.667f,
            -279.4095f,
            -59.703f
        );

        private Vector3 ElevatorRotation = new Vector3(
            0f,  // Pitch
            0f,  // Roll
            90f  // Heading
        );

        private Vector3 StairsPosition = new Vector3(
            2514.6f, 
            -280.74f,
            -59.7033f
        );

        private Vector3 EnterMantrapPosition = new Vector3(
            2427.480f,
            -246.970f,
            -71f
        );

        private Vector3 VaultCentrePosition = new Vector3(
            2527.0f,
            -238.5f,
            -71.8f
        );

        private Vector3 GoToVaultPosition = new Vector3(
            2504.97f,
            -238.3102f,
            -70.1788f
        );

        /// <summary>
        /// Lies 2 units lower in Y than GoToVaultPosition (-240.3102 against -238.3102); X and Z
        /// are the same.
        /// </summary>
        private Vector3 VaultDoorPosition = new Vector3(
            2504.97f,
            -240.3102f,
            -70.1788f
        );

        private Vector3 VaultDoorRotation = new Vector3(
            0f,  // Pitch
            0f,  // Roll
            90f
        );

        private Vector3 VaultExplosionPosition = new Vector3(
            2488.348f,
            -267.364f,
            -71.646f
        );

        private Vector3 VaultExplosionRotation = new Vector3(
            0f,  // Pitch
            0f,  // Roll
            0f  // Heading
        );

        private Vector3 ExitVaultPosition = new Vector3(
            2499.385f,
            -238.545f,
            -71.7175f
        );

        private Vector3 ExitCasinoPosition = new Vector3(
            2549.1f,
            -269.4499f,
            -59.7031f
        );

        private Vector3 ExitCasinoStaffLobbyHingePosition = new Vector3(
            2550.1587f,
            -271.7989f,
            -58.5732f
        );

        private Vector3 ExitCasinoStaffLobbyHingeRotation = new Vector3(
            0f,  // Pitch
            0f,  // Roll
            -90f // Heading
        );

        private Vector3 DeliverToBuyerCheckpointPosition = new Vector3(
            -594.1400f,
            5298.9980f,
            69.2343f
        );
        
        /// <summary>
        /// The DLC check runs first. If any pack is missing, VerifyDLCPack throws, the constructor
        /// fails, and neither the map fixes nor the Tick and Aborted handlers are set up.
        /// </summary>
        public ModProcess()
        {
            this.VerifyDLCPacks();
            
            this.ApplyMapFixes();
            
            Tick += OnTick;
            Aborted += OnAborted;
        }

        /// <summary>
        /// Hashes the pack name with GET_HASH_KEY, asks IS_DLC_PRESENT for that hash, and throws a
        /// plain Exception naming the pack when the answer is false.
        /// </summary>
        public void VerifyDLCPack(string dlcPackName)
        {
            if (!Function.Call<bool>(Hash.IS_DLC_PRESENT, Function.Call<int>(Hash.GET_HASH_KEY, dlcPackName)))
            {
                throw new Exception($"[ModProcess]: DLC pack '{dlcPackName}' is not present. Please verify your game files.");
            }
        }
    
        /// <summary>
        /// Checks the list in order and stops at the first missing pack, because the exception from
        /// VerifyDLCPack is not caught here; later packs in the list are then never checked.
        /// </summary>
        public void VerifyDLCPacks()
        {
            string[] requiredDLCs =
            {
                "mp2023_01",
                "mp2023_01_g9ec",
                "mp2023_02",
                "mp2023_02_g9ec",
                "mp2024_01",
                "mp2024_01_g9ec",
                "mp2024_02",
                "mp2024_02_G9EC",
                "mp2025_01",
                "mp2025_01_G9EC",
                "mpairraces",
                "mpapartment",
                "mpassault",
                "mpbattle",
                "mpbiker",
                "mpchristmas2",
                "mpchristmas2017",
                "mpchristmas2018",
                "mpchristmas3",
                "mpchristmas3_g9ec",
                "mpexecutive",
                "mpg9ec",
                "mpgunrunning",
                "mphalloween",
                "mpheist",
                "mpheist3",
                "mpheist4",
                "mpimportexport",
                "mpjanuary2016",
                "mplowrider",
                "mplowrider2",
                "mpluxe",
                "mpluxe2",
                "mppatchesng",
                "mpreplay",
                "mpsecurity",
                "mpsmuggler",
                "mpspecialraces",
                "mpstunt",
                "mpsum",
                "mpsum2",
                "mpSum2_G9EC",
                "mptuner",
                "mpvalentines2",
                "mpvinewood",
                "mpxmas_604490",
                "patch2023_01",
                "patch2023_01_g9ec",
                "patch2023_02",
                "patch2024_01",
                "patch2024_01_g9ec",
                "patch2024_02",
                "patch2025_01",
                "patchday10ng",
                "patchday11ng",
                "patchday12ng",
                "patchday13ng",
                "patchday14ng",
                "patchday15ng",
                "patchday16ng",
                "patchday17ng",
                "patchday18ng",
                "patchday19ng",
                "patchday1ng",
                "patchday20ng",
                "patchday21ng",
                "patchday22ng",
                "patchday23ng",
                "patchday24ng",
                "patchday25ng",
                "patchday26ng",
                "patchday27g9ecng",
                "patchday27ng",
                "patchday28g9ecng",
                "patchday28ng",
                "patchday2bng",
                "patchday2ng",
                "patchday3ng",
                "patchday4ng",
                "patchday5ng",
                "patchday6ng",
                "patchday7ng",
                "patchday8ng",
                "patchday9ng",
                "patchdayg9ecng"
            };
            
            foreach (string dlc in requiredDLCs)
            {
                VerifyDLCPack(dlc);
            }
        }

        public void ApplyMapFixes()
        {
            // ON_ENTER_MP is called before the three IPL requests below.
            Function.Call(Hash.ON_ENTER_MP);
            
            Function.Call(Hash.REQUEST_IPL, "hei_dlc_windows_casino");
            Function.Call(Hash.REQUEST_IPL, "vw_dlc_casino_door");
            Function.Call(Hash.REQUEST_IPL, "hei_dlc_casino_door");
        }

        /// <summary>
        /// A passed approach takes the place of the current Approach field. For example,
        /// GetIntroCutsceneString(Approaches.Sewer) returns "HS3F_DIR_SEW" whatever this.Approach
        /// holds. Approaches with no arm, Invalid among them, give "INVALID".
        /// </summary>
        public string GetIntroCutsceneString(Approaches? approach = null) 
        {
            return (approach ?? this.Approach) switch 
            {
                Approaches.Rappel => "HS3F_MUL_RP1",
                Approaches.MainEntrance => "HS3F_DIR_ENT",
                Approaches.Lucky => "HS3F_SUB_VLT",
                Approaches.Sewer => "HS3F_DIR_SEW",
                Approaches.Celebrity => "HS3F_SUB_CEL",
                _ => "INVALID"
            };
        }

        /// <summary>
        /// Rappel and MainEntrance report the end 500 ms before the cutscene's total length: with a
        /// 60000 ms cutscene, this is true once GET_CUTSCENE_TIME passes 59500. Lucky, Sewer and
        /// Celebrity wait until IS_CUTSCENE_PLAYING turns false. Any other approach always gets
        /// false.
        /// </summary>
        public bool GetIntroCutsceneShouldEnd()
        {
            switch (this.Approach)
            {
                case Approaches.Rappel:
                case Approaches.MainEntrance:
                    if (Function.Call<int>(Hash.GET_CUTSCENE_TIME) > Function.Call<int>(Hash.GET_CUTSCENE_TOTAL_DURATION) - 500) 
                        return true;
                    // Before the last 500 ms, the Rappel and MainEntrance case falls out here to
                    // the final false.
                    break;
                
                case Approaches.Lucky:
                case Approaches.Sewer:
                case Approaches.Celebrity:
                    return !Function.Call<bool>(Hash.IS_CUTSCENE_PLAYING);
            }
            
            return false;
        }

        /// <summary>
        /// Moves the door a little more on each call and returns true on the call where progress
        /// reaches 1. Progress is the summed elapsed time divided by seconds, capped at 1, then
        /// eased with a cubic ease-out. Example with seconds = 10 and 5 s elapsed: time 0.5, eased
        /// 1 - 0.5³ = 0.875, so a swing from 0 to 90 puts the heading at 78.75. When the door
        /// entity is missing, elapsed time is not added and the result is false.
        /// </summary>
        public bool InterpCashRoomVaultDoorHeading(float from, float to, float seconds = 10.0f)
        {
            if (Function.Call<bool>(Hash.DOES_ENTITY_EXIST, this.CashRoomVaultDoor))
            {
                // Increment elapsed time.
                this.CashRoomVaultDoorElapsed += Game.LastFrameTime;

                // Normalised time (0.0 to 1.0).
                float time = Math.Min(this.CashRoomVaultDoorElapsed / seconds, 1.0f);

                // Easing function (cubic ease-out).
                float easedTime = 1f - (float)Math.Pow(1f - time, 3);

                // Interpolate heading.
                float heading = from + (to - from) * easedTime;

                // The heading is set again on every call, so the door ends exactly at `to` once
                // time is capped at 1.
                Function.Call(Hash.SET_ENTITY_HEADING, this.CashRoomVaultDoor, heading);

                // Return true when interpolation is done.
                return time >= 1f;
            }

            return false;
        }

        /// <summary>
        /// Builds the swipe data for one keypad. Position and rotation come from the scanner prop
        /// at that index. Even indices use the "ped_a" clips and odd indices the "ped_b" clips.
        /// Clip slots are 0 enter, 1 enter_loop, 2 intro_b, 3 loop, 4 pass, 5 exit, and
        /// MantrapSwipeControl plays them by these slot numbers.
        /// </summary>
        public MantrapCardSwipeData GetMantrapCardSwipeData(int i)
        {
            // Only indices 0 to 3 are valid, matching the four scanners; anything else throws
            // before FingerprintScanners is read.
            if (i is < 0 or > 3)
            {
                throw new Exception($"[ModProcess]: Mantrap Card Swipe Data index out of range ({i}). The value must be between 0 and 3.");
            }
            
            MantrapCardSwipeData mData = new MantrapCardSwipeData();

            mData.Id = i;
            mData.Position = this.FingerprintScanners[i].Position;
            mData.Rotation = this.FingerprintScanners[i].Rotation;

            switch (i)
            {
                case 0:
                case 2:
                    mData.Clips = [
                        "ped_a_enter",
                        "ped_a_enter_loop",
                        "ped_a_intro_b",
                        "ped_a_loop",
                        "ped_a_pass",
                        "ped_a_exit"
                    ];
                    break;
                
                case 1:
                case 3:
                    mData.Clips = [
                        "ped_b_enter",
                        "ped_b_enter_loop",
                        "ped_b_intro_b",
                        "ped_b_loop",
                        "ped_b_pass",
                        "ped_b_exit"
                    ];
                    break;
            }

            return mData;
        }

        /// <summary>
        /// Applies a door state to all four mantrap tunnel doors. A door not yet in the door system
        /// is only registered on this call, and its state is left as is. A door already registered
        /// gets the state and a 5.0 automatic distance. The result is true only if all four were
        /// already registered when the call began, so right after a fresh registration the method
        /// returns false and the state is applied on a later call. Only state 0 sets
        /// UnlockedMantrap to true.
        /// </summary>
        public bool SetMantrapTunnelDoors(int state)
        {
            // Records, for each door, whether it was already registered before this call.
            bool[] sets = new bool[4] { false, false, false, false };
            string[] models =
            [
                "ch_prop_ch_tunnel_door_01_r",
                "ch_prop_ch_tunnel_door_01_l",
                "ch_prop_ch_tunnel_door_01_r",
                "ch_prop_ch_tunnel_door_01_l"
            ];
            Vector3[] positions =
            [
                new Vector3(2464.183f, -280.2885f, -71.6943f),
                new Vector3(2464.183f, -278.2036f, -71.6943f),
                new Vector3(2492.28f, -239.544f, -71.73859f),
                new Vector3(2492.28f, -237.4592f, -71.73859f)
            ];
            
            for (int i = 0; i < 4; i++)
            {
                string name = this.DoorHashNames[i];

                // Checked before any ADD_DOOR_TO_SYSTEM call, so a door registered in this same
                // call still counts as not set.
                sets[i] = Function.Call<bool>(Hash.IS_DOOR_REGISTERED_WITH_SYSTEM, name.GetHashKey());

                if (!sets[i])
                {
                    Function.Call(
                        Hash.ADD_DOOR_TO_SYSTEM,
                        name.GetHashKey(),
                        models[i].GetHashKey(),
                        positions[i].X,
                        positions[i].Y,
                        positions[i].Z,
                        false,
                        false,
                        false
                    );
                }
                else
                {
                    Function.Call(
                        Hash.DOOR_SYSTEM_SET_DOOR_STATE,
                        name.GetHashKey(),
                        state,
                        false,
                        false
                    );
                    
                    Function.Call(Hash.DOOR_SYSTEM_SET_AUTOMATIC_DISTANCE, name.GetHashKey(), 5.0f, false, false);
                }
            }

            // The flag and the true result need all four doors, so one newly added door holds the
            // unlock back until the next call.
            if (sets.All(p => p))
            {
                this.UnlockedMantrap = state == 0;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Removes only the tunnel doors that are currently registered, so calling it when none are
        /// registered does nothing.
        /// </summary>
        public void RemoveDoorsFromSystem()
        {
            for (int i = 0; i < 4; i++)
            {
                string name = this.DoorHashNames[i];
                
                if (Function.Call<bool>(Hash.IS_DOOR_REGISTERED_WITH_SYSTEM, name.GetHashKey()))
                {
                    Function.Call(Hash.REMOVE_DOOR_FROM_SYSTEM, name.GetHashKey());
                }
            }
        }
        
        /// <summary>
        /// Runs the paired keycard swipe with Belle through MantrapSwipeIndex. 0 picks a keypad, 1
        /// walks both peds to their marks, 2 starts the enter clip, 3 loops, 4 waits for accept or
        /// cancel, 6 and 7 play the success sequence, 8 opens the doors, and 5 cleans up and goes
        /// back to 0.
        /// </summary>
        public void MantrapSwipeControl()
        {
            switch (this.MantrapSwipeIndex)
            {
                // Offered only while the mantrap is still locked; once it is unlocked, this step
                // does nothing.
                case 0:
                    if (!this.UnlockedMantrap)
                    {
                        Screen.ShowSubtitle("Go to one of the ~g~keypads.", 2500);
                        
                        Vector3[] NumberBlocks = new Vector3[4];
                        float[] distances = new float[4];
                        for (int i = 0; i < 4; i++)
                        {
                            // The stand point is 0.5 units back along the scanner's own Y axis,
                            // and the player must be within 1.0 of it. The first scanner in range
                            // wins, because the loop returns from inside.
                            NumberBlocks[i] = this.FingerprintScanners[i].GetOffsetPosition(new Vector3(0.0f, -0.5f, 0.0f));
                            distances[i] = Game.Player.Character.Position.DistanceTo(NumberBlocks[i]);
                            if (distances[i] < 1.0f)
                            {
                                Screen.ShowHelpTextThisFrame("Press ~INPUT_CONTEXT~ to get in position to insert the keycard.");
                                if (Game.IsControlJustPressed(Control.Context))
                                {
                                    Screen.ClearHelpText();
                                    // Guards stop reacting to the player, and player input is
                                    // turned off apart from the camera, until step 5 undoes both.
                                    Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Function.Call<int>(Hash.PLAYER_ID), true);
                                    Game.Player.SetControlState(false, SetPlayerControlFlags.LeaveCameraControlOn);
                                    Function.Call(Hash.SET_MOVEMENT_MODE_OVERRIDE, Function.Call<int>(Hash.PLAYER_ID), "DEFAULT_ACTION");
                                    PlayerMantrapCardSwipeData = this.GetMantrapCardSwipeData(i);
                                    // Pairs the keypads so Belle uses the one next to the
                                    // player's: 0 and 1 go together, as do 2 and 3. For example, i
                                    // = 2 gives Belle 3, and i = 1 gives her 0.
                                    int id = i % 2 == 0 ? i + 1 : i - 1;
                                    BelleMantrapCardSwipeData = this.GetMantrapCardSwipeData(id);
                                    this.MantrapSwipeIndex++;
                                    return;
                                }
                                // Returns while in range without a key press, so the help text
                                // shows again next frame and no further scanner is checked.
                                return;
                            }
                        }
                    }
                    break;
                
                case 1:
                    // The dictionary is requested on every call until it has loaded; the step only
                    // moves on once it has.
                    AnimDicts[3].RequestAnimDict();
                    if (AnimDicts[3].HasAnimDictLoaded())
                    {
                        Vector3 scannerPos = PlayerMantrapCardSwipeData.Position;
                        float scannerHeading = PlayerMantrapCardSwipeData.Rotation.Z;
                        // The target is the start pose of the enter clip (slot 0), relative to the
                        // scanner's position and heading, so each ped arrives where the synced
                        // animation begins.
                        Vector3 toPos = AnimDicts[3].GetAnimInitialOffsetPosition(PlayerMantrapCardSwipeData.Clips[0], scannerPos, new Vector3(0, 0, scannerHeading), 0.0f);
                        Vector3 toRot = AnimDicts[3].GetAnimInitialOffsetRotation(PlayerMantrapCardSwipeData.Clips[0], scannerPos, new Vector3(0, 0, scannerHeading), 0.0f);
                        // Walks the ped at speed 1.0 with a 20000 ms timeout, ending at the
                        // heading of the clip's start rotation.
                        Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, Game.Player.Character, toPos.X, toPos.Y, toPos.Z, 1.0f, 20000, toRot.Z, 0.01f);
                        // Keeps the go-to task running so other task changes don't cut it short
                        // before step 2 checks it.
                        Function.Call(Hash.SET_PED_KEEP_TASK, Game.Player.Character, true);

                        Vector3 scannerPos2 = BelleMantrapCardSwipeData.Position;
                        float scannerHeading2 = BelleMantrapCardSwipeData.Rotation.Z;
                        Vector3 toPos2 = AnimDicts[3].GetAnimInitialOffsetPosition(BelleMantrapCardSwipeData.Clips[0], scannerPos2, new Vector3(0, 0, scannerHeading2), 0.0f);
                        Vector3 toRot2 = AnimDicts[3].GetAnimInitialOffsetRotation(BelleMantrapCardSwipeData.Clips[0], scannerPos2, new Vector3(0, 0, scannerHeading2), 0.0f);
                        Function.Call(Hash.TASK_GO_STRAIGHT_TO_COORD, Belle, toPos2.X, toPos2.Y, toPos2.Z, 1.0f, 20000, toRot2.Z, 0.01f);
                        Function.Call(Hash.SET_PED_KEEP_TASK, Belle, true);

                        this.MantrapSwipeIndex++;
                    }
                    break;
              
                case 2:
                    // Finished means neither ped has an active go-to task any more, so both have
                    // reached their start marks (or given up after the 20000 ms timeout) before
                    // the clips begin.
                    if (Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Game.Player.Character, "SCRIPT_TASK_GO_STRAIGHT_TO_COORD".GetHashKey()) == (int)ScriptTaskStatus.Finished
                        && Function.Call<int>(Hash.GET_SCRIPT_TASK_STATUS, Belle, "SCRIPT_TASK_GO_STRAIGHT_TO_COORD".GetHashKey()) == (int)ScriptTaskStatus.Finished)
                    {
                        // Slot 0 (enter) plays once; step 3 waits for both peds to finish it.
                        PlayerMantrapCardSwipeData.Play(Game.Player.Character, 0, false);
                        BelleMantrapCardSwipeData.Play(Belle, 0, false);
                        this.MantrapSwipeIndex++;
                    }
                    break;
                
                case 3:
                    if (PlayerMantrapCardSwipeData.Finished() && BelleMantrapCardSwipeData.Finished())
                    {
                        // Slot 1 (enter_loop) loops while the game waits for the player's choice
                        // in step 4.
                        PlayerMantrapCardSwipeData.Play(Game.Player.Character, 1, true);
                        BelleMantrapCardSwipeData.Play(Belle, 1, true);
                        this.MantrapSwipeIndex++;
                    }
                    break;
                
                case 4: // Just Idle, Waiting for player input.
                    // Accept plays slot 2 (intro_b) and jumps to step 6, skipping cleanup. Cancel
                    // plays slot 5 (exit) and moves to step 5.
                    Screen.ShowHelpTextThisFrame("Press ~INPUT_FRONTEND_ACCEPT~ to insert your keycard. To back out press ~INPUT_FRONTEND_CANCEL~.");
                    if (Game.IsControlJustPressed(Control.FrontendAccept))
                    {
                        Screen.ClearHelpText();
                        PlayerMantrapCardSwipeData.Play(Game.Player.Character, 2, false);
                        BelleMantrapCardSwipeData.Play(Belle, 2, false);
                        this.MantrapSwipeIndex = 6;
                    }
                    if (Game.IsControlJustPressed(Control.FrontendCancel))
                    {
                        Screen.ClearHelpText();
                        PlayerMantrapCardSwipeData.Play(Game.Player.Character, 5, false);
                        BelleMantrapCardSwipeData.Play(Belle, 5, false);
                        this.MantrapSwipeIndex++;
                    }
                    break;
                
                case 5: // Swipe Exit Animation
                    // Reached from a cancel and also from step 8 after the doors open. It waits
                    // for both peds' clips to finish before giving control back.
                    if (PlayerMantrapCardSwipeData.Finished() && BelleMantrapCardSwipeData.Finished())
                    {
                        Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Function.Call<int>(Hash.PLAYER_ID), false);
                        // Unloads the dictionary and disposes of both swipe data objects, so a
                        // later swipe starts again from step 0 with new data.
                        AnimDicts[3].RemoveAnimDict();
                        PlayerMantrapCardSwipeData.Dispose();
                        BelleMantrapCardSwipeData.Dispose();
                        Game.Player.SetControlState(true, SetPlayerControlFlags.None);
                        Game.Player.Character.Task.ClearAll();
                        Belle.Task.ClearAll();
                        // Going back to 0 lets the player try again after a cancel; after a
                        // success, UnlockedMantrap keeps step 0 from doing anything.
                        this.MantrapSwipeIndex = 0;
                    }
                    break;
                
                case 6: // Swipe Success Animation
                    if (PlayerMantrapCardSwipeData.Finished() && BelleMantrapCardSwipeData.Finished())
                    {
                        // Slot 3 (loop) plays looped during the 5000 ms wait, and the start time
                        // is recorded for step 7.
                        PlayerMantrapCardSwipeData.Play(Game.Player.Character, 3, true);
                        BelleMantrapCardSwipeData.Play(Belle, 3, true);
                        this.SwipedMantrapGameTime = Game.GameTime;
                        this.MantrapSwipeIndex++;
                    }
                    break;
                
                case 7: // Still Idle, waiting for mantrap doors to open.
                    // Once more than 5000 ms have passed since the loop began, the success sound
                    // plays and slot 4 (pass) runs once.
                    if (Game.GameTime - this.SwipedMantrapGameTime > 5000)
                    {
                        Function.Call(Hash.PLAY_SOUND_FROM_ENTITY, -1, "Keycard_Success", Game.Player.Character, "DLC_HEISTS_BIOLAB_FINALE_SOUNDS", true, 10);
                        PlayerMantrapCardSwipeData.Play(Game.Player.Character, 4, false);
                        BelleMantrapCardSwipeData.Play(Belle, 4, false);
                        this.MantrapSwipeIndex++;
                    }
                    break;
                
                case 8:
                    // Called again on later steps until all four doors were already registered at
                    // the start of a call and state 0 applied; then step 5 waits for the pass
                    // clips to end and cleans up.
                    if (this.SetMantrapTunnelDoors(0))
                        this.MantrapSwipeIndex = 5;
                    break;
            }
        }
    }
}
