/*
 * Populates the heist interior with its props, vehicle and companion ped, and supplies outfit,
 * group and clip-set helpers for peds. SpawnEntities is the entry point: it spawns Belle, creates
 * the shared Minigames and Cabinets lists, fills them, wires each minigame's ValueAdded event to
 * the take timer bar, then places the vault doors, buttons, scanners, power box and podium
 * vehicle. Spawned entities are kept in fields of the partial class so other parts of ModProcess
 * can read them later. SetupGroup reads Belle, so it only groups her if SpawnBelle has already
 * run.
 */
using BillsyLiamGTA.Common.SHVDN;
using BillsyLiamGTA.Common.SHVDN.Graphics.TimerBars;
using BillsyLiamGTA.Common.SHVDN.Minigames;
using BillsyLiamGTA.Common.SHVDN.Minigames.Fingerprint;
using BillsyLiamGTA.Common.SHVDN.Ped;
using BillsyLiamGTA.Common.SHVDN.Weapon;
using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace DorbeRex
{
	public partial class ModProcess : Script
	{
		/// <summary>
		/// Places one prop at each of the 42 cabinet slots and turns some of them into minigames;
		/// it does nothing unless SpawnEntities has created both lists first.
		/// </summary>
		private void GenerateCabinets()
		{
			if (Cabinets != null && Minigames != null)
			{
				for (int i = 0; i < 42; i++)
				{
					int model = RandomCabinetModel();

					// GetCabinetLocation(i) returns a four-component value: X, Y and Z give the
					// position and W gives the yaw, which is passed as the Z rotation.
					Vector3 cabinetLoc = new Vector3(
						GetCabinetLocation(i).X,
						GetCabinetLocation(i).Y,
						GetCabinetLocation(i).Z
					);

					float heading = GetCabinetLocation(i).W;

					Prop cabinet = World.CreatePropNoOffset(
						model,
						cabinetLoc,
						new Vector3(0f, 0f, heading),
						false
					);
					// A failed spawn skips the slot, so Cabinets can end up with fewer than 42
					// entries and indexes in it need not match slot numbers.
					if (cabinet == null) continue;

					Cabinets.Add(cabinet);

					// The minigame is chosen from the hash of the model that was actually spawned.
					// Any hash not listed gets a cabinet prop but no minigame.
					switch (cabinet.Model.Hash)
					{
						case -2110344306: // Lockbox 1
							Lockbox lockbox1 = new(cabinet)
							{
								Pattern = 1
							};
							Minigames.Add(lockbox1);
							break;
						case 1941903007: // Lockbox 2
							Lockbox lockbox2 = new(cabinet)
							{
								Pattern = 2
							};
							Minigames.Add(lockbox2);
							break;
						case -815542789: // Lockbox 3
							Lockbox lockbox3 = new(cabinet)
							{
								Pattern = 3
							};
							Minigames.Add(lockbox3);
							break;
						case 2068850345: // Artwork
							Artwork artwork = new(cabinet);
							Minigames.Add(artwork);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Picks one of three trolly models and writes the matching grab type to the caller's
		/// variable through the ref parameter.
		/// </summary>
		private Model GetRandomTrollyModel(ref TrollyGrab.TrollyGrabTypes variant)
		{
			// The upper bound of this native is exclusive, so type is 0, 1 or 2, one per case.
			int type = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3);
			switch (type)
			{
				case 0:
					variant = TrollyGrab.TrollyGrabTypes.Cash;
					return new Model("ch_prop_ch_cash_trolly_01a");
				case 1:
					variant = TrollyGrab.TrollyGrabTypes.Gold;
					return new Model("ch_prop_gold_trolly_01a");
				case 2:
					variant = TrollyGrab.TrollyGrabTypes.Diamond;
					return new Model("ch_prop_diamond_trolly_01a");
				default:
					return new Model((string)null);
			}
		}

		/// <summary>
		/// Creates Belle at the player's position and makes her a non-targetable, invincible ally
		/// who carries the player's weapons.
		/// </summary>
		private void SpawnBelle()
		{
			Ped player = Game.Player.Character;
			Belle = World.CreatePed(new Model(PedHash.FreemodeFemale01), player.Position);
			if (Belle != null && Belle.Exists())
			{
				// Configures her components to her usual outfit.
				Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Belle, 1, 182, 0, 0);
				Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Belle, 3, 127, 6, 0);

				Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Belle, 4, 69, 6, 0);
				Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Belle, 5, 82, 0, 0);

				Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Belle, 6, 48, 6, 0);
				Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Belle, 8, 14, 0, 0);

				Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Belle, 10, 11, 6, 0);
				Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Belle, 11, 145, 6, 0);

				Function.Call(Hash.SET_PED_COMBAT_ABILITY, Belle, 1);
				Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Belle, 5, true);
				Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Belle, 54, true);

				Belle.BlockPermanentEvents = true;
				// Sharing the player's relationship group keeps her from being treated as hostile
				// by the player.
				Belle.RelationshipGroup = player.RelationshipGroup;
				Belle.IsInvincible = true;
				Belle.CanRagdoll = false;
				Belle.CanBeTargetted = false;
				// Reads the player's current weapon data and applies it to Belle, so she is armed
				// with whatever the player carries at spawn time.
				WeaponData.SetFromData(Belle, WeaponData.GetData(player));

				// The blip is only made when none exists yet; a later call that creates a new
				// Belle keeps the existing BelleBlip unchanged.
				if (BelleBlip == null)
				{
					BelleBlip = Belle.AddBlip();
					BelleBlip.Sprite = BlipSprite.Standard;
					BelleBlip.Color = BlipColor.Blue;
					BelleBlip.Scale = 0.7f;
					BelleBlip.Name = "Belle";
				}
			}
		}

		/// <summary>
		/// Builds two separate sets: three FingerprintScanner objects, and four scanner props
		/// placed from parallel position and heading arrays.
		/// </summary>
		private void SpawnFingerprintScanners()
		{
			lFingerprintScanners = new()
			{
				new FingerprintScanner(new Vector3(2519.8f, -226.472f, -70.34f), 0.00f, default(FingerprintScannerType)),
				new FingerprintScanner(new Vector3(2514.86f, -223.513f, -70.34f), 112f, default(FingerprintScannerType)),
				new FingerprintScanner(new Vector3(2519.825f, -250.597f, -70.34f), 180f, default(FingerprintScannerType))
			};

			// loc and loc_head are read with the same index, so both must hold at least as many
			// entries as the loop count of 4.
			var loc = new Vector3[] {
				new Vector3(2464.637f, -281.806f, -70.365f),
				new Vector3(2464.679f, -276.585f, -70.365f),
				new Vector3(2492.840f, -241.558f, -70.369f),
				new Vector3(2492.812f, -235.545f, -70.369f)
			};
			var loc_head = new float[] {
				111.7f,
				68.2f,
				111.7f,
				68.0f
			};

			FingerprintScanners = new Prop[4];
			for (int i = 0; i < 4; i++)
			{
				FingerprintScanners[i] = World.CreatePropNoOffset(
					"ch_prop_fingerprint_scanner_01d",
					loc[i],
					new Vector3(0.0f, 0.0f, loc_head[i]),
					false
				);
				// If a prop fails to spawn, its array slot keeps whatever the spawn call returned
				// and is left unconfigured.
				if (FingerprintScanners[i] != null && FingerprintScanners[i].Exists())
				{
					FingerprintScanners[i].IsInvincible = true;
					FingerprintScanners[i].IsPositionFrozen = true;
					FingerprintScanners[i].IsCollisionProof = true;
					Function.Call(Hash.SET_ENTITY_CAN_BE_DAMAGED, FingerprintScanners[i], false);
					Function.Call(Hash.SET_ENTITY_DYNAMIC, FingerprintScanners[i], false);
					Function.Call(Hash.SET_ENTITY_COLLISION, FingerprintScanners[i], false, 0);
					Function.Call((Hash)0x15F944730C832252, FingerprintScanners[i], false);
				}
			}
		}

		/// <summary>
		/// Spawns the visible vault door from the stored position and rotation, plus two vault
		/// models that start hidden and without collision.
		/// </summary>
		private void SpawnVaultDoors()
		{
			VaultDoor = World.CreatePropNoOffset(
				"ch_prop_ch_vaultdoor01x",
				VaultDoorPosition,
				VaultDoorRotation,
				false
			);
			if (VaultDoor != null && VaultDoor.Exists())
			{
				VaultDoor.IsPositionFrozen = true;
				VaultDoor.CanBeClimbed = false;
			}

			// DesVault and DesVault2 are frozen in place but invisible and non-solid, so they do
			// not block the player while hidden.
			DesVault = World.CreatePropNoOffset(
				"ch_des_heist3_vault_01",
				new Vector3(2499.7f, -238.5f, -70.00f),
				Vector3.Zero,
				false
			);
			if (DesVault != null && DesVault.Exists())
			{
				DesVault.IsVisible = false;
				DesVault.IsCollisionEnabled = false;
				DesVault.IsPositionFrozen = true;
				DesVault.CanBeClimbed = false;
			}

			DesVault2 = World.CreatePropNoOffset(
				"ch_des_heist3_vault_end",
				new Vector3(2504.961f, -240.3102f, -70.07f),
				Vector3.Zero,
				false
			);
			if (DesVault2 != null && DesVault2.Exists())
			{
				DesVault2.IsVisible = false;
				DesVault2.IsCollisionEnabled = false;
				DesVault2.IsPositionFrozen = true;
				DesVault2.CanBeClimbed = false;
			}
		}

		/// <summary>
		/// Places the open and exit buttons for the daily storage as frozen, non-colliding,
		/// invincible props.
		/// </summary>
		private void SpawnStorageButtons()
		{
			OpenDailyStorageButton = World.CreatePropNoOffset(
				"ch_prop_ch_casino_button_01a",
				new Vector3(2524.7f, -279.6f, -58.93f),
				new Vector3(0.0f, 0.0f, 90.4f),
				false
			);
			if (OpenDailyStorageButton != null && OpenDailyStorageButton.Exists())
			{
				OpenDailyStorageButton.IsPositionFrozen = true;
				OpenDailyStorageButton.IsCollisionEnabled = false;
				OpenDailyStorageButton.IsInvincible = true;
			}

			ExitDailyStorageButton = World.CreatePropNoOffset(
				"ch_prop_ch_casino_button_01b",
				new Vector3(2522.946f, -285.8810f, -58.406f),
				Vector3.Zero,
				false
			);
			if (ExitDailyStorageButton != null && ExitDailyStorageButton.Exists())
			{
				ExitDailyStorageButton.IsPositionFrozen = true;
				ExitDailyStorageButton.IsCollisionEnabled = false;
				ExitDailyStorageButton.IsInvincible = true;
			}
		}

		/// <summary>
		/// Spawns the power box as a frozen, invincible prop at a fixed spot facing 90 degrees.
		/// </summary>
		private void SpawnPowerBox()
		{
			PowerBox = World.CreatePropNoOffset(
				"xm_prop_x17_powerbox_01",
				new Vector3(2546.5f, -238.6f, -59.80f),
				new Vector3(0.0f, 0.0f, 90.00f),
				false
			);
			if (PowerBox != null && PowerBox.Exists())
			{
				PowerBox.IsPositionFrozen = true;
				PowerBox.IsInvincible = true;
			}
		}

		/// <summary>
		/// Spawns the podium car at a fixed spot, paints it and locks it down so it stays in place.
		/// </summary>
		public void SpawnPodiumVehicle()
		{
			PodiumVehicle = World.CreateVehicle(
				new Model(1323778901),
				new Vector3(2479.464f, -274.046f, -59.028f),
				0.0f
			);
			if (PodiumVehicle != null && PodiumVehicle.Exists())
			{
				PodiumVehicle.Mods.PrimaryColor = VehicleColor.MetallicLavaRed;
				PodiumVehicle.Mods.SecondaryColor = VehicleColor.MetallicLavaRed;

				// Freezing while collision is still loading keeps the car from falling through the
				// interior floor before the floor's collision exists.
				PodiumVehicle.AllowsFreezeWaitingOnCollision = true;
				PodiumVehicle.SetShouldFreezeWaitingOnCollision(true);

				PodiumVehicle.BringToHalt();
				PodiumVehicle.LockStatus = VehicleLockStatus.Locked;
				PodiumVehicle.IsInvincible = true;

				// Queries the interior the car stands in and passes that id, together with the
				// car, to a second native.
				Function.Call(
					(Hash)0x82EBB79E258FA2B7,
					PodiumVehicle,
					Function.Call<int>(
						Hash.GET_INTERIOR_FROM_ENTITY,
						PodiumVehicle
					)
				);
			}
		}

		/// <summary>
		/// The order matters: the lists must exist before the trolly and cabinet spawns fill them,
		/// and event handlers are only attached to minigames present by that point.
		/// </summary>
		public void SpawnEntities()
		{
			SpawnBelle();

			Minigames = new();
			Cabinets = new();

			VaultTrollies = new();

			SpawnVaultTrollies();

			GenerateCabinets();

			if (Minigames?.Count > 0)
			{
				foreach (BaseMinigame minigame in Minigames)
				{
					// TakeTimerBar is read when the event fires, not when the handler is attached,
					// so it must be set before any minigame reports a value.
					minigame.ValueAdded += (sender, e) =>
					{
						TakeTimerBar.Value += e.Value;
					};
				}
			}

			SpawnVaultDoors();
			SpawnStorageButtons();
			SpawnFingerprintScanners();
			SpawnPowerBox();
			SpawnPodiumVehicle();
		}

		/// <summary>
		/// Makes the player lead their own ped group and adds Belle to it so she follows and can
		/// teleport to the player.
		/// </summary>
		public void SetupGroup()
		{
			GroupId = Function.Call<int>(Hash.GET_PED_GROUP_INDEX, Game.Player.Character);
			Function.Call(Hash.SET_PED_AS_GROUP_LEADER, Game.Player.Character, GroupId);

			if (Belle != null && Belle.Exists())
			{
				Function.Call(Hash.SET_PED_AS_GROUP_MEMBER, Belle, GroupId);
				Function.Call(Hash.SET_PED_NEVER_LEAVES_GROUP, Belle, 1);
				Function.Call((Hash)0x1D9D45004C28C916, Belle, 1);
				Function.Call(Hash.SET_PED_CAN_TELEPORT_TO_GROUP_LEADER, Belle, GroupId, true);
			}
		}

		/// <summary>
		/// Dresses an enemy as casino staff: one of six random face and hair sets, an occasional
		/// prop, then a fixed uniform.
		/// </summary>
		public void SetCasinoStaffEnemy(Enemy enemy)
		{
			// Returns 0 to 5, so the default case is never reached.
			int staffVariant = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 6);
			switch (staffVariant)
			{
				case 0:
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 0, 1, 0, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 3, 0, 2, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 2, 0, 0, 0);
					break;
				case 1:
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 0, 4, 1, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 3, 0, 0, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 2, 3, 0, 0);
					break;
				case 2:
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 0, 5, 1, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 3, 0, 5, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 2, 3, 0, 0);
					break;
				case 3:
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 0, 1, 2, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 3, 0, 1, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 2, 1, 0, 0);
					break;
				case 4:
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 0, 1, 1, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 3, 0, 5, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 2, 3, 0, 0);
					break;
				case 5:
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 0, 5, 0, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 3, 0, 5, 0);
					Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 2, 3, 0, 0);
					break;

				default:
					break;
			}

			// Only a result of 0 out of the five possible values adds the prop, giving a 1-in-5
			// chance.
			int casinoStaffVariation = Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 5);
			if (casinoStaffVariation == 0)
			{
				Function.Call(Hash.SET_PED_PROP_INDEX, enemy.Handle, 1, 0, 0, false, 1);
			}

			// These uniform components are set after the random part, so every staff variant ends
			// up in the same clothing.
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 1, 0, 0, 0);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 4, 1, 0, 0);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 6, 0, 0, 0);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 7, 1, 0, 0);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 8, 2, 0, 0);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 10, 2, 0, 0);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 11, 2, 0, 0);
		}

		/// <summary>
		/// Dresses an enemy with a fixed prop and components plus a random top, and turns on a set
		/// of combat attributes.
		/// </summary>
		public void SetCasinoDugganEnemy(Enemy enemy)
		{
			Function.Call(Hash.SET_PED_PROP_INDEX, enemy.Handle, 0, 1, 0, 0);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 3, 0, 0, 0);
			// The top's drawable is 0 or 1 and its texture 0 to 2, giving six combinations.
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 11, Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 2), Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, 3), 0);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, enemy.Handle, 8, 1, 0, 0);
			Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, enemy.Handle, 5, true);
			Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, enemy.Handle, 12, true);
			Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, enemy.Handle, 13, true);
			Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, enemy.Handle, 27, true);
			Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, enemy.Handle, 54, true);
		}

		/// <summary>
		/// Requests a clip set and blocks the calling script until it loads or the timeout in game
		/// milliseconds passes.
		/// </summary>
		public static void LoadClipSet(string clipset, int timeout = 2000)
		{
			int gameTime = Game.GameTime;

			Function.Call(Hash.REQUEST_CLIP_SET, clipset);

			while (!Function.Call<bool>(Hash.HAS_CLIP_SET_LOADED, clipset))
			{
				// With a start time of 10000 and the default 2000, the exception is thrown on the
				// first check where GameTime is 12001 or later.
				if (Game.GameTime - gameTime > timeout)
				{
					throw new TimeoutException($"[ModProcess]: Timed out while loading clipset '{clipset}'.");
				}
				// Yields one frame so the game can keep streaming the clip set while this script
				// waits.
				Script.Wait(0);
			}
		}
	}
}
