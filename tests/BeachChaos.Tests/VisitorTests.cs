/*
 * Plays visitor scenarios from a real level start, driving the player with text commands and
 * reading state through resolved services, scene searches and one private field. WaitUntil is the
 * common clock: it advances game time in quarter-second steps, can admit whoever waits at the
 * gate, and lets tests poll for a state change instead of waiting fixed times. WalkTo, Walk and
 * Face steer the player by turning toward a possibly moving target and holding W, so interaction
 * prompts land on that target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BeachChaos.Gameplay.Audit;
using BeachChaos.Gameplay.Digging;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Rules;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.Visitors;
using BeachChaos.Services.LevelState;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace BeachChaos.Tests
{
    /// <summary>
    /// Visitors at the gate and on the beach, played from the start of the game.
    /// </summary>
    public class VisitorTests : GameTest
    {
        private static CheckpointController Gate => Resolve<CheckpointController>();
        private static IBeachAuditService Audit => Resolve<IBeachAuditService>();
        private static IWalletService Wallet => Resolve<IWalletService>();
        /// <summary>
        /// Each property resolves anew on every read, so it follows the current player and services
        /// rather than values captured at the start.
        /// </summary>
        private static IPlayerFacade PlayerFacade => Resolve<IPlayerRegistry>().CurrentPlayer.CurrentValue;
        private static Transform Player => PlayerFacade.View.transform;
        private static LevelPhase Phase => Resolve<ILevelStateMachine>().CurrentPhase.CurrentValue;
        /// <summary>
        /// Searches the whole scene, so it also finds visitors at the gate or walking away; the
        /// gate test relies on a visitor being here but not in OnBeach.
        /// </summary>
        private static VisitorBrain[] AllVisitors => Object.FindObjectsByType<VisitorBrain>(FindObjectsSortMode.None);
        private static IReadOnlyList<VisitorBrain> OnBeach => Resolve<IVisitorRegistry>().ActiveVisitors;

        /// <summary>
        /// Waits up to the given seconds for done; with admit, the player (at the start, facing
        /// the gate) lets in every visitor who waits there.
        /// </summary>
        private bool WaitUntil(Func<bool> done, float seconds, bool admit = false)
        {
            // Each step advances 0.25 s, so 20 seconds allows up to 80 waits; admitting comes
            // before each wait, so a new arrival is let in within a quarter second.
            for (float t = 0f; t < seconds && !done(); t += 0.25f)
            {
                if (admit && Gate.HasWaitingVisitor)
                    Run("press e");
                Run("wait 0.25");
            }
            // The final check also counts a condition that became true during the last wait.
            return done();
        }

        private void Admit(int count)
        {
            // Allows 20 seconds per visitor, so Admit(3) waits up to 60 seconds for three visitors
            // on the beach.
            Assert.True(WaitUntil(() => OnBeach.Count >= count, 20f * count, admit: true));
        }

        private static float Flat(Vector3 a, Vector3 b)
        {
            // Distance on the ground plane with height ignored: (0, 5, 0) to (3, 0, 4) gives 5.
            return new Vector2(a.x - b.x, a.z - b.z).magnitude;
        }

        private void Face(Vector3 target)
        {
            var d = target - Player.position;
            // Atan2(x, z) gives the yaw Unity measures clockwise from +Z, so its difference from
            // the current yaw is how far to turn.
            float delta = (float)(Math.Atan2(d.x, d.z) * 180.0 / Math.PI) - Player.eulerAngles.y;
            // Wraps the turn into -180..180 so that the shorter way is taken: 270 becomes -90, and
            // -270 becomes 90 because C# % keeps the sign of the dividend.
            delta = ((delta % 360f) + 540f) % 360f - 180f;
            // The turn is sent as delta / 1.5, so a 90 degree turn becomes look 60 0; the
            // invariant culture keeps the decimal point a dot in any locale.
            Run(string.Format(CultureInfo.InvariantCulture, "look {0} 0", delta / 1.5f), "wait 0.05");
        }

        /// <summary>
        /// Walks round the east side of the gate, then up to standOff metres from the target.
        /// </summary>
        private void WalkTo(Func<Vector3> target, float standOff)
        {
            // Only a player south of z = -11 takes the detour, and its two waypoints are walked to
            // within 0.2 m before the player heads to the target.
            if (Player.position.z < -11f)
            {
                Walk(() => new Vector3(32f, 0f, -13f), 0.2f);
                Walk(() => new Vector3(32f, 0f, -10f), 0.2f);
            }
            Walk(target, standOff);
        }

        private void Walk(Func<Vector3> target, float standOff)
        {
            // The player re-faces the target before each 0.1 s step because the target may move;
            // the loop gives up after 300 steps (30 s of walking) even if still too far.
            for (int i = 0; i < 300 && Flat(target(), Player.position) > standOff; i++)
            {
                Face(target());
                Run("hold w 0.1");
            }
            // The last turn leaves the player looking at the target, which the interaction checks
            // after a walk depend on.
            Face(target());
        }

        private static string Bubble(VisitorBrain visitor)
        {
            // Inactive children are included, so the text is read even while the bubble is hidden.
            return visitor.GetComponentInChildren<TextMeshProUGUI>(true).text;
        }

        private static float Patience(VisitorBrain visitor)
        {
            // Reads the private _mood field by reflection; if the field is renamed, GetField
            // returns null and this line throws.
            var mood = (VisitorMoodController)typeof(VisitorBrain).GetField("_mood", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(visitor);
            return mood.CurrentPatience;
        }

        private static VisitorDialoguesSO Lines => Resources.Load<VisitorDialoguesSO>("Visitors/VisitorDialogues");

        [Fact]
        public void Gate_AdmitsForTheTicket_RejectsWithTheRightButton_AndNoneArriveInPrepOrAtNight()
        {
            // The how-to-play popup of a first start holds the level in Prep until it is closed.
            StartLevel();
            Assert.Equal(LevelPhase.Prep, Phase);
            Run("click CloseButton");
            // Up to 10 seconds for the level to leave Prep after the popup closes.
            for (int i = 0; i < 40 && Phase == LevelPhase.Prep; i++)
                Run("wait 0.25");
            Assert.Equal(LevelPhase.BeachOpen, Phase);
            Assert.Empty(AllVisitors);

            Assert.True(WaitUntil(() => Gate.HasWaitingVisitor, 20f));
            // The price the waiting visitor is asked; it is checked against the prompt text and
            // later against the base price plus the archetype bonus.
            int price = Gate.GetWaitingVisitorTicketPrice();
            Assert.Contains($"PromptText: [E] Впустить (+{price}$) | [ПКМ] Отказать", Game.Screen());
            int coins = Wallet.Coins.CurrentValue;

            Run("press e", "wait 0.5");
            Assert.Equal(coins + price, Wallet.Coins.CurrentValue);
            Assert.Equal(1, Audit.GenerateReport().TicketsSold);
            Assert.Equal(price, Audit.GenerateReport().TicketRevenue);
            var admitted = OnBeach.Single();
            Assert.Equal(Resolve<IBeachRegulationService>().GetBaseTicketPrice() + admitted.Config.TicketPriceBonus, price);
            Assert.True(WaitUntil(() => admitted.CurrentState == VisitorState.Relaxing, 30f));
            // Takes the relax spots of the first CheckpointView found, and the visitor must stand
            // within 1 m of one of them.
            var relaxSpots = Object.FindObjectsByType<CheckpointView>(FindObjectsSortMode.None)[0].BeachRelaxSpots;
            Assert.Contains(relaxSpots, spot => Flat(spot.position, admitted.transform.position) < 1f);
            var towel = Object.FindObjectsByType<BeachTowelView>(FindObjectsSortMode.None).Single();
            Assert.True(Flat(towel.transform.position, admitted.transform.position) < 0.5f);
            // The towel carries a belonging: a loot item within 0.3 m of it, the same item the
            // towel test picks up.
            Assert.Contains(Object.FindObjectsByType<LootItemView>(FindObjectsSortMode.None), item => Flat(item.transform.position, towel.transform.position) < 0.3f);

            Assert.True(WaitUntil(() => Gate.HasWaitingVisitor, 20f));
            // Single over all visitors expects exactly two in the scene: the admitted one and the
            // newcomer at the gate.
            var turnedAway = AllVisitors.Single(v => v != admitted);
            var waitingAt = turnedAway.transform.position;
            // The right mouse button turns the visitor away; within 3 seconds it must be more than
            // 3 m from where it waited.
            Run("press mouse1", "wait 3");
            Assert.False(Gate.HasWaitingVisitor);
            Assert.True(Flat(turnedAway.transform.position, waitingAt) > 3f);
            // Unity's overloaded == reports a destroyed object as null, so this waits until the
            // rejected visitor is removed.
            Assert.True(WaitUntil(() => turnedAway == null, 20f));
            Assert.Equal(coins + price, Wallet.Coins.CurrentValue);
            Assert.Equal(1, Audit.GenerateReport().TicketsSold);

            // The sleep switch behind the player closes the beach: everyone leaves, no one comes.
            Run("look 120 0", "wait 0.1", "press e");
            Assert.True(WaitUntil(() => Phase == LevelPhase.Inspection, 10f));
            Assert.True(WaitUntil(() => AllVisitors.Length == 0, 30f));
            // A further 30 seconds with no arrivals shows that the closed beach stays closed, and
            // the towels left with their owners.
            Run("wait 30");
            Assert.Empty(AllVisitors);
            Assert.Empty(Object.FindObjectsByType<BeachTowelView>(FindObjectsSortMode.None));
            Assert.Empty(Errors);
        }
        [Fact]
        public void Beach_VisitorsSpeakLitterSwimAndBreakTheForbiddenRules()
        {
            EnterLevel();
            // Only party-goers come today (they drink, play music, swim and litter), and the rules
            // stand forbids swimming too (alcohol and loud music are forbidden already).
            Resolve<CheckpointConfigSO>().Archetypes = new[] { Resources.Load<VisitorConfigSO>("Visitors/VisitorConfig_PartyAnimal") };
            // Option 1 of the swimming category forbids swimming, as the rules-stand test also
            // checks.
            Resolve<IBeachRegulationService>().SetRuleOption(BeachRuleCategory.Swimming, 1);
            var said = new HashSet<string>();
            var broken = new HashSet<string>();
            var litter = new List<Component>();
            var seen = new HashSet<Component>();
            bool swam = false;

            // Called on every WaitUntil step; it only adds to said, broken and litter, so anything
            // seen once stays counted after the visitor moves on.
            bool Done()
            {
                foreach (var visitor in OnBeach)
                {
                    // A bubble counts as said only while its canvas group is more than half
                    // visible.
                    if (visitor.GetComponentInChildren<CanvasGroup>().alpha > 0.5f)
                        said.Add(Bubble(visitor));
                    swam |= visitor.CurrentState == VisitorState.Swimming;
                    if (visitor.IsPromptAvailable)
                        broken.Add(visitor.PromptText.Split(' ')[3]);
                }
                var towels = Object.FindObjectsByType<BeachTowelView>(FindObjectsSortMode.None);
                var things = Object.FindObjectsByType<LootItemView>(FindObjectsSortMode.None).Cast<Component>()
                    .Concat(Object.FindObjectsByType<DigSpot>(FindObjectsSortMode.None)).ToList();
                foreach (var thing in things.Where(t => !seen.Contains(t)))
                {
                    var at = thing.transform.position;
                    // An object counts as litter when it appears within 2.5 m of a relaxing
                    // visitor but more than 0.3 m from every towel, which keeps the towel
                    // belongings out.
                    if (OnBeach.Any(v => v.CurrentState == VisitorState.Relaxing && Flat(v.transform.position, at) < 2.5f) && towels.All(t => Flat(t.transform.position, at) > 0.3f))
                        litter.Add(thing);
                }
                // Replacing seen with this poll's objects means each object is judged only on the
                // poll where it first appears, and destroyed objects drop out.
                seen.Clear();
                seen.UnionWith(things);
                // A drinker's fine prompt names alcohol before music: once drinking is seen,
                // the rules stand allows it so that loud music shows up.
                if (broken.Contains("Алкоголь") && !Resolve<IBeachRegulationService>().IsAlcoholAllowed())
                    Resolve<IBeachRegulationService>().SetRuleOption(BeachRuleCategory.Alcohol, 0);
                return swam && broken.Count == 3 && litter.Any(t => t is LootItemView) && litter.Any(t => t.name.Contains("Mound")) && litter.Any(t => t.name.Contains("Hidden"));
            }

            // The result is not asserted here; the separate asserts below report which observation
            // was missing.
            WaitUntil(Done, 170f, admit: true);
            Assert.Contains(Lines.ArrivedLines[0], said);
            Assert.True(swam);
            Assert.True(broken.SetEquals(new[] { "Алкоголь", "Музыку", "Купание" }));
            Assert.Contains(litter, thing => thing is LootItemView);
            Assert.Contains(litter, thing => thing.name.Contains("Mound"));
            var buried = litter.OfType<DigSpot>().Where(spot => spot.name.Contains("Hidden")).ToList();
            Assert.NotEmpty(buried);
            // Every hidden spot left by visitors lies at a depth the current detector tier can
            // reach.
            Assert.All(buried, spot => Assert.True(spot.DepthTier <= Resolve<MetalDetectorTool>().CurrentTier));
            Assert.Empty(Errors);
        }
        [Fact]
        public void FineAndWhistle_FineSendsAway_WhistleStopsAndRescues_AnUnrescuedDrowningIsAPenalty()
        {
            EnterLevel();
            var partyGoer = Resources.Load<VisitorConfigSO>("Visitors/VisitorConfig_PartyAnimal");
            Resolve<CheckpointConfigSO>().Archetypes = new[] { partyGoer };
            Admit(3);
            // A violator is a relaxing visitor whose fine prompt is on, found again on each call.
            Func<VisitorBrain> violator = () => OnBeach.FirstOrDefault(v => v.IsPromptAvailable && v.CurrentState == VisitorState.Relaxing);

            Assert.True(WaitUntil(() => violator() != null, 60f));
            var fined = violator();
            WalkTo(() => fined.transform.position, 1.5f);
            // The fined visitor must be the interaction target, so the E press below fines this
            // visitor and no one else.
            Assert.Same(fined, PlayerFacade.Interaction.CurrentTarget.CurrentValue);
            int coins = Wallet.Coins.CurrentValue;
            Run("press e", "wait 0.1");
            Assert.Equal(coins + partyGoer.FineAmount, Wallet.Coins.CurrentValue);
            Assert.Equal(1, Audit.GenerateReport().FinesCount);
            Assert.Equal(VisitorState.Leaving, fined.CurrentState);

            Assert.True(WaitUntil(() => violator() != null, 60f));
            var scolded = violator();
            // The whistle works from up to 8 m: it clears the prompt and shows the first
            // stopped-violation line.
            WalkTo(() => scolded.transform.position, 8f);
            Run("press f", "wait 0.1");
            Assert.False(scolded.IsPromptAvailable);
            Assert.Equal(Lines.StoppedViolationLines[0], Bubble(scolded));

            // Every swim now ends in drowning; the first drowning visitor is rescued.
            partyGoer.DrowningRisk = 1f;
            Assert.True(WaitUntil(() => OnBeach.Any(v => v.CurrentState == VisitorState.Drowning), 90f));
            var rescued = OnBeach.First(v => v.CurrentState == VisitorState.Drowning);
            // Whistling from 10 m at a drowning visitor rescues it: the visitor leaves and no
            // drowning is recorded.
            WalkTo(() => rescued.transform.position, 10f);
            Run("press f", "wait 0.1");
            Assert.Equal(VisitorState.Leaving, rescued.CurrentState);
            Assert.Equal(0, Audit.GenerateReport().DrowningsCount);

            Assert.True(WaitUntil(() => OnBeach.Any(v => v.CurrentState == VisitorState.Drowning), 90f));
            var drowned = OnBeach.First(v => v.CurrentState == VisitorState.Drowning);
            Assert.True(WaitUntil(() => drowned == null || !drowned.gameObject.activeSelf, 25f));
            Assert.Equal(1, Audit.GenerateReport().DrowningsCount);
            // Today's penalties equal exactly one drowning penalty, so the fine, the whistle and
            // the rescue added none.
            Assert.Equal(Resources.Load<BeachAuditConfigSO>("Configs/BeachAuditConfig").DrowningPenalty, Audit.TodayPenalties.CurrentValue);
            Assert.Empty(Errors);
        }
        /// <summary>
        /// Lets one visitor in and waits until it lies on its towel; it does not go swimming.
        /// </summary>
        private VisitorBrain OneOnTheTowel()
        {
            EnterLevel();
            Admit(1);
            var visitor = OnBeach.Single();
            // Turning swimming off on its config keeps the visitor on the towel, so a swim cannot
            // interrupt the patience and towel checks.
            visitor.Config.CanGoSwimming = false;
            Assert.True(WaitUntil(() => visitor.CurrentState == VisitorState.Relaxing, 30f));
            return visitor;
        }

        [Fact]
        public void Patience_ALoudScanningDetectorDrainsIt_AtZeroTheVisitorLeavesAngry()
        {
            var visitor = OneOnTheTowel();
            // The detector is unlocked directly instead of being bought, then key 2 is pressed
            // before the mouse is held to scan.
            Resolve<PlayerToolController>().UnlockTool(ToolType.MetalDetector);
            Run("press 2");
            WalkTo(() => visitor.transform.position, 3f);

            float patience = Patience(visitor);
            Run("wait 2");
            // The drain over 2 s while the player stands idle nearby; the scanning drain must be
            // more than twice this.
            float idle = patience - Patience(visitor);
            patience = Patience(visitor);
            Run("hold mouse0 2");
            Assert.True(patience - Patience(visitor) > 2f * idle);

            // Keeps scanning for up to 150 seconds until the visitor stops relaxing.
            for (int i = 0; i < 150 && visitor.CurrentState == VisitorState.Relaxing; i++)
                Run("hold mouse0 1");
            Assert.Equal(VisitorState.Leaving, visitor.CurrentState);
            Assert.Equal(Lines.RageQuitLines[0], Bubble(visitor));
            Assert.Equal(1, Audit.GenerateReport().RageQuitsCount);
            Assert.Equal(Resources.Load<BeachAuditConfigSO>("Configs/BeachAuditConfig").RageQuitPenalty, Audit.TodayPenalties.CurrentValue);
            Assert.Empty(Errors);
        }

        [Fact]
        public void Towel_TakingTheBelongingAngersTheOwner_TheTowelGoesWithIt()
        {
            var visitor = OneOnTheTowel();
            var towel = Object.FindObjectsByType<BeachTowelView>(FindObjectsSortMode.None).Single();
            var belonging = Object.FindObjectsByType<LootItemView>(FindObjectsSortMode.None).Single(item => Flat(item.transform.position, towel.transform.position) < 0.3f);
            WalkTo(() => towel.transform.position, 1.5f);
            // Looking down puts the aim on the belonging on the ground, which must be the
            // interaction target.
            Run("look 0 -30", "wait 0.1");
            Assert.Same(belonging, PlayerFacade.Interaction.CurrentTarget.CurrentValue);

            float patience = Patience(visitor);
            Run("press mouse0", "wait 0.5");
            Assert.Contains(PlayerFacade.Inventory.Slots, slot => slot.Item.Value == belonging.Data);
            // The bubble must be a non-empty start of one towel-stolen line, so a line that is
            // only partly shown still passes.
            Assert.Contains(Lines.TowelStolenLines, line => Bubble(visitor).Length > 0 && line.StartsWith(Bubble(visitor)));
            // Taking the belonging costs the owner at least 35 patience at once.
            Assert.True(patience - Patience(visitor) >= 35f);

            // Leaving, as when fined or at nightfall, takes the towel away.
            visitor.LeaveBeach();
            Run("wait 0.1");
            Assert.True(towel == null);
            Assert.Empty(Errors);
        }
    }
}
