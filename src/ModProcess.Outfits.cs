/*
 * Dresses the player's current character in one of 24 preset outfits chosen by index, using a
 * separate table of component values for each of two player model hashes. The single method fills
 * two parallel twelve-element arrays, one of drawable numbers and one of texture numbers, where
 * each array position is the component slot the value goes to. The model hash picks which switch
 * runs, and the index picks the case inside it; both switches use the same indices, 0 to 23. One
 * loop then sends slots 0, 1 and 3 to 11 to the game through SET_PED_COMPONENT_VARIATION and
 * leaves slot 2 alone. Nothing is stored between calls, so the result lives only in the
 * character's component state.
 */
using System.Media;
using GTA;
using GTA.Native;
using GTA.Math;
using GTA.UI;

namespace DorbeRex
{
    public partial class ModProcess : Script
    {
        /// <summary>
        /// Takes an outfit number from 0 to 23 and returns nothing, so a caller cannot tell whether
        /// the index or the character's model was recognized. Any other index, or any model other
        /// than the two checked below, still runs the apply loop with zero-filled arrays. That sets
        /// every applied slot to drawable 0 with texture 0 instead of leaving the current clothes
        /// in place.
        /// </summary>
        public void SetPlayerPedHeistOutfit(int index)
        {
            // Position m holds the drawable for component slot m, and the length must stay 12 to
            // match the loop bound below. A new int array starts zeroed, so any slot a case leaves
            // unassigned is applied as drawable 0.
            int[] drawData = new int[12];
            // Texture numbers paired one to one with drawData by slot, so drawTex[m] only has
            // meaning together with drawData[m].
            int[] drawTex = new int[12];
            // Read once, before the switches, so the table is chosen by the model the character
            // has at the moment of the call. Model.Hash is a signed int, which is why one of the
            // two constants below is negative; both must be written as signed 32-bit values.
            int playerModelHash = Game.Player.Character.Model.Hash;
            // First model table. In all 24 cases here, slot 0 is 21 with texture 0, slot 5 is
            // drawable 82 with only its texture changing, and slot 7 is 0, so a new case for this
            // model would normally keep those values.
            if (playerModelHash == -1667301416)
            {
                // Cases fall into four groups. Cases 0 to 5 share slot 5 texture 13 with slots 9
                // and 10 at zero. Cases 6 to 11 use slot 5 texture 8 with a nonzero slot 10. Cases
                // 12 to 17 share one set of drawables and differ only in textures. Cases 18 to 23
                // use slot 5 texture 0 and a nonzero slot 9.
                switch (index)
                {
                    case 0: //GRAY & BLACK OUTFIT [BEST]
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 57;
                        drawTex[1] = 0;
                        // Slot 2 is filled in every case of both tables, but the apply loop skips
                        // index 2, so these assignments have no effect on the character and
                        // editing them alone changes nothing the player wears.
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 49;
                        drawTex[3] = 0;
                        drawData[4] = 6;
                        drawTex[4] = 0;
                        // Slot 5 keeps drawable 82 in both tables. In this first group its texture
                        // is 13, the value to copy when adding another outfit meant to match cases
                        // 0 to 5.
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 29;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        // Slot 8 is 14 in cases 0, 1, 3 and 5 but 2 in cases 2 and 4, which are
                        // also the two cases whose slot 11 is 79 instead of 136. Keep changes to
                        // slot 8 and slot 11 together when editing this group.
                        drawData[8] = 14;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        // Drawable 136 with texture 3 in slot 11 is shared by cases 0, 1, 3 and 5
                        // of this table. Cases 0 and 1, for example, differ only in slots 1, 3, 4
                        // and 6.
                        drawData[11] = 136;
                        drawTex[11] = 3;
                        break;
                    // Differs from case 0 in slot 1 (52 instead of 57), slot 3 (62 instead of 49)
                    // and slot 4 (75 instead of 6), and slot 6 switches to drawable 60 with
                    // texture 10.
                    case 1: //WHITE & BLACK OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 52;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 62;
                        drawTex[3] = 0;
                        drawData[4] = 75;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 60;
                        drawTex[6] = 10;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 14;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 136;
                        drawTex[11] = 3;
                        break;
                    // Together with case 4, one of the two cases in this group that set slot 8 to
                    // 2 and slot 11 to drawable 79 with texture 0. Its slot 6 is 62 with texture
                    // 20, the same pair case 3 uses.
                    case 2: //YELLOW & BLACK OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 57;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 34;
                        drawTex[3] = 0;
                        drawData[4] = 27;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 62;
                        drawTex[6] = 20;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 2;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 79;
                        drawTex[11] = 0;
                        break;
                    // Shares slot 6 (62 with texture 20) with case 2 but keeps the group's usual
                    // slot 8 of 14 and slot 11 of 136 with texture 3. Its slot 4 (52 with texture
                    // 2) is the only nonzero slot 4 texture among cases 0 to 5 of this table.
                    case 3: //PURPLE & BLACK OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 52;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 23;
                        drawTex[3] = 0;
                        drawData[4] = 52;
                        drawTex[4] = 2;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 62;
                        drawTex[6] = 20;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 14;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 136;
                        drawTex[11] = 3;
                        break;
                    // Takes slots 8 and 11 from case 2 (2, and 79 with texture 0) and slots 4 and
                    // 6 from case 0 (6, and 29 with texture 0), with slot 1 at 52 and slot 3 at
                    // 34.
                    case 4: //GRAY6 & WHITE OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 52;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 34;
                        drawTex[3] = 0;
                        drawData[4] = 6;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 29;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 2;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 79;
                        drawTex[11] = 0;
                        break;
                    // Uses the group's standard values for slots 5, 8 and 11; the outfit itself is
                    // set by slot 3 at 36, slot 4 at 77 and slot 6 at 27, all with texture 0.
                    case 5: //BLUE OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 52;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 36;
                        drawTex[3] = 0;
                        drawData[4] = 77;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 27;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 14;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 136;
                        drawTex[11] = 3;
                        break;
                    // Start of the second group, 6 to 11, where slot 5's texture drops to 8, slot
                    // 8 is always 2, and slots 10 and 11 become nonzero. Slot 4 decides slots 10
                    // and 11 in this table: when slot 4 is 39 they are 76 and 60, and when it is
                    // 38 they are 75 and 59. This case is the 39 variant, with slot 1 at 0.
                    case 6: //UNDERWEAR OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        // Slot 3 is 75 only in this case; the rest of the group uses 101 or 3 for
                        // slot 3.
                        drawData[3] = 75;
                        drawTex[3] = 0;
                        drawData[4] = 39;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 64;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 2;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        // Slots 10 and 11 are set as a pair that follows slot 4. Changing slot 4
                        // here from 39 to 38 without also moving these to 75 and 59 would break
                        // the pattern every other case in the group follows.
                        drawData[10] = 76;
                        drawTex[10] = 0;
                        drawData[11] = 60;
                        drawTex[11] = 0;
                        break;
                    // The 38 variant (slots 10 and 11 at 75 and 59), with slot 1 at 175. It is the
                    // only case in the table whose slot 3 drawable 101 carries texture 1, and it
                    // differs from case 11 only there and in slot 6 (49 against 55).
                    case 7: //JACKETLESS OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 175;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 101;
                        drawTex[3] = 1;
                        drawData[4] = 38;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 49;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 2;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 75;
                        drawTex[10] = 0;
                        drawData[11] = 59;
                        drawTex[11] = 0;
                        break;
                    // Slot 1 returns to 0 and slot 3 is 3, with the 38 variant for slots 4, 10 and
                    // 11; slot 6 is 59 with texture 0.
                    case 8: //NO SHIRT OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 3;
                        drawTex[3] = 0;
                        drawData[4] = 38;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 59;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 2;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 75;
                        drawTex[10] = 0;
                        drawData[11] = 59;
                        drawTex[11] = 0;
                        break;
                    // Same slots 1 and 3 as case 8 but the 39 variant, so slots 4, 10 and 11 move
                    // to 39, 76 and 60. Slot 6 keeps drawable 59 while its texture goes to 1.
                    case 9: //NO SHIRT WHITE PANTS OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 3;
                        drawTex[3] = 0;
                        drawData[4] = 39;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        // Drawable 59 with texture 1 in slot 6 is shared by cases 9 and 10 of this
                        // table, while case 8 uses the same drawable with texture 0.
                        drawData[6] = 59;
                        drawTex[6] = 1;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 2;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 76;
                        drawTex[10] = 0;
                        drawData[11] = 60;
                        drawTex[11] = 0;
                        break;
                    // Identical to case 9 except slots 1 and 3, which take case 7's 175 and 101
                    // but with slot 3 texture 0.
                    case 10: //WHITE PANTS OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 175;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 101;
                        drawTex[3] = 0;
                        drawData[4] = 39;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 59;
                        drawTex[6] = 1;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 2;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 76;
                        drawTex[10] = 0;
                        drawData[11] = 60;
                        drawTex[11] = 0;
                        break;
                    // Same as case 7 except that slot 3 has texture 0 and slot 6 is 55; like case
                    // 7, it is the 38 variant.
                    case 11: //JACKETED OUTFIT
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 175;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 101;
                        drawTex[3] = 0;
                        drawData[4] = 38;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 55;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 2;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 75;
                        drawTex[10] = 0;
                        drawData[11] = 59;
                        drawTex[11] = 0;
                        break;
                    // Cases 12 to 17 share the same drawables in every slot (190, 130, 82, 25, 161
                    // and 336 in slots 3, 4, 5, 6, 8 and 11, with slot 1 at 0). They differ only
                    // in the textures of slots 3, 4, 5 and 11. In each of them slot 11's texture
                    // equals slot 4's, so a new variant here would set both to the same number.
                    case 12:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        // Texture 12 on slots 3, 4, 5 and 11 alike; case 13 does the same with 10.
                        drawData[3] = 190;
                        drawTex[3] = 12;
                        drawData[4] = 130;
                        drawTex[4] = 12;
                        drawData[5] = 82;
                        drawTex[5] = 12;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 161;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 336;
                        drawTex[11] = 12;
                        break;
                    // All four textured slots are at 10, mirroring case 12's all-12 pattern.
                    case 13:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 190;
                        drawTex[3] = 10;
                        drawData[4] = 130;
                        drawTex[4] = 10;
                        drawData[5] = 82;
                        drawTex[5] = 10;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 161;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 336;
                        drawTex[11] = 10;
                        break;
                    // The textures split here: slot 3 is 2, slot 5 is 11, and slots 4 and 11 are
                    // both 13.
                    case 14:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 190;
                        drawTex[3] = 2;
                        drawData[4] = 130;
                        drawTex[4] = 13;
                        drawData[5] = 82;
                        drawTex[5] = 11;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 161;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 336;
                        drawTex[11] = 13;
                        break;
                    // Slot 3 has texture 0, slot 5 texture 10, and slots 4 and 11 texture 17.
                    case 15:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 190;
                        drawTex[3] = 0;
                        drawData[4] = 130;
                        drawTex[4] = 17;
                        drawData[5] = 82;
                        drawTex[5] = 10;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 161;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 336;
                        drawTex[11] = 17;
                        break;
                    // Slots 3 and 5 have texture 13, and slots 4 and 11 have 18.
                    case 16:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 190;
                        drawTex[3] = 13;
                        drawData[4] = 130;
                        drawTex[4] = 18;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 161;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 336;
                        drawTex[11] = 18;
                        break;
                    // Slots 3, 4 and 11 have texture 11 and slot 5 has 13; the second table's case
                    // 17 uses the same texture set.
                    case 17:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 190;
                        drawTex[3] = 11;
                        drawData[4] = 130;
                        drawTex[4] = 11;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 161;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 336;
                        drawTex[11] = 11;
                        break;
                    // Last group, 18 to 23. In every case slot 5 has texture 0, slot 4 is 6, slot
                    // 6 is 52, slot 8 is 189, and slot 9 is 6 with texture 1. Slots 3 and 10 move
                    // together: a slot 3 of 9 goes with a slot 10 of 85, and a slot 3 of 3 with a
                    // slot 10 of 80. Case 18 is the 9/85 form with slot 11 at 330, texture 1.
                    case 18:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 9;
                        drawTex[3] = 0;
                        drawData[4] = 6;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 52;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 189;
                        drawTex[8] = 0;
                        // In both tables slot 9 is nonzero only in cases 18 to 23 and is 0
                        // everywhere else.
                        drawData[9] = 6;
                        drawTex[9] = 1;
                        drawData[10] = 85;
                        drawTex[10] = 0;
                        drawData[11] = 330;
                        drawTex[11] = 1;
                        break;
                    // The 3/80 form with slot 11 at 327, texture 2. Case 21 is identical except
                    // that slot 11 uses texture 1.
                    case 19:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 3;
                        drawTex[3] = 0;
                        drawData[4] = 6;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 52;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 189;
                        drawTex[8] = 0;
                        drawData[9] = 6;
                        drawTex[9] = 1;
                        drawData[10] = 80;
                        drawTex[10] = 0;
                        drawData[11] = 327;
                        drawTex[11] = 2;
                        break;
                    // The 3/80 form with slot 11 drawable 328, the only case in the table that
                    // uses 328.
                    case 20:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 3;
                        drawTex[3] = 0;
                        drawData[4] = 6;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 52;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 189;
                        drawTex[8] = 0;
                        drawData[9] = 6;
                        drawTex[9] = 1;
                        drawData[10] = 80;
                        drawTex[10] = 0;
                        drawData[11] = 328;
                        drawTex[11] = 1;
                        break;
                    // Same as case 19 except that slot 11 has texture 1 instead of 2, so the two
                    // differ only in that texture.
                    case 21:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 3;
                        drawTex[3] = 0;
                        drawData[4] = 6;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 52;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 189;
                        drawTex[8] = 0;
                        drawData[9] = 6;
                        drawTex[9] = 1;
                        drawData[10] = 80;
                        drawTex[10] = 0;
                        drawData[11] = 327;
                        drawTex[11] = 1;
                        break;
                    // The 9/85 form with slot 11 at 329, texture 1, the only case in the table
                    // that uses 329.
                    case 22:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 9;
                        drawTex[3] = 0;
                        drawData[4] = 6;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 52;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 189;
                        drawTex[8] = 0;
                        drawData[9] = 6;
                        drawTex[9] = 1;
                        drawData[10] = 85;
                        drawTex[10] = 0;
                        drawData[11] = 329;
                        drawTex[11] = 1;
                        break;
                    // Same as case 18 except that slot 11's texture is 2 instead of 1.
                    case 23:
                        drawData[0] = 21;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 9;
                        drawTex[3] = 0;
                        drawData[4] = 6;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 52;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 189;
                        drawTex[8] = 0;
                        drawData[9] = 6;
                        drawTex[9] = 1;
                        drawData[10] = 85;
                        drawTex[10] = 0;
                        drawData[11] = 330;
                        drawTex[11] = 2;
                        break;
                    // For example, an index of 24 assigns nothing, so the loop below applies
                    // drawable 0 with texture 0 to every slot except 2.
                    default:
                        break;
                }
            }
            else if (playerModelHash == 1885233650)
            {
                // Second model table, with the same 24 indices and groupings as the first but its
                // own drawable numbers. Slot 0 is 0 instead of 21 in every case, and slot 8 is 15
                // in all of cases 0 to 11. Any case added to one table needs a matching case here;
                // otherwise this model falls to the default and gets zeros.
                switch (index)
                {
                    // Compared with case 0 of the first table, slots 1 and 5 match, while slots 0,
                    // 3, 4, 6, 8 and 11 all differ: here slot 3 is 44, slot 4 is 25, slot 6 is 15,
                    // slot 8 is 15, and slot 11 is 139 with texture 3.
                    case 0: //GRAY & BLACK OUTFIT [BEST]
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 57;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 44;
                        drawTex[3] = 0;
                        drawData[4] = 25;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 15;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        // Slot 11 is 139 with texture 3 in cases 0, 1, 3 and 5 of this table, the
                        // counterpart of 136 with texture 3 in the first table.
                        drawData[11] = 139;
                        drawTex[11] = 3;
                        break;
                    case 1: //WHITE & BLACK OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 52;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 22;
                        drawTex[3] = 0;
                        drawData[4] = 24;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 10;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 139;
                        drawTex[11] = 3;
                        break;
                    // As in the first table, cases 2 and 4 are the ones with a different slot 11,
                    // here drawable 8 with texture 13. Slot 8 stays at 15, whereas the first table
                    // changes slot 8 for these cases too.
                    case 2: //YELLOW & BLACK OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 57;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 36;
                        drawTex[3] = 0;
                        drawData[4] = 24;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 10;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 8;
                        drawTex[11] = 13;
                        break;
                    // Matches case 1 of this table except slot 1, which is 57 here and 52 there,
                    // while the first table's case 3 uses 52 for slot 1.
                    case 3: //PURPLE & BLACK OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 57;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 22;
                        drawTex[3] = 0;
                        drawData[4] = 24;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 10;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 139;
                        drawTex[11] = 3;
                        break;
                    // Like case 2, it uses slot 11 drawable 8 with texture 13 and shares slot 3
                    // (36), while slots 4 and 6 take 13 and 15.
                    case 4: //GRAY6 & WHITE OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 52;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 36;
                        drawTex[3] = 0;
                        drawData[4] = 13;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 15;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 8;
                        drawTex[11] = 13;
                        break;
                    // Slot 3 is 33 and slot 4 is 28, with the group's usual slot 11 of 139
                    // (texture 3) and slot 6 of 10.
                    case 5: //BLUE OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 52;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 33;
                        drawTex[3] = 0;
                        drawData[4] = 28;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 10;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 139;
                        drawTex[11] = 3;
                        break;
                    // The second group here follows the first table's pairing with different
                    // numbers. A slot 4 of 39 goes with a slot 10 of 67 and a slot 11 of 66; a
                    // slot 4 of 38 goes with 66 and 65. This case is the 39 form, with slot 3 at
                    // 64 and slot 6 at 63, texture 4.
                    case 6: //UNDERWEAR OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 64;
                        drawTex[3] = 0;
                        drawData[4] = 39;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 63;
                        drawTex[6] = 4;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 67;
                        drawTex[10] = 0;
                        drawData[11] = 66;
                        drawTex[11] = 0;
                        break;
                    // The 38 form, with slot 1 at 175, texture 1. Every case in this table that
                    // uses drawable 175 for slot 1 gives it texture 1, where the first table uses
                    // texture 0.
                    case 7: //JACKETLESS OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 175;
                        drawTex[1] = 1;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        // Drawable 92 with texture 1 in slot 3 appears in no other case of this
                        // table; cases 10 and 11 use 88.
                        drawData[3] = 92;
                        drawTex[3] = 1;
                        drawData[4] = 38;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 48;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 66;
                        drawTex[10] = 0;
                        drawData[11] = 65;
                        drawTex[11] = 0;
                        break;
                    // Slot 1 is 0 and slot 3 is 4, with the 38 form; slot 6 is 52 with texture 0.
                    case 8: //NO SHIRT OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 4;
                        drawTex[3] = 0;
                        drawData[4] = 38;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 52;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 66;
                        drawTex[10] = 0;
                        drawData[11] = 65;
                        drawTex[11] = 0;
                        break;
                    // Same slots 1 and 3 as case 8 but the 39 form for slots 4, 10 and 11, with
                    // slot 6 at 56, texture 1.
                    case 9: //NO SHIRT WHITE PANTS OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 4;
                        drawTex[3] = 0;
                        drawData[4] = 39;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 56;
                        drawTex[6] = 1;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 67;
                        drawTex[10] = 0;
                        drawData[11] = 66;
                        drawTex[11] = 0;
                        break;
                    // Identical to case 9 except slots 1 and 3, which are 175 with texture 1 and
                    // 88.
                    case 10: //WHITE PANTS OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 175;
                        drawTex[1] = 1;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 88;
                        drawTex[3] = 0;
                        drawData[4] = 39;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 56;
                        drawTex[6] = 1;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 67;
                        drawTex[10] = 0;
                        drawData[11] = 66;
                        drawTex[11] = 0;
                        break;
                    // Shares case 10's slots 1 and 3 but uses the 38 form, with slot 6 at 54.
                    case 11: //JACKETED OUTFIT
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 175;
                        drawTex[1] = 1;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 88;
                        drawTex[3] = 0;
                        drawData[4] = 38;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 8;
                        drawData[6] = 54;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 15;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 66;
                        drawTex[10] = 0;
                        drawData[11] = 65;
                        drawTex[11] = 0;
                        break;
                    // Cases 12 to 17 here use the same textures, case by case, as cases 12 to 17
                    // of the first table. Only the shared drawables differ: 154, 124, 131 and 324
                    // in slots 3, 4, 8 and 11, against 190, 130, 161 and 336 there. Slot 11's
                    // texture again equals slot 4's in each case.
                    case 12:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 154;
                        drawTex[3] = 12;
                        drawData[4] = 124;
                        drawTex[4] = 12;
                        drawData[5] = 82;
                        drawTex[5] = 12;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 131;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 324;
                        drawTex[11] = 12;
                        break;
                    case 13:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 154;
                        drawTex[3] = 10;
                        drawData[4] = 124;
                        drawTex[4] = 10;
                        drawData[5] = 82;
                        drawTex[5] = 10;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 131;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 324;
                        drawTex[11] = 10;
                        break;
                    // Same texture split as case 14 of the first table: 2, 13, 11 and 13 for slots
                    // 3, 4, 5 and 11.
                    case 14:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 154;
                        drawTex[3] = 2;
                        drawData[4] = 124;
                        drawTex[4] = 13;
                        drawData[5] = 82;
                        drawTex[5] = 11;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 131;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 324;
                        drawTex[11] = 13;
                        break;
                    case 15:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 154;
                        drawTex[3] = 0;
                        drawData[4] = 124;
                        drawTex[4] = 17;
                        drawData[5] = 82;
                        drawTex[5] = 10;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 131;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 324;
                        drawTex[11] = 17;
                        break;
                    case 16:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 154;
                        drawTex[3] = 13;
                        drawData[4] = 124;
                        drawTex[4] = 18;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 131;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 324;
                        drawTex[11] = 18;
                        break;
                    case 17:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 154;
                        drawTex[3] = 11;
                        drawData[4] = 124;
                        drawTex[4] = 11;
                        drawData[5] = 82;
                        drawTex[5] = 13;
                        drawData[6] = 25;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 131;
                        drawTex[8] = 0;
                        drawData[9] = 0;
                        drawTex[9] = 0;
                        drawData[10] = 0;
                        drawTex[10] = 0;
                        drawData[11] = 324;
                        drawTex[11] = 11;
                        break;
                    // Last group for this model. In every case slot 4 is 10, slot 6 is 51, slot 8
                    // is 153, and slot 9 is 7 with texture 1. A slot 3 of 11 pairs with a slot 10
                    // of 76, and a slot 3 of 1 with a slot 10 of 71. As in the first table, cases
                    // 18 and 23 differ only in slot 11's texture.
                    case 18:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 11;
                        drawTex[3] = 0;
                        drawData[4] = 10;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 51;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 153;
                        drawTex[8] = 0;
                        drawData[9] = 7;
                        drawTex[9] = 1;
                        drawData[10] = 76;
                        drawTex[10] = 0;
                        drawData[11] = 319;
                        drawTex[11] = 1;
                        break;
                    // The 1/71 form with slot 11 at 316, texture 2; case 21 repeats it with
                    // texture 1.
                    case 19:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 1;
                        drawTex[3] = 0;
                        drawData[4] = 10;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 51;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 153;
                        drawTex[8] = 0;
                        drawData[9] = 7;
                        drawTex[9] = 1;
                        drawData[10] = 71;
                        drawTex[10] = 0;
                        drawData[11] = 316;
                        drawTex[11] = 2;
                        break;
                    // The only case in this table that uses slot 11 drawable 317.
                    case 20:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 1;
                        drawTex[3] = 0;
                        drawData[4] = 10;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 51;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 153;
                        drawTex[8] = 0;
                        drawData[9] = 7;
                        drawTex[9] = 1;
                        drawData[10] = 71;
                        drawTex[10] = 0;
                        drawData[11] = 317;
                        drawTex[11] = 1;
                        break;
                    case 21:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 1;
                        drawTex[3] = 0;
                        drawData[4] = 10;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 51;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 153;
                        drawTex[8] = 0;
                        drawData[9] = 7;
                        drawTex[9] = 1;
                        drawData[10] = 71;
                        drawTex[10] = 0;
                        drawData[11] = 316;
                        drawTex[11] = 1;
                        break;
                    // The 11/76 form and the only case in this table that uses slot 11 drawable
                    // 318.
                    case 22:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 11;
                        drawTex[3] = 0;
                        drawData[4] = 10;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 51;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 153;
                        drawTex[8] = 0;
                        drawData[9] = 7;
                        drawTex[9] = 1;
                        drawData[10] = 76;
                        drawTex[10] = 0;
                        drawData[11] = 318;
                        drawTex[11] = 1;
                        break;
                    // Identical to case 18 except that slot 11 has texture 2.
                    case 23:
                        drawData[0] = 0;
                        drawTex[0] = 0;
                        drawData[1] = 0;
                        drawTex[1] = 0;
                        drawData[2] = 0;
                        drawTex[2] = 0;
                        drawData[3] = 11;
                        drawTex[3] = 0;
                        drawData[4] = 10;
                        drawTex[4] = 0;
                        drawData[5] = 82;
                        drawTex[5] = 0;
                        drawData[6] = 51;
                        drawTex[6] = 0;
                        drawData[7] = 0;
                        drawTex[7] = 0;
                        drawData[8] = 153;
                        drawTex[8] = 0;
                        drawData[9] = 7;
                        drawTex[9] = 1;
                        drawData[10] = 76;
                        drawTex[10] = 0;
                        drawData[11] = 319;
                        drawTex[11] = 2;
                        break;
                    // An out-of-range index for this model also leaves both arrays zeroed before
                    // the loop runs.
                    default:
                        break;
                }
            }
            // Runs after either switch, or directly when the model matched neither hash; the bound
            // of 12 relies on both arrays having 12 entries.
            for (int m = 0; m < 12; m++)
            {
                // Index 2 is the only slot never sent, so whatever the character has there carries
                // over from outfit to outfit, and the slot 2 values set in the tables are ignored.
                if (m != 2)
                {
                    // The native's arguments are the ped, the component slot, the drawable, the
                    // texture and the palette, and the palette is always 0 here.
                    // Game.Player.Character is fetched again on every pass, and each of the eleven
                    // calls per outfit takes effect on its own.
                    GTA.Native.Function.Call(Hash.SET_PED_COMPONENT_VARIATION, Game.Player.Character, m, drawData[m], drawTex[m], 0);
                }
            }
        }
    }
}
