// Replacement for the helper library's root members (BagManager, CutsceneTools, Respawn), written from the mod's calls.
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.StandIn;

namespace BillsyLiamGTA.Common.SHVDN
{
    /// <summary>The bag a ped carries is its component 5 (the bag slot); each variant is one drawable of that slot.</summary>
    public static class BagManager
    {
        public enum BagVariantTypes { None, PillBox, Duffel }

        private const int BagComponent = 5;
        private static readonly Dictionary<BagVariantTypes, int> Drawables = new Dictionary<BagVariantTypes, int>
        {
            { BagVariantTypes.None, 0 }, { BagVariantTypes.PillBox, 45 }, { BagVariantTypes.Duffel, 82 }
        };

        public static BagVariantTypes GetBagVariantTypeFromPed(GTA.Ped ped) =>
            ped.components.TryGetValue(BagComponent, out var bag) ? Drawables.FirstOrDefault(d => d.Value == bag.drawable).Key : BagVariantTypes.None;

        /// <summary>A loose bag prop where the ped stands, for scenes that animate the bag apart from the ped.</summary>
        public static Prop CreateBagPropFromPed(GTA.Ped ped) => World.CreateProp("hei_p_m_bag_var22_arm_s", ped.Position, false, false);

        public static void RemoveBag(GTA.Ped ped) => SetBagFromVariantType(ped, BagVariantTypes.None);

        public static void SetBagFromVariantType(GTA.Ped ped, BagVariantTypes type) =>
            Function.Call(Hash.SET_PED_COMPONENT_VARIATION, ped, BagComponent, Drawables[type], 0, 0);
    }

    /// <summary>Cutscenes need freemode peds in their MP slots: the player's model is swapped for the cutscene and outfits are kept per slot.</summary>
    public static class CutsceneTools
    {
        private static readonly Dictionary<string, Dictionary<int, (int, int)>> Outfits = new Dictionary<string, Dictionary<int, (int, int)>>();
        private static Model? previousModel;

        public static void PlayerPedModelSet()
        {
            GTA.Ped player = Game.Player.Character;
            if (player.Model == PedHash.FreemodeMale01 || player.Model == PedHash.FreemodeFemale01) return;
            previousModel = player.Model;
            player.model = PedHash.FreemodeMale01;
            Sim.Print("player", $"model {player.Model} for the cutscene");
        }

        public static void PlayerPedModelSetBack()
        {
            if (previousModel == null) return;
            Game.Player.Character.model = previousModel.Value;
            previousModel = null;
            Sim.Print("player", $"model {Game.Player.Character.Model}");
        }

        public static void InitCutscenePedCompArrays() => Outfits.Clear();

        public static void ResetCutscenePedCompArrays() => Outfits.Clear();

        public static void SetPedOutfitCutscene(string handle, GTA.Ped ped) => Outfits[handle] = new Dictionary<int, (int, int)>(ped.components);

        public static void GetPedOutfitCutscene(string handle, GTA.Ped ped)
        {
            if (!Outfits.TryGetValue(handle, out var outfit)) return;
            foreach (var component in outfit.Where(c => c.Key < 100))
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, ped, component.Key, component.Value.Item1, component.Value.Item2, 0);
        }
    }

    /// <summary>After the game respawns a dead player, puts them at the custom respawn point and gives back the wanted level it keeps.</summary>
    public class Respawn : Script
    {
        private static Vector3? customPoint;
        private static bool wasDead;

        public static int ReturnWantedLevel { get; set; }

        public Respawn()
        {
            customPoint = null;
            wasDead = false;
            ReturnWantedLevel = 0;
            Tick += (s, e) => Process();
        }

        public static void SetCustomRespawnPoint(Vector3 position, bool enabled) => customPoint = enabled ? position : (Vector3?)null;

        /// <summary>False forgets the custom point, so a run starts from the game's own respawn.</summary>
        public static void SetRespawnStat(bool toggle)
        {
            if (!toggle) customPoint = null;
        }

        private static void Process()
        {
            GTA.Ped player = Game.Player.Character;
            if (player.IsDead)
            {
                wasDead = true;
                return;
            }
            if (!wasDead) return;
            wasDead = false;
            if (customPoint.HasValue) player.Position = customPoint.Value;
            if (ReturnWantedLevel > 0)
            {
                Function.Call(Hash.SET_PLAYER_WANTED_LEVEL, Function.Call<int>(Hash.PLAYER_ID), ReturnWantedLevel, false);
                Function.Call(Hash.SET_PLAYER_WANTED_LEVEL_NOW, Function.Call<int>(Hash.PLAYER_ID), false);
            }
        }
    }
}
