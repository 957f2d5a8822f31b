// Stand-in for ScriptHookVDotNet's GTA enums: the members the mod and the library use.
namespace GTA
{
    /// <summary>
    /// Each enum keeps only the members listed here, while the library's enums hold many more.
    /// </summary>
    public enum Control
    {
        Jump = 22, Sprint = 21, Attack = 24, Aim = 25, Context = 51, SkipCutscene = 18,
        FrontendDown = 187, FrontendUp = 188, FrontendLeft = 189, FrontendRight = 190,
        FrontendAccept = 201, FrontendCancel = 202
    }

    public enum SetPlayerControlFlags { None = 0, LeaveCameraControlOn = 256 }

    public enum AudioFlags { LoadMPData, WantedMusicDisabled, DisableFlightMusic }

    public enum BlipSprite { Standard = 1, Keypad = 767 }

    public enum BlipColor { Red = 1, Green = 2, Blue = 3, Yellow = 5 }

    public enum Bone { SkelPelvis = 11816, SkelSpine0 = 23553 }

    public enum CameraShake { Hand }

    public enum MarkerType { VerticalCylinder = 1 }

    public enum ScriptedCameraNameHash { DefaultScriptedCamera = 1975309891 }

    public enum ScriptTaskStatus { Finished = 7 }

    public enum VehicleColor { MetallicLavaRed = 150 }

    public enum VehicleLockStatus { Unlocked = 1, Locked = 2 }

    public enum VehicleSeat { Driver = -1 }

    public enum VehicleHash { Tahoma = -461850249 }

    public enum WeaponHash : uint
    {
        Unarmed = 0xA2719263, Pistol = 0x1B06D571, CeramicPistol = 0x2B5EF5EC, StunGunMultiplayer = 0x45CD9CF3,
        MicroSMG = 0x13532244, SMG = 0x2BE6766B, PumpShotgun = 0x1D073A89, Molotov = 0x24B17070
    }

    public enum PedHash { FreemodeMale01 = 1885233650, FreemodeFemale01 = -1667301416 }
}
