/*
 * Plays the level through the Game host's console commands and checks the day and night cycle in
 * three ways: the level state machine's phase, the text dump that the screen command returns, and
 * services resolved from the scene container. Each test starts with EnterLevel, advances time with
 * wait commands and acts with look, press and click, as a player would. The wait lengths are
 * chosen against the timings the tests expect: prep ends within 3 seconds after EnterLevel, and
 * the open beach lasts about three minutes. Every test ends by checking that nothing logged an
 * error.
 */
using System.Linq;
using BeachChaos.Gameplay.Audit;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.Visitors;
using BeachChaos.Services.LevelState;
using TMPro;
using UnityEngine;
using Xunit;

namespace BeachChaos.Tests
{
    /// <summary>
    /// The day and night cycle, the day report, the sleep switch, the final chest and the beach
    /// audio, driven from the level's start as a player drives them.
    /// </summary>
    public class DayNightTests : GameTest
    {
        /// <summary>
        /// Reads the phase again on each use from the resolved machine's reactive property, so each
        /// assert sees the phase at that moment.
        /// </summary>
        private LevelPhase Phase => Resolve<ILevelStateMachine>().CurrentPhase.CurrentValue;

        private string Screen() => Game.Execute("screen");

        /// <summary>
        /// The second line of the screen dump lists the open popups after a "popups:" prefix; an
        /// empty result means that no popup is open.
        /// </summary>
        private string Popups() => Screen().Split('\n')[1].Substring("popups:".Length).Trim();

        /// <summary>
        /// First throws when no label has that name, so a missing HUD text fails the test at once.
        /// </summary>
        private static TextMeshProUGUI Label(string name) =>
            Object.FindObjectsByType<TextMeshProUGUI>(FindObjectsSortMode.None).First(t => t.name == name);

        [Fact]
        public void Day_HudCountsDownAndTheFirstDayOpensTheBeach()
        {
            EnterLevel();
            Run("wait 1.5");
            Assert.Equal(LevelPhase.Prep, Phase);

            // 3 s in total after EnterLevel: the prep is over and the beach is open.
            Run("wait 1.5");

            Assert.Equal(LevelPhase.BeachOpen, Phase);
            Assert.Contains("text PhaseText: День", Screen());
            // The timer counts the time left: one second into the open beach it reads 02:59, in
            // white.
            Assert.Equal("02:59", Label("TimerText").text);
            Assert.Equal(Color.white, Label("TimerText").color);

            // 160.25 s more brings the timer from 02:59 to 00:19; the color sampled a quarter
            // second before that must differ, so the timer recolors as the countdown nears its
            // end.
            Run("wait 160");
            var first = Label("TimerText").color;
            Run("wait 0.25");

            Assert.Equal("00:19", Label("TimerText").text);
            Assert.NotEqual(first, Label("TimerText").color);
            Assert.Empty(Errors);
        }

        [Fact]
        public void Night_ClosesTheBeachAndTheInspectionReportsTheDay()
        {
            EnterLevel();
            // After the morning, E at the gate the player faces lets in the waiting visitor, whom
            // the report later counts as one sold ticket.
            Run("wait 25", "press e", "wait 1");
            Resolve<IInventoryService>().TryAddItem(Resources.Load<LootItemData>("Loot/Loot_Ring"));
            // The shop stand's Sell All sells the ring added just before, so the report's loot
            // line shows that ring's sell price.
            Run("look -60 0", "wait 0.5", "press e", "wait 0.5", "click SellAllButton", "click CloseButton", "wait 0.5");
            var audit = Resolve<IBeachAuditService>();
            // One fine of 20 and one injury, registered directly, match the fines line and the
            // injuries line of the report.
            audit.RegisterFine(20);
            audit.RegisterInjury();
            var registry = Resolve<IVisitorRegistry>();
            Assert.NotEmpty(registry.ActiveVisitors);

            // About 187 s after EnterLevel the 3 s prep and the open beach are both over, so night
            // has come and the phase is Inspection.
            Run("wait 160");

            Assert.Contains("text PhaseText: Ночь", Screen());
            Assert.Equal(LevelPhase.Inspection, Phase);
            // After 40 s of night every visitor has left the registry and the scene, and the day
            // report is the only popup.
            Run("wait 40");
            Assert.Empty(registry.ActiveVisitors);
            Assert.Empty(Object.FindObjectsByType<VisitorBrain>(FindObjectsSortMode.None));
            Assert.Equal("DayReportPopup", Popups());
            var screen = Screen();
            Assert.Contains("text TicketsSoldText: +5$ (1 чел.)", screen);
            Assert.Contains("text FinesCollectedText: +20$ (1 шт.)", screen);
            Assert.Contains($"text LootSoldText: +{Resources.Load<LootItemData>("Loot/Loot_Ring").SellPrice}$", screen);
            Assert.Contains("text InjuriesText: -50$ (1 порезов)", screen);
            Assert.Empty(Errors);
        }

        [Fact]
        public void NextDay_TheSwitchTakesThePenaltiesAndReopensTheBeach()
        {
            EnterLevel();
            Run("wait 3");
            Resolve<IBeachAuditService>().RegisterInjury();
            var wallet = Resolve<IWalletService>();
            wallet.AddCoins(100);
            int coins = wallet.Coins.CurrentValue;
            // 188 s after EnterLevel the day is over and the report is up; the injury is still
            // unpaid.
            Run("wait 185");
            Assert.Equal("DayReportPopup", Popups());

            // NextDayButton closes the report without charging anything; look 120 0 then turns to
            // the sleep switch.
            Run("click NextDayButton", "wait 0.5", "look 120 0", "wait 0.5");
            Assert.Empty(Popups());
            Assert.Equal(coins, wallet.Coins.CurrentValue);
            // E at the switch opens the next day, and only then is the 50 for the injury taken,
            // after which both the report and today's penalties read 0.
            Run("press e", "wait 3.5");

            Assert.Equal(LevelPhase.BeachOpen, Phase);
            Assert.Contains("text PhaseText: День", Screen());
            Assert.Equal(coins - 50, wallet.Coins.CurrentValue);
            Assert.Equal(0, Resolve<IBeachAuditService>().GenerateReport().TotalPenalties);
            Assert.Equal(0, Resolve<IBeachAuditService>().TodayPenalties.CurrentValue);
            // 30 s into the new day at least one visitor is in the scene again.
            Run("wait 30");
            Assert.NotNull(Object.FindObjectsByType<VisitorBrain>(FindObjectsSortMode.None).FirstOrDefault());
            Assert.Empty(Errors);
        }

        [Fact]
        public void SleepSwitch_ByDayEndsTheDayEarlyAndItsPromptFollowsThePhase()
        {
            EnterLevel();
            // By day the switch's prompt offers to close the beach.
            Run("wait 10", "look 120 0", "wait 0.5");
            Assert.Contains("text PromptText: [E] Закрыть пляж", Screen());

            // Pressing it ends the day early, so 3.5 s later the phase is Inspection with the
            // report open, and after NextDay the prompt offers to open the beach instead.
            Run("press e", "wait 3.5");

            Assert.Equal(LevelPhase.Inspection, Phase);
            Assert.Equal("DayReportPopup", Popups());
            Run("click NextDayButton", "wait 0.5");
            Assert.Contains("text PromptText: [E] Открыть пляж", Screen());
            Assert.Empty(Errors);
        }

        [Fact]
        public void FinalChest_ShowsAtNightAndPaysOnlyWithTheTierFourDetector()
        {
            EnterLevel();
            var chest = Object.FindObjectsByType<FinalChestInteractable>(FindObjectsSortMode.None)[0];
            Run("wait 5");
            // By day the chest's renderer is off.
            Assert.False(chest.GetComponent<MeshRenderer>().enabled);
            // The beach is closed at the switch, the report dismissed, and the view turned to the
            // chest, which is now visible.
            Run("look 120 0", "wait 0.5", "press e", "wait 3.5", "click NextDayButton", "wait 0.5", "look 30 -12", "wait 0.5");
            Assert.True(chest.GetComponent<MeshRenderer>().enabled);
            var wallet = Resolve<IWalletService>();
            int coins = wallet.Coins.CurrentValue;
            var tools = Resolve<IPlayerRegistry>().CurrentPlayer.CurrentValue.Tools;
            // An unlock plus two upgrades leaves the detector at tier 3, one short: the prompt
            // names the tier needed, and E pays nothing and opens no popup.
            tools.UnlockTool(ToolType.MetalDetector);
            tools.GetTool(ToolType.MetalDetector).Upgrade();
            tools.GetTool(ToolType.MetalDetector).Upgrade();
            Run("wait 0.5");

            Assert.Equal(3, tools.GetTool(ToolType.MetalDetector).CurrentTier);
            Assert.Contains("text PromptText: Нужен детектор IV", Screen());
            Run("press e", "wait 0.5");
            Assert.Equal(coins, wallet.Coins.CurrentValue);
            Assert.Empty(Popups());

            // A third upgrade reaches tier 4, so E pays the treasure's sell price and opens the
            // victory popup, which Continue closes.
            tools.GetTool(ToolType.MetalDetector).Upgrade();
            Run("wait 0.5");
            Assert.Contains("text PromptText: [E] Открыть сундук", Screen());
            Run("press e", "wait 0.5");

            Assert.Equal(coins + Resources.Load<LootItemData>("Loot/Loot_Treasure").SellPrice, wallet.Coins.CurrentValue);
            Assert.Equal("VictoryPopup", Popups());
            Run("click ContinueButton", "wait 0.5");
            Assert.Empty(Popups());
            Assert.Empty(Errors);
        }

        [Fact]
        public void BeachAudio_SeaAlwaysMusicByPhaseAndSeagullsByDay()
        {
            EnterLevel();
            Run("wait 5");
            // The screen dump names the clips that are playing, so Contains checks what is
            // audible.
            Assert.Contains("AmbienceSea", Screen());
            Assert.Contains("MusicDay", Screen());
            // Seagulls come and go, so the day check samples once a second for 30 s and needs one
            // hit; the night check samples the same way and must find none.
            bool seagulls = false;
            for (int i = 0; i < 30; i++)
            {
                Run("wait 1");
                seagulls |= Screen().Contains("Seagulls");
            }
            Assert.True(seagulls);

            // Closing the beach at the switch: 8 s later the night music has replaced the day
            // music while the sea keeps playing.
            Run("look 120 0", "wait 0.5", "press e", "wait 8");
            var screen = Screen();
            Assert.Contains("AmbienceSea", screen);
            Assert.Contains("MusicNight", screen);
            Assert.DoesNotContain("MusicDay", screen);
            for (int i = 0; i < 30; i++)
            {
                Run("wait 1");
                Assert.DoesNotContain("Seagulls", Screen());
            }
            Assert.Empty(Errors);
        }
    }
}
