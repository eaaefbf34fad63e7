/*
 * Starts from the main menu scene and checks that beginning a level switches to SampleScene,
 * registers a current player and logs no errors along the way.
 */
using BeachChaos.Gameplay.Player;
using UnityEngine.SceneManagement;
using Xunit;

namespace BeachChaos.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void NewGame_LoadsTheLevelWithThePlayerRegistered()
        {
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

            StartLevel();

            Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
            Assert.NotNull(Resolve<IPlayerRegistry>().CurrentPlayer.CurrentValue);
            Assert.Empty(Errors);
        }
    }
}
