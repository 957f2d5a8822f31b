/*
 * Checks the Rappel approach from the moment the player hangs on the ropes, through the descent,
 * to the cleanup once the next cutscene starts.
 */
using GTA;
using GTA.StandIn;
using Xunit;

namespace DorbeRex.Tests
{
    public class RappelTests
    {
        private static Game OnTheRopes()
        {
            var game = Game.InLobby().Ready(0);
            game.Expect("subtitle: Rappel down the ~y~elevator shaft.");
            // Three ticks let the descent set up its ropes and camera.
            game.Play("tick 3");
            return game;
        }

        [Fact]
        public void The_descent_moves_the_camera_between_its_poses_until_the_player_is_down()
        {
            var game = OnTheRopes();
            Rappelling player = game.Field<Rappelling[]>("Rappels")[0];
            Assert.Equal(2, Sim.State.Ropes.Count);
            Assert.True(Sim.State.MinimapAngleLocked);
            Camera cam = player.Cam;
            Assert.NotNull(cam);
            // After 1.5 seconds the height and field of view sit inside the ranges between the
            // descent's poses, and the camera shakes.
            game.Play("wait 1500");
            Assert.InRange(game.Player.Position.Z, -79.9f, -73.4f);
            Assert.InRange(cam.FieldOfView, 27.27f, 37.55f);
            Assert.True(cam.IsShaking);
            game.Expect("cutscene: started HS3F_MUL_RP2");
            // At the next cutscene the player has reached the bottom at -80.
            Assert.Equal(-80f, game.Player.Position.Z);
            game.Expect("player: moved to 2516.9 -267 -58.72", "subtitle: Go to the ~y~basement.");
        }

        [Fact]
        public void Dispose_removes_the_ropes_the_camera_and_the_minimap_lock()
        {
            var game = OnTheRopes();
            Rappelling player = game.Field<Rappelling[]>("Rappels")[0];
            Camera cam = player.Cam;
            game.Expect("cutscene: started HS3F_MUL_RP2");
            // Disposing clears the array slot, the ropes, the camera and its reference, the
            // minimap lock and the rappel clipset.
            Assert.Null(game.Field<Rappelling[]>("Rappels")[0]);
            Assert.Empty(Sim.State.Ropes);
            Assert.False(cam.Exists());
            Assert.Null(player.Cam);
            Assert.False(Sim.State.MinimapAngleLocked);
            Assert.False(Sim.IsLoaded("clipset", "clipset@anim_heist@hs3f@ig1_rappel@male"));
        }
    }
}
