// Replacement for the helper library's Elements.Extensions: thin wrappers over the game's natives.
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.StandIn;

namespace BillsyLiamGTA.Common.SHVDN.Elements
{
    public static class Extensions
    {
        public static int GetHashKey(this string value) => Function.Call<int>(Hash.GET_HASH_KEY, value);

        public static void RequestAnimDict(this string dict) => Sim.Request("animdict", dict);

        public static bool HasAnimDictLoaded(this string dict) => Sim.IsLoaded("animdict", dict);

        public static void RemoveAnimDict(this string dict) => Sim.Unload("animdict", dict);

        public static void ReleaseNamedScriptAudioBank(this string bank) => Sim.Unload("audiobank", bank);

        public static Vector3 GetAnimInitialOffsetPosition(this string dict, string clip, Vector3 pos, Vector3 rot, float phase = 0f) =>
            Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, dict, clip, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, phase, 2);

        public static Vector3 GetAnimInitialOffsetRotation(this string dict, string clip, Vector3 pos, Vector3 rot, float phase = 0f) =>
            Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_ROTATION, dict, clip, pos.X, pos.Y, pos.Z, rot.X, rot.Y, rot.Z, phase, 2);

        public static int GetRandomIntInRange(int min, int max) => Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, min, max);

        public static bool RequestMissionAudioBank(string bank, bool networked) => Function.Call<bool>(Hash.REQUEST_SCRIPT_AUDIO_BANK, bank, networked, -1);

        public static void StartAudioScene(string scene) => Function.Call(Hash.START_AUDIO_SCENE, scene);

        public static void StopAudioScene(string scene) => Function.Call(Hash.STOP_AUDIO_SCENE, scene);

        public static bool PrepareMusicEvent(string name) => Function.Call<bool>(Hash.PREPARE_MUSIC_EVENT, name);

        public static void TriggerMusicEvent(string name) => Function.Call(Hash.TRIGGER_MUSIC_EVENT, name);

        public static void SetPlayerPedLocation(Vector3 pos, float heading, bool noOffset) => SetPedLocation(Game.Player.Character, pos, heading, noOffset);

        public static void SetPedLocation(GTA.Ped ped, Vector3 pos, float heading, bool noOffset)
        {
            if (noOffset) ped.PositionNoOffset = pos;
            else ped.Position = pos;
            ped.Heading = heading;
        }
    }
}
