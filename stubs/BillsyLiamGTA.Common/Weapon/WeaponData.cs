// Replacement for the helper library's WeaponData: a copy of a ped's weapons, ammo and components.
using System.Collections.Generic;
using System.Linq;
using GTA;
using GTA.Native;

namespace BillsyLiamGTA.Common.SHVDN.Weapon
{
    public class WeaponData
    {
        private Dictionary<WeaponHash, int> ammo;
        private List<(uint weapon, int component)> components;
        private WeaponHash current;

        public static WeaponData GetData(GTA.Ped ped) => new WeaponData
        {
            ammo = new Dictionary<WeaponHash, int>(ped.Weapons.ammo),
            components = ped.Weapons.components.ToList(),
            current = ped.Weapons.current
        };

        public static void SetFromData(GTA.Ped ped, WeaponData data)
        {
            foreach (var weapon in data.ammo) ped.Weapons.Give(weapon.Key, weapon.Value, false, true);
            foreach (var c in data.components) Function.Call(Hash.GIVE_WEAPON_COMPONENT_TO_PED, ped, c.weapon, c.component);
            ped.Weapons.Select(data.current);
        }
    }
}
