// The host's stand-in for the SampleScene scene file and the prefabs it instantiates: objects,
// components, serialized fields and positions.
using BeachChaos.Gameplay.Digging;
using BeachChaos.Gameplay.DayNightCycle;
using BeachChaos.Gameplay.Environment;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Rules;
using BeachChaos.Gameplay.Shop;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.Visitors;
using BeachChaos.Gameplay.Visitors.UI;
using BeachChaos.Infrastructure.Installers;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.VFX;
using Zenject;

namespace BeachChaos.Host
{
    /// <summary>
    /// The beach on flat ground (y = 0). The player starts at (30, 0, -15) facing north (+z), with
    /// the gate 3 m ahead, the shop stand 3 m west, the rules stand 3 m east, the sleep switch 3 m
    /// south and the final chest 3 m south-west. The sand with the morning litter runs along
    /// z = -3.5..0.5 for x = 5..55, the water lies at z = 6..26.
    /// </summary>
    public static class LevelScene
    {
        /// <summary>
        /// Besides placing the player, this point is where BlowingSand starts. The stands, gate,
        /// switch and chest are laid out 3 m from it; for example, the gate's z = -12 is 3 m north
        /// of z = -15.
        /// </summary>
        public static readonly Vector3 PlayerStart = new Vector3(30f, 0f, -15f);

        /// <summary>
        /// Resolves a layer by name on every call. Only four names are used here: Ground,
        /// Interactable, Player and Visitor.
        /// </summary>
        private static int Layer(string name) => LayerMask.NameToLayer(name);

        /// <summary>
        /// Game's constructor registers this for GameplayState.SceneName, so it runs on each load
        /// of that scene. Every installer, view and prefab field is made first. The SceneContext
        /// comes last, so its Installers array can hold the finished level, day-night and player
        /// installers.
        /// </summary>
        public static void Build()
        {
            // Each build makes its own EventSystem, and Game.Click builds its PointerEventData
            // from EventSystem.current.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // The box is 1 m tall and centred at y = -0.5, so its top face is the y = 0 ground. At
            // 200 m square it spans x = -70..130 and z = -100..100, which takes in every point
            // placed below.
            var ground = SceneKit.Go("Ground", null, new Vector3(30f, -0.5f, 0f));
            ground.layer = Layer("Ground");
            SceneKit.Add<BoxCollider>(ground).size = new Vector3(200f, 1f, 200f);

            // One object carries both the sun's rotation and the Light that DayNightInstaller
            // receives as _sunLight, next to its config path.
            var sun = SceneKit.Go("Sun");
            sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
            var dayNight = SceneKit.Add<DayNightInstaller>(sun, "_config", "Configs/DayNightConfig", "_sunLight", sun.AddComponent<Light>());

            // The player is built early because its transform feeds BlowingSandController and its
            // PlayerInstaller goes into the SceneContext.
            var player = BuildPlayer();

            // Field names alternate with their values. The stands are 2 m tall boxes centred at y
            // = 1, so they rest on the ground at x = 27 and 33, 3 m either side of the start.
            var level = SceneKit.Add<LevelInstaller>(SceneKit.Go("Level"),
                "_digSpotSpawnerConfig", "Configs/DigSpotSpawnerConfig",
                "_lootSpawnerConfig", "Configs/LootSpawnerConfig",
                "_zoneConfig", "Configs/BeachZoneConfig",
                "_beachRulesDatabase", "Rules/BeachRulesDatabase",
                "_beachAuditConfig", "Configs/BeachAuditConfig",
                "_walletConfig", "Configs/WalletConfig",
                "_starterLitterItem", "Loot/Loot_Bottle",
                "_checkpointConfig", "Configs/CheckpointConfig",
                "_shopStand", SceneKit.Add<ShopStandView>(Solid("ShopStand", new Vector3(27f, 1f, -15f), new Vector3(1f, 2f, 2f))),
                "_rulesStand", SceneKit.Add<RulesStandView>(Solid("RulesStand", new Vector3(33f, 1f, -15f), new Vector3(1f, 2f, 2f))),
                "_checkpointView", BuildGate(),
                "_amenityView", BuildAmenities());
            // This has to follow the LevelInstaller's creation, because LevelUi.Build fills that
            // installer's popup and widget fields.
            LevelUi.Build(level);

            // The switch sits at z = -18, 3 m south of the start. Centred at y = 1 with a 2 m
            // height, its box spans y = 0..2.
            SceneKit.Add<SleepInteractable>(Solid("SleepSwitch", new Vector3(30f, 1f, -18f), new Vector3(1f, 2f, 1f)));
            // The offset from the start is (-2.1, -2.1), about 2.97 m south-west. The unit box
            // centred at y = 0.5 rests on the ground, and the chest's reward is a loot path.
            var chest = Solid("FinalChest", new Vector3(27.9f, 0.5f, -17.1f), Vector3.one);
            chest.AddComponent<MeshRenderer>();
            SceneKit.Add<FinalChestInteractable>(chest, "_reward", "Loot/Loot_Treasure");

            // The sand effect starts at the player's start and gets the player's transform as the
            // target it follows.
            var sand = SceneKit.Go("BlowingSand", null, PlayerStart);
            sand.AddComponent<VisualEffect>().visualEffectAsset = Resources.Load<VisualEffectAsset>("VFX/BlowingSand");
            SceneKit.Add<BlowingSandController>(sand, "_targetToFollow", player.transform);
            SceneKit.Add<MetalDetectorScannerView>(SceneKit.Go("DetectorScanner"));

            // This is created after everything above exists. The installers run from this array in
            // the order level, day-night, player.
            var context = new GameObject("SceneContext");
            context.AddComponent<SceneContext>().Installers = new MonoInstaller[] { level, dayNight, player.GetComponent<PlayerInstaller>() };
        }

        /// <summary>
        /// A box on the Interactable layer, as the stands, the gate, the switch and the chest are.
        /// </summary>
        private static GameObject Solid(string name, Vector3 position, Vector3 size)
        {
            // Solids go at the scene root, so the position given is a world position.
            var go = SceneKit.Go(name, null, position);
            go.layer = Layer("Interactable");
            SceneKit.Add<BoxCollider>(go).size = size;
            return go;
        }

        /// <summary>
        /// The capsule is 1.8 m tall and centred at 0.9 m, so its bottom sits at the player's feet
        /// (y = 0) with a 0.4 m radius. The Rigidbody's rotation is frozen so collisions cannot tip
        /// the player over.
        /// </summary>
        private static GameObject BuildPlayer()
        {
            var player = SceneKit.Go("Player", null, PlayerStart);
            player.layer = Layer("Player");
            var capsule = SceneKit.Add<CapsuleCollider>(player);
            capsule.center = new Vector3(0f, 0.9f, 0f);
            capsule.height = 1.8f;
            capsule.radius = 0.4f;
            SceneKit.Add<Rigidbody>(player).freezeRotation = true;

            // The camera root sets a 1.6 m eye height. The child camera is tagged MainCamera so
            // that Unity's Camera.main finds it.
            var cameraRoot = SceneKit.Go("CameraRoot", player.transform, new Vector3(0f, 1.6f, 0f));
            var mainCamera = SceneKit.Go("Main Camera", cameraRoot.transform);
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();
            // The ground check sits 0.1 m above the feet. The hand socket is 0.3 m right, 0.3 m
            // down and 0.5 m ahead of the eyes, so it turns with the camera root.
            var view = SceneKit.Add<PlayerView>(player, "_cameraRoot", cameraRoot.transform,
                "_groundCheck", SceneKit.Go("GroundCheck", player.transform, new Vector3(0f, 0.1f, 0f)).transform,
                "_handSocket", SceneKit.Go("HandSocket", cameraRoot.transform, new Vector3(0.3f, -0.3f, 0.5f)).transform);

            // The Cinemachine camera hangs under the camera root and follows the view. The focus
            // Volume is a root object, and both are handed to PlayerInstaller.
            var virtualCamera = SceneKit.Go("PlayerCamera", cameraRoot.transform).AddComponent<CinemachineCamera>();
            var focus = SceneKit.Go("FocusVolume").AddComponent<Volume>();
            SceneKit.Add<PlayerInstaller>(player,
                "_playerView", view,
                "_playerConfig", "Configs/PlayerConfig",
                "_detectorConfig", "Configs/MetalDetectorConfig",
                "_shovelConfig", "Configs/ShovelConfig",
                "_whistleSound", "Sound/SoundData_Whistle",
                "_cinemachineCamera", virtualCamera,
                "_focusVolume", focus);
            return player;
        }

        /// <summary>
        /// The gate stands at z = -12, 3 m north of the start, and is 2 m wide. Visitors spawn 15 m
        /// east at x = 45. The beach entrance at z = -6 is just short of the sand, and the water
        /// points lie within z = 6..26. The six relax spots run from x = 12 to 52 in 8 m steps at z
        /// = -1 or -2, inside the sand band.
        /// </summary>
        private static CheckpointView BuildGate()
        {
            var gate = Solid("Gate", new Vector3(30f, 1f, -12f), new Vector3(2f, 2f, 1f));
            return SceneKit.Add<CheckpointView>(gate,
                "_spawnPoint", Point("SpawnPoint", 45f, -12f),
                "_waitingPoint", Point("WaitingPoint", 32.5f, -11f),
                "_beachEntrancePoint", Point("BeachEntrancePoint", 30f, -6f),
                "_rejectExitPoint", Point("RejectExitPoint", 45f, -22f),
                "_waterPoint", Point("WaterPoint", 30f, 16f),
                "_waterPoints", new[] { Point("WaterPoint1", 20f, 14f), Point("WaterPoint2", 30f, 18f), Point("WaterPoint3", 40f, 14f) },
                "_beachRelaxSpots", new[] { Point("RelaxSpot1", 12f, -1f), Point("RelaxSpot2", 20f, -2f), Point("RelaxSpot3", 28f, -1f), Point("RelaxSpot4", 36f, -2f), Point("RelaxSpot5", 44f, -1f), Point("RelaxSpot6", 52f, -2f) });
        }

        /// <summary>
        /// Each point is a root transform on the ground plane (y = 0), with only x and z given.
        /// </summary>
        private static Transform Point(string name, float x, float z)
        {
            return SceneKit.Go(name, null, new Vector3(x, 0f, z)).transform;
        }

        /// <summary>
        /// The group stands at (30, 0, -4), just south of the sand band's z = -3.5 edge. The
        /// umbrellas sit at its origin and the loungers 4 m east, and both are passed in one array.
        /// </summary>
        private static BeachAmenityView BuildAmenities()
        {
            var amenities = SceneKit.Go("Amenities", null, new Vector3(30f, 0f, -4f));
            var umbrella = SceneKit.Go("Umbrellas", amenities.transform);
            umbrella.AddComponent<MeshRenderer>();
            var loungers = SceneKit.Go("SunLoungers", amenities.transform, new Vector3(4f, 0f, 0f));
            loungers.AddComponent<MeshRenderer>();
            return SceneKit.Add<BeachAmenityView>(amenities, "_amenityObjects", new[] { umbrella, loungers });
        }

        /// <summary>
        /// The prefabs the configs name by path: loot item, dig spots, visitor and towel.
        /// </summary>
        public static void RegisterPrefabs()
        {
            // The loot prefab keeps its collider and Rigidbody on the root and puts the mesh on a
            // child Visual, which is handed over as _visualRoot.
            var loot = Engine.CreatePrefab("PF_LootItem");
            loot.layer = Layer("Interactable");
            SceneKit.Add<BoxCollider>(loot);
            SceneKit.Add<Rigidbody>(loot);
            var visual = SceneKit.Go("Visual", loot.transform);
            SceneKit.Add<LootItemView>(loot, "_visualRoot", visual.transform,
                "_meshFilter", visual.AddComponent<MeshFilter>(), "_meshRenderer", visual.AddComponent<MeshRenderer>());
            Engine.RegisterPrefab("Prefabs/LootItem", loot);

            // The two dig spot prefabs differ only in whether a visible Mound child is added.
            Engine.RegisterPrefab("Prefabs/DigSpotMound", DigSpotPrefab("PF_DigSpotMound", true));
            Engine.RegisterPrefab("Prefabs/DigSpotHidden", DigSpotPrefab("PF_DigSpotHidden", false));

            // The towel is built before the visitor because the visitor's brain takes this
            // BeachTowelView as _towelPrefab.
            var towel = Engine.CreatePrefab("PF_BeachTowel");
            towel.AddComponent<MeshFilter>();
            towel.AddComponent<MeshRenderer>();
            var towelView = SceneKit.Add<BeachTowelView>(towel);
            Engine.RegisterPrefab("Prefabs/BeachTowel", towel);

            // The visitor's capsule has the same 1.8 m height, 0.9 m centre and 0.4 m radius as
            // the player's.
            var visitor = Engine.CreatePrefab("PF_Visitor");
            visitor.layer = Layer("Visitor");
            var body = SceneKit.Add<CapsuleCollider>(visitor);
            body.center = new Vector3(0f, 0.9f, 0f);
            body.height = 1.8f;
            body.radius = 0.4f;
            // The agent walks the visitor, so its body is a trigger: hazards on the sand reach it.
            body.isTrigger = true;
            // A NavMeshAgent moves the visitor, not a Rigidbody. The bubble sits 2.2 m up, 0.4 m
            // above the top of the capsule.
            SceneKit.Add<NavMeshAgent>(visitor);
            visitor.AddComponent<MeshRenderer>();
            SceneKit.Add<VisitorVisualController>(visitor);
            SceneKit.Add<VisitorBubbleWidget>(SceneKit.Go("Bubble", visitor.transform, new Vector3(0f, 2.2f, 0f)));
            SceneKit.Add<VisitorBrain>(visitor,
                "_config", "Visitors/VisitorConfig_Standard",
                "_dialogues", "Visitors/VisitorDialogues",
                "_towelPrefab", towelView);
            Engine.RegisterPrefab("Prefabs/Visitor", visitor);
        }

        /// <summary>
        /// A dig spot is a trigger box on the Interactable layer, 0.8 m across and 0.4 m tall,
        /// centred on the spot's origin. The mound variant adds a visible child, and both get the
        /// same three sound paths.
        /// </summary>
        private static GameObject DigSpotPrefab(string name, bool isMound)
        {
            var spot = Engine.CreatePrefab(name);
            spot.layer = Layer("Interactable");
            var trigger = SceneKit.Add<BoxCollider>(spot);
            trigger.isTrigger = true;
            trigger.size = new Vector3(0.8f, 0.4f, 0.8f);
            if (isMound)
                SceneKit.Go("Mound", spot.transform).AddComponent<MeshRenderer>();
            SceneKit.Add<DigSpot>(spot,
                "_digSuccessSound", "Sound/SoundData_Dig",
                "_digFailSound", "Sound/SoundData_DigFail",
                "_probeSound", "Sound/SoundData_Probe");
            return spot;
        }
    }
}
