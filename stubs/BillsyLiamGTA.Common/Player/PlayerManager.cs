// Replacement for the helper library's PlayerManager: saves the player's outfit and weapons and puts them back.
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;
using BillsyLiamGTA.Common.SHVDN.Weapon;

namespace BillsyLiamGTA.Common.SHVDN.Player
{
    public static class PlayerManager
    {
        private static Dictionary<int, (int drawable, int texture)> outfit;
        private static WeaponData weapons;

        public static void SetPreviousPlayerPedOutfit() => outfit = new Dictionary<int, (int, int)>(Game.Player.Character.components);

        public static void SetPreviousPlayerPedWeapons() => weapons = WeaponData.GetData(Game.Player.Character);

        /// <summary>Puts back every component saved; a component the ped did not have then is reset to 0.</summary>
        public static void GetPreviousPlayerPedOutfit()
        {
            if (outfit == null) return;
            GTA.Ped ped = Game.Player.Character;
            foreach (int component in ped.components.Keys.Where(c => c < 100 && !outfit.ContainsKey(c)).ToList())
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, ped, component, 0, 0, 0);
            foreach (var c in outfit.Where(c => c.Key < 100))
                Function.Call(Hash.SET_PED_COMPONENT_VARIATION, ped, c.Key, c.Value.drawable, c.Value.texture, 0);
        }

        public static void GetPreviousPlayerPedWeapons()
        {
            if (weapons == null) return;
            Game.Player.Character.Weapons.RemoveAll();
            WeaponData.SetFromData(Game.Player.Character, weapons);
        }
    }
}
