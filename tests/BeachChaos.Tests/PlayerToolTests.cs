/*
 * Plays the level through the host with keys, mouse and console commands, and checks the player,
 * the tools, the detector, the shovel, loot pickup, the inventory, spawned spots, camera focus and
 * blowing sand against configs and services resolved from the scene container. Begin enters the
 * level and returns the current player facade. Buy goes through each shop item's own purchase
 * path, so a tool reaches the toolbelt as a bought one does. Down sets an input control through
 * the host's control path, which keeps a key held across later commands. Spawn points are offsets
 * from the player's start position, so they assume the player has not moved since Begin.
 */
using System.Collections.Generic;
using System.Linq;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Digging;
using BeachChaos.Gameplay.Environment;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Shop;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.UI.Widgets;
using BeachChaos.Gameplay.Visitors;
using BeachChaos.Host;
using BeachChaos.Services.Input;
using R3;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.VFX;
using Xunit;

namespace BeachChaos.Tests
{
    /// <summary>
    /// The player, tools, detecting, digging, loot and inventory (issue 7), driven with the
    /// player's keys and mouse.
    /// </summary>
    public class PlayerToolTests : GameTest
    {
        /// <summary>
        /// Starts the level and closes the how-to-play popup; the player stands at the start facing
        /// the gate.
        /// </summary>
        private IPlayerFacade Begin()
        {
            EnterLevel();
            // The facade is read once from the registry's current value, so a player registered
            // later is not seen through the returned reference.
            return Resolve<IPlayerRegistry>().CurrentPlayer.CurrentValue;
        }

        private string[] Playing()
        {
            // Takes the screen dump line that lists playing clips and splits the rest at ", " into
            // clip names; 9 is the length of the "playing: " prefix, and First throws when the
            // line is missing.
            var line = Game.Screen().Split('\n').First(l => l.StartsWith("playing: "));
            return line.Substring(9).Split(", ");
        }

        /// <summary>
        /// Buys shop items through their own purchase path, with coins added first.
        /// </summary>
        private static void Buy(IPlayerFacade player, params string[] items)
        {
            var wallet = Resolve<IWalletService>();
            // Adds 1000 coins on every call, then asserts that each purchase succeeds; each item
            // is loaded from Resources under Shop/ShopItem_ plus the given name.
            wallet.AddCoins(1000);
            foreach (var item in items)
                Assert.True(Resources.Load<ShopItemSO>("Shop/ShopItem_" + item).TryBuy(player, wallet));
        }

        private static LootItemData Loot(string name) => Resources.Load<LootItemData>("Loot/Loot_" + name);

        /// <summary>
        /// Holds a key across several commands, as a player keeps it down.
        /// </summary>
        private static void Down(string key, bool isDown) => InputSystem.SetControl(Game.ControlPath(key), isDown);

        private static void Fill(IInventoryService inventory, params string[] items)
        {
            // Puts items straight into the inventory and asserts that each fits, which fills slots
            // without any pickup.
            foreach (var item in items)
                Assert.True(inventory.TryAddItem(Loot(item)));
        }

        [Fact]
        public void Move_WalksAndSprintsAtConfigSpeeds_JumpsOnlyFromTheGround_TurnsAndTilts_WithFootsteps()
        {
            var player = Begin();
            var body = player.View.transform;
            var config = Resolve<PlayerConfigSO>();

            // After the two looks the body's yaw reads 45° to one decimal, and the camera root
            // points upward with its forward y above 0.45.
            Run("look 30 0", "look 0 20", "wait 0.1");
            Assert.Equal(45f, body.eulerAngles.y, 1);
            Assert.True(player.View.CameraRoot.forward.y > 0.45f);

            var start = body.position;
            Run("hold w 1");
            // One second of walking covers WalkSpeed metres within 0.2 and plays a sand footstep
            // clip.
            Assert.InRange(Vector3.Distance(start, body.position), config.WalkSpeed - 0.2f, config.WalkSpeed + 0.2f);
            Assert.Contains(Playing(), clip => clip.StartsWith("FootstepSand"));

            start = body.position;
            // With shift held as well, one second covers SprintSpeed metres within the same
            // margin.
            Run("hold shift+w 1");
            Assert.InRange(Vector3.Distance(start, body.position), config.SprintSpeed - 0.2f, config.SprintSpeed + 0.2f);

            // Half a second lets the body settle on the ground before jumping; 0.2 s after the
            // jump it is above 0.5 m.
            Run("wait 0.5", "press space", "wait 0.2");
            Assert.True(body.position.y > 0.5f);
            Run("press space");
            // A second press in mid-air must not relaunch the body, so vertical speed stays below
            // JumpForce minus 1; 1.5 s later the body is back on the ground.
            Assert.True(player.View.Rigidbody.linearVelocity.y < config.JumpForce - 1f);
            Run("wait 1.5");
            Assert.True(body.position.y < 0.05f);
            Assert.Empty(Errors);
        }

        [Fact]
        public void Interact_StandsSwitchAndGateShowPrompts_EActs_LookingAwayClears()
        {
            Begin();
            // Facing the gate with no visitor waiting, no prompt is shown.
            Assert.Null(Text("PromptText"));

            // Looks are relative turns: -60 reaches the shop stand, 120 from there the rules
            // stand, a further 60 the sleep switch, and a further 120 back to the gate.
            Run("look -60 0", "wait 0.3");
            Assert.Equal("Пляжная лавка [E]", Text("PromptText"));
            Run("press e", "wait 0.5");
            Assert.Contains("popups: ShopPopup", Game.Screen());
            Run("click CloseButton", "wait 0.5", "look 120 0", "wait 0.3");
            Assert.Equal("[E] Стенд правил пляжа", Text("PromptText"));
            Run("look 60 0", "wait 0.3");
            Assert.Equal("[E] Закрыть пляж", Text("PromptText"));

            Run("look 120 0", "wait 0.3");
            Assert.Null(Text("PromptText"));
            var gate = Resolve<CheckpointController>();
            // Waits up to 60 s, one second at a time, for a visitor to queue at the gate; E lets
            // them in, which clears both the waiting flag and the prompt.
            for (int i = 0; i < 60 && !gate.HasWaitingVisitor; i++)
                Run("wait 1");
            Run("wait 0.3");
            Assert.StartsWith("[E] Впустить", Text("PromptText"));
            Run("press e", "wait 0.3");
            Assert.False(gate.HasWaitingVisitor);
            Assert.Null(Text("PromptText"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void Toolbelt_HandsAtStart_BoughtToolsTakeSlotsInOrder_KeysAndWheelSwitch_HintsFollow()
        {
            var player = Begin();
            var tools = player.Tools;
            // At the start Hands is the only unlocked tool and is the active one.
            Assert.Equal(new[] { ToolType.Hands }, tools.UnlockedTools.Select(t => t.Type));
            Assert.Equal(ToolType.Hands, tools.ActiveTool.CurrentValue.Type);

            Buy(player, "MetalDetector", "Shovel");
            Run("wait 0.5");
            // Bought tools are added in the order they were bought, and one hotkey text shows for
            // each unlocked tool.
            Assert.Equal(new[] { ToolType.Hands, ToolType.MetalDetector, ToolType.Shovel }, tools.UnlockedTools.Select(t => t.Type));
            Assert.Equal(3, Game.Screen().Split('\n').Count(l => l.StartsWith("text HotkeyText: ")));

            // Number keys select slots by position, and the hint text follows the active tool.
            Run("press 1");
            Assert.Equal(ToolType.Hands, tools.ActiveTool.CurrentValue.Type);
            Assert.StartsWith("[ЛКМ] Взять", Text("ToolHintsText"));
            Run("press 3");
            Assert.Equal(ToolType.Shovel, tools.ActiveTool.CurrentValue.Type);
            Assert.StartsWith("[ЛКМ] Копать", Text("ToolHintsText"));
            // Scroll 1 moves forward and wraps from Shovel, the last slot, to Hands; scroll -1
            // moves back, from Hands to Shovel and then to MetalDetector.
            Run("scroll 1");
            Assert.Equal(ToolType.Hands, tools.ActiveTool.CurrentValue.Type);
            Run("scroll -1", "scroll -1");
            Assert.Equal(ToolType.MetalDetector, tools.ActiveTool.CurrentValue.Type);
            Assert.StartsWith("[ЛКМ] Сканировать", Text("ToolHintsText"));

            // A new player with no tool in hand: the old player's tool change no longer shows.
            var registry = Resolve<IPlayerRegistry>();
            // The new facade shares the old view, inventory and interaction, but its tool
            // controller has an empty tool list, so it has no active tool and the hints text
            // disappears.
            registry.Register(new PlayerFacade(registry, player.View, player.Inventory, player.Interaction,
                new PlayerToolController(Resolve<IInputService>(), new List<ITool>())));
            Run("press 3");
            Assert.Null(Text("ToolHintsText"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void Detector_BeepsFasterNearer_BySignal_ShowsTheZone_SilentModeAndFilterOnceBought()
        {
            var player = Begin();
            Buy(player, "MetalDetector");
            // Buying the detector leaves it as the active tool, which this cast relies on.
            var detector = (MetalDetectorTool)player.Tools.ActiveTool.CurrentValue;
            var spots = Resolve<IDigSpotService>();
            var body = player.View.transform;
            var beeps = new List<float>();
            // Each beep's Time.time is recorded, so the count over a fixed wait measures the beep
            // rate.
            detector.OnBeep.Subscribe(_ => beeps.Add(Time.time));

            // Buried 1.8 m west, just before the shop stand.
            var spot = spots.SpawnHidden(body.position + new Vector3(-1.8f, 0f, 0f), Loot("Can"), 1, MetalSignalType.LowValue, 1);
            // Holding the left button scans, and the scanner view shows at a diameter of twice
            // ScanRadius.
            Down("mouse0", true);
            Run("wait 2");
            int far = beeps.Count;
            var scanner = Object.FindObjectsByType<MetalDetectorScannerView>(FindObjectsSortMode.None)[0];
            Assert.True(scanner.GetComponentInChildren<MeshRenderer>().enabled);
            Assert.Equal(2f * detector.ScanRadius, scanner.transform.localScale.x, 2);
            // Turning to the shop stand and walking for one second closes in on the spot, so the
            // next 2 s give more than twice as many beeps as the first 2 s from farther away.
            Run("look -60 0", "hold w 1");
            beeps.Clear();
            Run("wait 2");
            Down("mouse0", false);
            Run("wait 0.5");
            Assert.InRange(far, 1, 3);
            Assert.True(beeps.Count > 2 * far);
            // The true argument includes inactive children, so the renderer is still found after
            // the scanner is hidden.
            Assert.False(scanner.GetComponentInChildren<MeshRenderer>(true).enabled);

            spots.Despawn(spot);
            // The ring beeps high even with a LowValue signal, while the can gives the plain beep
            // with LowValue and the junk beep with Junk, so the clip depends on the item as well
            // as the signal.
            foreach (var (item, signal, clip) in new[] { ("Ring", MetalSignalType.LowValue, "DetectorBeepHigh"), ("Can", MetalSignalType.LowValue, "DetectorBeep"), ("Can", MetalSignalType.Junk, "DetectorBeepJunk") })
            {
                spot = spots.SpawnHidden(body.position, Loot(item), 1, signal, 1);
                Run("wait 1", "hold mouse0 0.02");
                Assert.Contains(clip, Playing());
                spots.Despawn(spot);
            }

            spot = spots.SpawnHidden(body.position, Loot("Can"), 1, MetalSignalType.Junk, 1);
            // Until SilentMode and ValuableFilter are bought, Tab and R change nothing: the mode
            // stays Loud and the filter stays off.
            Run("press tab", "press r");
            Assert.Equal(DetectorMode.Loud, detector.CurrentMode);
            Assert.False(detector.ValuableFilterEnabled);
            Buy(player, "SilentMode", "ValuableFilter");
            Run("press tab");
            Assert.Equal(DetectorMode.Silent, detector.CurrentMode);
            Assert.Contains("[Tab] Звук: Тихий", Text("ToolHintsText"));
            // The right button toggles the mode as well, here back to Loud.
            Run("press mouse1");
            Assert.Equal(DetectorMode.Loud, detector.CurrentMode);
            Run("press r");
            Assert.True(detector.ValuableFilterEnabled);
            beeps.Clear();
            // With the filter on, a Junk can under the player gives no beep during a full second
            // of scanning.
            Run("hold mouse0 1");
            Assert.Empty(beeps);
            Assert.Empty(Errors);
        }

        [Fact]
        public void Shovel_DigsMoundsAndFoundSpotsIntoTheBackpack_RefusesFullOrTooHard_ProbesWithRightButton()
        {
            var player = Begin();
            Buy(player, "Shovel");
            var spots = Resolve<IDigSpotService>();
            var inventory = player.Inventory;
            var ahead = player.View.transform.position + Vector3.forward * 1.5f;
            // The downward look aims the shovel at the point 1.5 m ahead.
            Run("look 0 -31", "wait 0.1");

            var mound = spots.SpawnMound(ahead, Loot("Can"));
            // The right button only probes: it plays the probe clip and leaves the mound in place.
            Run("press mouse1");
            Assert.Contains("Probe", Playing());
            Assert.False(mound.IsDugUp);
            Run("press mouse0", "wait 0.1");
            Assert.True(mound.IsDugUp);
            Assert.Equal(Loot("Can"), inventory.Slots[0].Item.Value);

            // A hidden spot 0.15 m below the same point is dug into the next free slot.
            var found = spots.SpawnHidden(ahead + Vector3.down * 0.15f, Loot("Phone"), 1, MetalSignalType.HighValue, 1);
            Run("wait 1", "press mouse0", "wait 0.1");
            Assert.True(found.IsDugUp);
            Assert.Equal(Loot("Phone"), inventory.Slots[1].Item.Value);

            // A mound of depth 2 is too hard for this shovel, so it stays in place, DigFail plays
            // and the backpack still holds 2 items.
            var hard = spots.SpawnMound(ahead, Loot("Ring"), 2);
            Run("wait 1", "press mouse0", "wait 0.1");
            Assert.False(hard.IsDugUp);
            Assert.Contains("DigFail", Playing());
            Assert.Equal(2, inventory.OccupiedSlotsCount.CurrentValue);
            spots.Despawn(hard);

            // Four more items fill all six slots, so the next mound is not dug and the ring never
            // reaches the inventory.
            Fill(inventory, "Watch", "Sunglasses", "GoldChain", "Wrapper");
            var lastOne = spots.SpawnMound(ahead, Loot("Ring"));
            Run("wait 1", "press mouse0", "wait 0.1");
            Assert.False(lastOne.IsDugUp);
            Assert.DoesNotContain(inventory.Slots, s => s.Item.Value == Loot("Ring"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void Loot_EOrHandsPickUpIntoTheBackpack_FullBackpackSaysSoAndTheItemStays()
        {
            var player = Begin();
            var lootSpawner = Resolve<ILootSpawnerService>();
            var inventory = player.Inventory;
            // The point 1.5 m ahead and 0.15 m up lies under the downward look, so each item
            // spawned there is what the player faces.
            var ahead = player.View.transform.position + new Vector3(0f, 0.15f, 1.5f);
            Run("look 0 -31");

            var bottle = lootSpawner.Spawn(Loot("Bottle"), ahead, Quaternion.identity);
            Run("wait 0.5");
            Assert.Equal("[E] Подобрать: Пластиковая бутылка", Text("PromptText"));
            // The second E finds nothing left to pick up, so the bottle is counted once.
            Run("press e", "press e", "wait 0.5");
            Assert.False(bottle.gameObject.activeInHierarchy);
            Assert.Equal(Loot("Bottle"), inventory.Slots[0].Item.Value);
            Assert.Equal(1, inventory.Slots[0].Count.Value);

            var can = lootSpawner.Spawn(Loot("Can"), ahead, Quaternion.identity);
            // With hands the left button picks up items, just as E does.
            Run("wait 0.5", "press mouse0", "wait 0.5");
            Assert.False(can.gameObject.activeInHierarchy);
            Assert.Equal(Loot("Can"), inventory.Slots[1].Item.Value);

            // With all six slots full the prompt says so, and neither E nor the left button takes
            // the wrapper, which stays active in the scene.
            Fill(inventory, "Watch", "Sunglasses", "GoldChain", "Phone");
            var wrapper = lootSpawner.Spawn(Loot("Wrapper"), ahead, Quaternion.identity);
            Run("wait 0.5");
            Assert.Equal("[Карманы полны!] Обёртка", Text("PromptText"));
            Run("press e", "wait 0.5", "press mouse0", "wait 0.5");
            Assert.True(wrapper.gameObject.activeInHierarchy);
            Assert.DoesNotContain(inventory.Slots, s => s.Item.Value == Loot("Wrapper"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void Inventory_CounterFollowsEachPickup_IOpensThePopupListingTheItems_IClosesIt()
        {
            var player = Begin();
            var lootSpawner = Resolve<ILootSpawnerService>();
            var ahead = player.View.transform.position + new Vector3(0f, 0.15f, 1.5f);
            Run("look 0 -31");
            // The counter shows occupied slots over the total.
            Assert.Equal("0 / 6", Text("CounterText"));

            foreach (var (item, count) in new[] { ("Bottle", "1 / 6"), ("Ring", "2 / 6") })
            {
                lootSpawner.Spawn(Loot(item), ahead, Quaternion.identity);
                Run("wait 0.5", "press e", "wait 0.5");
                Assert.Equal(count, Text("CounterText"));
            }

            // Looking around just before, as a player does, leaves the popup open.
            Run("look 30 0", "press i", "wait 0.5");
            Assert.Contains("popups: InventoryPopup", Game.Screen());
            var icons = Object.FindObjectsByType<Image>(FindObjectsSortMode.None).Where(i => i.name == "Icon").ToList();
            Assert.Equal(2, icons.Count);
            Assert.Equal(6, Object.FindObjectsByType<InventorySlotWidget>(FindObjectsSortMode.None).Length);

            Run("press i", "wait 0.5");
            // A popups line with nothing after the prefix means that no popup is left open.
            Assert.Contains("popups: \n", Game.Screen());
            Assert.Empty(Errors);
        }

        [Fact]
        public void Spots_MorningLitterAndItsTrickle_DuneAndPierHiddenItems_AndTheNextMorningsLitter()
        {
            Begin();
            var zones = Resources.Load<BeachZoneConfigSO>("Configs/BeachZoneConfig");
            // These helpers search the scene on every call, so each count reflects that moment.
            LootItemView[] Litter() => Object.FindObjectsByType<LootItemView>(FindObjectsSortMode.None);
            DigSpot[] Hidden(Vector3 center) => Object.FindObjectsByType<DigSpot>(FindObjectsSortMode.None)
                .Where(s => s.IsDetectable && Vector3.Distance(s.Position, center) < zones.SpawnRadius + 0.5f).ToArray();

            Run("wait 5");
            var morning = Litter();
            // Morning litter: 6 to 8 pieces in the z band near the start, and 4 to 6 farther out.
            Assert.InRange(morning.Count(l => l.Position.z >= -3.5f && l.Position.z <= 0.5f), 6, 8);
            Assert.InRange(morning.Count(l => l.Position.z >= 6f && l.Position.z <= 26f), 4, 6);

            // After 40 s more litter has trickled in, and the dunes and the pier each hold from 2
            // up to SpawnsPerZonePerDay hidden items, of depth tiers 2 and 3.
            Run("wait 40");
            Assert.True(Litter().Length > morning.Length);
            Assert.InRange(Hidden(zones.DunesCenter).Count(s => s.DepthTier == 2), 2, zones.SpawnsPerZonePerDay);
            Assert.InRange(Hidden(zones.PierCenter).Count(s => s.DepthTier == 3), 2, zones.SpawnsPerZonePerDay);

            int before = Litter().Length;
            // Closing the beach, skipping the report and reopening brings a new morning's litter
            // of at least 10 more pieces.
            Run("look 120 0", "wait 0.3", "press e", "wait 5", "click NextDayButton", "wait 3", "press e", "wait 5");
            Assert.True(Litter().Length >= before + 10);
            Assert.Empty(Errors);
        }

        [Fact]
        public void Focus_HoldingRightButtonWithHandsNarrowsTheViewAndFadesInTheVolume_ReleaseUndoes()
        {
            Begin();
            var lens = Resolve<CinemachineCamera>();
            var volume = Resolve<Volume>();
            var config = Resolve<PlayerConfigSO>();

            // Holding the right button with hands for 0.6 s brings the view to ZoomFOV and the
            // volume weight to 1; release returns both to BaseFOV and 0 in the same time.
            Down("mouse1", true);
            Run("wait 0.6");
            Assert.Equal(config.ZoomFOV, lens.Lens.FieldOfView, 0);
            Assert.Equal(1f, volume.weight, 2);

            Down("mouse1", false);
            Run("wait 0.6");
            Assert.Equal(config.BaseFOV, lens.Lens.FieldOfView, 0);
            Assert.Equal(0f, volume.weight, 2);
            Assert.Empty(Errors);
        }

        [Fact]
        public void BlowingSand_FollowsThePlayerAndGusts()
        {
            var player = Begin();
            var sand = Object.FindObjectsByType<BlowingSandController>(FindObjectsSortMode.None)[0];
            var effect = sand.GetComponent<VisualEffect>();
            // The wind speed property's ID is looked up once by name and reused for every read.
            int windSpeed = Shader.PropertyToID("WindSpeed");

            // After walking and then settling, the sand effect sits between 3.5 and 4.5 m from the
            // player, measured horizontally.
            Run("look 30 0", "hold w 3", "wait 2");
            var offset = sand.transform.position - player.View.transform.position;
            Assert.InRange(new Vector2(offset.x, offset.z).magnitude, 3.5f, 4.5f);

            var speeds = new List<float>();
            // Sampled once a second for 30 s, the wind speed must stay between 4.5 and 7.5 and
            // vary by more than 1 between its lowest and highest samples.
            for (int i = 0; i < 30; i++)
            {
                Run("wait 1");
                speeds.Add(effect.GetFloat(windSpeed));
            }
            Assert.All(speeds, s => Assert.InRange(s, 4.5f, 7.5f));
            Assert.True(speeds.Max() - speeds.Min() > 1f);
            Assert.Empty(Errors);
        }
    }
}
