/*
 * Drives one beach visitor through a per-frame state machine. Initialize stores the towel, water
 * and exit spots, builds the navigator, mood, violation and litter helpers, then starts the walk
 * in. Update dispatches on _currentState to walk in, relax, swim, drown or leave. Relaxing is
 * where litter spawning, behaviour rolls and patience loss happen: a behaviour roll returning true
 * sends the visitor swimming, and patience running out causes a rage quit. Interact,
 * ReactToWhistle, TakeInjury and OnBelongingTaken change state from outside, most ending in
 * LeaveBeach. Reaching the exit or drowning calls SetActive(false), whose OnDisable unregisters
 * the visitor and despawns its towel.
 */
using R3;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;
using Zenject;
using BeachChaos.Gameplay.Rules;
using BeachChaos.Gameplay.Audit;
using BeachChaos.Services.Audio;
using BeachChaos.Gameplay.Visitors.UI;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Digging;
using BeachChaos.Gameplay.Interaction;

namespace BeachChaos.Gameplay.Visitors
{
    /// <summary>
    /// Awake falls back to GetComponent for both the agent and the collider, and the collider is
    /// also used for hazard triggers and IgnoreCollisionWith.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(Collider))]
    public class VisitorBrain : MonoBehaviour, IInteractable
    {
        [Header("Components")]
        [SerializeField] private NavMeshAgent _navAgent;
        [SerializeField] private VisitorBubbleWidget _bubbleWidget;
        [SerializeField] private Renderer _capsuleRenderer;
        [SerializeField] private Collider _collider;
        [SerializeField] private VisitorVisualController _visualController;

        [Header("Config")]
        [SerializeField] private VisitorConfigSO _config;
        [SerializeField] private VisitorDialoguesSO _dialogues;

        [Header("Towel Settings")]
        [SerializeField] private BeachTowelView _towelPrefab;
        /// <summary>
        /// One mesh is picked at random per towel; a null or empty array passes a null mesh to the
        /// towel.
        /// </summary>
        [SerializeField] private Mesh[] _towelMeshes;
        [SerializeField] private Material _towelMaterial;

        [Header("Audio")]
        [SerializeField] private SoundData _grumbleSound;
        [SerializeField] private SoundData _huhSound;

        /// <summary>
        /// Filled by Construct; the loot spawner and dig spot service are optional and may stay
        /// null, and the towel item placement checks the loot spawner before use.
        /// </summary>
        private IBeachRegulationService _regulationService;
        private IBeachAuditService _auditService;
        private IAudioService _audioService;
        private IVisitorRegistry _visitorRegistry;
        private IPlayerRegistry _playerRegistry;
        private ILootSpawnerService _lootSpawnerService;
        private IDigSpotService _digSpotService;

        // Helper compositions
        private VisitorNavigator _navigator;
        /// <summary>
        /// Built only in Initialize, so they are null before it runs; the Update state methods call
        /// _navigator without a null check, so Initialize has to run first.
        /// </summary>
        private VisitorMoodController _mood;
        private VisitorViolationHandler _violations;
        private VisitorLitterSpawner _litterSpawner;

        // State machine
        private VisitorState _currentState;
        
        // Targets
        private Vector3 _targetSpot;
        /// <summary>
        /// _targetSpot is the towel spot used for arrival and for returning after a swim,
        /// _waterSpot the centre of the swim area, and _exitSpot the LeaveBeach destination.
        /// </summary>
        private Vector3 _waterSpot;
        private Vector3 _exitSpot;
        /// <summary>
        /// At most one towel at a time: SpawnTowelAndBelonging returns early while this is set, and
        /// LeaveBeach and OnDisable despawn it and clear the reference.
        /// </summary>
        private BeachTowelView _currentTowel;
        
        // Timers
        private float _spawnTimer;
        /// <summary>
        /// Seconds until the next litter spawn: Initialize draws 3–5, arrival redraws 4–8, and each
        /// later spawn redraws 10–16.
        /// </summary>
        private float _nextSpawnInterval = 10f;
        private float _behaviorTimer;
        /// <summary>
        /// Seconds since drowning began; reaching 22 despawns the visitor as drowned.
        /// </summary>
        private float _drowningTimer;
        private float _walkThoughtTimer;
        /// <summary>
        /// Walk chatter gap while entering: the first line comes after 5–9 s from Initialize, later
        /// ones after 6–11 s.
        /// </summary>
        private float _nextWalkThoughtInterval = 6f;
        /// <summary>
        /// Latches on the first injury so repeated hazard contacts register only one injury.
        /// </summary>
        private bool _isInjured = false;

        // Properties for interaction system checks
        public VisitorState CurrentState => _currentState;
        public VisitorConfigSO Config => _config;
        public Collider Collider => _collider;
        
        /// <summary>
        /// Filled only while the violation handler reports a broken rule, inserting its name and
        /// the configured fine, or 25 without a config; empty otherwise.
        /// </summary>
        public string PromptText => _violations != null && _violations.IsViolatingRule(out var ruleName) ? $"[E] Оштрафовать за {ruleName} ({(_config != null ? _config.FineAmount : 25)}$)" : string.Empty;
        /// <summary>
        /// Fining is offered only to a current violator who is not leaving, drowning or injured.
        /// </summary>
        public bool IsPromptAvailable => _violations != null && _violations.IsViolatingRule(out _) && _currentState != VisitorState.Leaving && _currentState != VisitorState.Drowning && _currentState != VisitorState.Injured;

        /// <summary>
        /// Zenject calls this with bound services; the two optional parameters stay null when
        /// nothing is bound.
        /// </summary>
        [Inject]
        public void Construct(IBeachRegulationService regulationService, IBeachAuditService auditService, IAudioService audioService, IVisitorRegistry visitorRegistry, IPlayerRegistry playerRegistry, [InjectOptional] ILootSpawnerService lootSpawnerService, [InjectOptional] IDigSpotService digSpotService = null)
        {
            _regulationService = regulationService;
            _auditService = auditService;
            _audioService = audioService;
            _visitorRegistry = visitorRegistry;
            _playerRegistry = playerRegistry;
            _lootSpawnerService = lootSpawnerService;
            _digSpotService = digSpotService;
        }

        private void Awake()
        {
            if (_navAgent == null) _navAgent = GetComponent<NavMeshAgent>();
            if (_bubbleWidget == null) _bubbleWidget = GetComponentInChildren<VisitorBubbleWidget>();
            if (_capsuleRenderer == null) _capsuleRenderer = GetComponentInChildren<Renderer>();
            if (_collider == null) _collider = GetComponent<Collider>();
            if (_visualController == null) _visualController = GetComponent<VisitorVisualController>();
            // Searches children only when the visitor's own object has no visual controller.
            if (_visualController == null) _visualController = GetComponentInChildren<VisitorVisualController>();

            // Default sounds from Resources
            if (_grumbleSound == null)
                _grumbleSound = Resources.Load<SoundData>("Sound/SoundData_VisitorGrumble");
            // A missing Resources asset leaves the field null, and each grumble play checks for
            // that before calling the audio service.
            if (_huhSound == null)
                _huhSound = Resources.Load<SoundData>("Sound/SoundData_VisitorHuh");
        }

        /// <summary>
        /// Re-fetches the collider in case it is still unset, and skips silently if either collider
        /// is null.
        /// </summary>
        public void IgnoreCollisionWith(Collider otherCollider)
        {
            if (_collider == null) _collider = GetComponent<Collider>();
            if (_collider != null && otherCollider != null)
            {
                Physics.IgnoreCollision(_collider, otherCollider, true);
            }
        }

        /// <summary>
        /// Paired with Unregister in OnDisable; the null-conditional skips registration while no
        /// registry has been injected.
        /// </summary>
        private void OnEnable()
        {
            _visitorRegistry?.Register(this);
            // Tried here and again in Start, so a player registered between enable and Start is
            // still picked up.
            UpdateBubbleCamera();
        }

        private void Start()
        {
            UpdateBubbleCamera();
        }

        private void UpdateBubbleCamera()
        {
            // Any null along the player, view or camera root chain leaves the bubble camera
            // unchanged.
            var player = _playerRegistry?.CurrentPlayer.CurrentValue;
            if (player?.View?.CameraRoot != null && _bubbleWidget != null)
            {
                _bubbleWidget.SetCameraTransform(player.View.CameraRoot);
            }
        }

        private void OnDisable()
        {
            _visitorRegistry?.Unregister(this);

            // OnDisable also runs when drowning or exit arrival calls SetActive(false), so the
            // towel is removed on those despawn paths too.
            if (_currentTowel != null)
            {
                _currentTowel.DespawnTowel();
                _currentTowel = null;
            }
        }

        /// <summary>
        /// Sets up the visitor and starts the walk to the towel spot. Without a config, patience,
        /// speed, stopping distance and colour are not set here.
        /// </summary>
        public void Initialize(VisitorConfigSO config, Vector3 targetSpot, Vector3 waterSpot, Vector3 exitSpot)
        {
            _config = config;
            _targetSpot = targetSpot;
            _waterSpot = waterSpot;
            _exitSpot = exitSpot;

            _navigator = new VisitorNavigator(_navAgent);
            _mood = new VisitorMoodController(_playerRegistry);
            _violations = new VisitorViolationHandler(_regulationService);
            _litterSpawner = new VisitorLitterSpawner(_lootSpawnerService, _digSpotService, _visitorRegistry, _playerRegistry);

            if (_config != null)
            {
                _mood.Reset(_config.MaxPatience);
                _navigator.SetSpeed(_config.MoveSpeed);
                _navigator.SetStoppingDistance(_config.StoppingDistance);

                if (_capsuleRenderer != null)
                {
                    // Renderer.material gives this renderer its own material instance, so the tint
                    // does not change other visitors sharing the material.
                    _capsuleRenderer.material.color = _config.CapsuleColor;
                }
            }

            // Add small randomness to avoid standing line at NavMesh block entrance door
            if (_navAgent != null)
            {
                // Assign random priority between 30 and 70 so visitors bump into each other elegantly and dodge
                _navAgent.avoidancePriority = Random.Range(30, 70);
                // The integer Random.Range above excludes its upper bound, so priorities fall in
                // 30–69; agents with lower values are yielded to by the others.
                _navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
            }

            // Init visuals & walking anim
            if (_visualController != null && _config != null)
            {
                _visualController.InitializeVisual(_config.Archetype);
                _visualController.SetWalking(true);
            }

            _spawnTimer = 0f;
            _nextSpawnInterval = Random.Range(3f, 5f);
            _behaviorTimer = 0f;
            _drowningTimer = 0f;
            _walkThoughtTimer = 0f;
            _nextWalkThoughtInterval = Random.Range(5f, 9f);
            _isInjured = false;
            // The state is set before MoveTo, so the first Update already runs UpdateEntering
            // toward the towel spot.
            _currentState = VisitorState.Entering;
            _navigator.MoveTo(_targetSpot);
        }

        /// <summary>
        /// Injured shares the Leaving update, and Despawned has no case, so a despawned visitor
        /// does nothing until Initialize sets a new state.
        /// </summary>
        private void Update()
        {
            switch (_currentState)
            {
                case VisitorState.Entering:
                    UpdateEntering();
                    break;
                case VisitorState.Relaxing:
                    UpdateRelaxing();
                    break;
                case VisitorState.Swimming:
                    UpdateSwimming();
                    break;
                case VisitorState.Drowning:
                    UpdateDrowning();
                    break;
                case VisitorState.Injured:
                    UpdateLeaving();
                    break;
                case VisitorState.Leaving:
                    UpdateLeaving();
                    break;
            }
        }

        /// <summary>
        /// Chatters while walking in; on arrival it switches to Relaxing, plays an arrived line,
        /// restarts litter timing and lays the towel.
        /// </summary>
        private void UpdateEntering()
        {
            _walkThoughtTimer += Time.deltaTime;
            if (_walkThoughtTimer >= _nextWalkThoughtInterval)
            {
                _walkThoughtTimer = 0f;
                _nextWalkThoughtInterval = Random.Range(6f, 11f);
                ShowDialogue(_dialogues?.WalkingLines, 2.5f);
            }

            if (_navigator.HasReachedDestination())
            {
                _currentState = VisitorState.Relaxing;
                _visualController?.SetWalking(false);
                ApplyRelaxingAnimation();

                ShowDialogue(_dialogues?.ArrivedLines, 2.5f);

                // При прибытии сразу решаем: начнет ли выбрасывать предметы в первые секунды или ждать
                _spawnTimer = 0f;
                // _spawnTimer only advances in UpdateRelaxing, so this draw always replaces the
                // 3–5 s interval set in Initialize.
                _nextSpawnInterval = Random.Range(4f, 8f);

                // Spawn towel with a belonging on it
                SpawnTowelAndBelonging();
            }
            else
            {
                _visualController?.SetWalking(true);
            }
        }

        /// <summary>
        /// Chooses the resting pose by archetype. PartyAnimal dances only while the violation
        /// handler reports music, and sits otherwise; a missing config counts as Standard and sits.
        /// </summary>
        private void ApplyRelaxingAnimation()
        {
            if (_visualController == null) return;

            var archetype = _config != null ? _config.Archetype : VisitorArchetype.Standard;
            switch (archetype)
            {
                case VisitorArchetype.PartyAnimal:
                    if (_violations != null && _violations.IsPlayingMusic)
                    {
                        _visualController.SetActionState(VisitorActionAnim.Dancing);
                    }
                    else
                    {
                        _visualController.SetActionState(VisitorActionAnim.Sitting);
                    }
                    break;
                case VisitorArchetype.Slob:
                    _visualController.SetActionState(VisitorActionAnim.Laying);
                    break;
                case VisitorArchetype.VIP:
                    _visualController.SetActionState(VisitorActionAnim.DwarfIdle);
                    break;
                default:
                    _visualController.SetActionState(VisitorActionAnim.Sitting);
                    break;
            }
        }

        private void SpawnTowelAndBelonging()
        {
            if (_currentTowel != null) return;

            Vector3 spawnPos = transform.position;

            // Sample height from terrain or nav surface to avoid spawning under the sand
            if (Terrain.activeTerrain != null)
            {
                // Add a tiny clearance (0.02f) so it sits flush on the sand surface
                spawnPos.y = Terrain.activeTerrain.SampleHeight(spawnPos) + Terrain.activeTerrain.transform.position.y + 0.02f;
            }

            // Deploy flat
            Quaternion flatRot = Quaternion.Euler(0f, transform.eulerAngles.y + 90f, 0f);

            // The towel lies rotated 90° about Y from the visitor's facing. The prefab is used
            // when set; otherwise a bare object with a mesh filter and renderer hosts a new
            // BeachTowelView.
            if (_towelPrefab != null)
            {
                _currentTowel = Instantiate(_towelPrefab, spawnPos, flatRot);
            }
            else
            {
                GameObject towelGo = new GameObject("BeachTowel");
                towelGo.transform.position = spawnPos;
                towelGo.transform.rotation = flatRot;
                towelGo.AddComponent<MeshFilter>();
                towelGo.AddComponent<MeshRenderer>();
                _currentTowel = towelGo.AddComponent<BeachTowelView>();
            }

            // The integer Random.Range excludes the array length, so the index is always 0 to
            // Length − 1.
            Mesh selectedTowelMesh = (_towelMeshes != null && _towelMeshes.Length > 0)
                ? _towelMeshes[Random.Range(0, _towelMeshes.Length)]
                : null;

            _currentTowel.Initialize(this, selectedTowelMesh, _towelMaterial);

            // Assign a random potential trash item
            if (_config != null && _config.PotentialTrash != null && _config.PotentialTrash.Length > 0 && _lootSpawnerService != null)
            {
                // Skipped when there is no loot spawner or no trash list, so such towels carry no
                // item.
                var randomTrash = _config.PotentialTrash[Random.Range(0, _config.PotentialTrash.Length)];
                _currentTowel.PlaceItem(randomTrash, _lootSpawnerService);
            }
        }

        /// <summary>
        /// Only a relaxing visitor reacts: a stolen belonging costs 35 patience and shows a
        /// complaint line, and other states ignore it.
        /// </summary>
        public void OnBelongingTaken(BeachTowelView towel)
        {
            if (_currentState == VisitorState.Relaxing)
            {
                ShowDialogue(_dialogues?.TowelStolenLines, 3.0f);
                _mood?.ReducePatience(35f); // Moderate frustration when stolen
            }
        }

        /// <summary>
        /// Each frame it ticks the litter timer, rolls behaviours, updates the pose and drains
        /// patience, in that order. A swim start returns early.
        /// </summary>
        private void UpdateRelaxing()
        {
            float deltaTime = Time.deltaTime;
            _spawnTimer += deltaTime;

            if (_spawnTimer >= _nextSpawnInterval)
            {
                _spawnTimer = 0f;
                _nextSpawnInterval = Random.Range(10f, 16f);
                _litterSpawner?.PerformRelaxingSpawn(_config != null ? _config.Archetype : VisitorArchetype.Standard, transform, _collider, _config, _dialogues, _bubbleWidget);
            }

            _behaviorTimer += deltaTime;
            // A fresh threshold in 6–12 is drawn every frame, so the roll fires on the first frame
            // whose draw is at or below the accumulated time.
            float behaviorThreshold = Random.Range(6f, 12f);
            if (_behaviorTimer >= behaviorThreshold)
            {
                _behaviorTimer = 0f;

                // Comparing with true treats a missing handler as no swim.
                if (_violations?.TickBehaviors(_config, _dialogues, _bubbleWidget) == true)
                {
                    // Activated swimming violation!
                    _currentState = VisitorState.Swimming;
                    _visualController?.SetWalking(true);
                    _visualController?.SetActionState(VisitorActionAnim.Idle);
                    // Returning here skips the pose and patience checks on the frame swimming
                    // starts.
                    _navigator.MoveTo(GetDispersedWaterSpot());
                    return;
                }
                else if (_violations != null && _violations.IsPlayingMusic)
                {
                    // Keep dancing while still playing music
                    if (_visualController != null)
                        _visualController.SetActionState(VisitorActionAnim.Dancing);
                }
            }

            // Stop walking animation if we are at the spot
            if (_navigator.HasReachedDestination())
            {
                // This runs every frame at the spot, so the pose is reapplied continuously and a
                // PartyAnimal switches between dancing and sitting as music starts or stops.
                _visualController?.SetWalking(false);

                ApplyRelaxingAnimation();
            }
            else
            {
                _visualController?.SetWalking(true);
            }

            if (_mood?.TickPatience(transform, _config, deltaTime) == true)
            {
                // A true result from TickPatience means patience ran out; the rage quit is
                // recorded before LeaveBeach.
                _auditService?.RegisterRageQuit();
                ShowDialogue(_dialogues?.RageQuitLines, 3.0f);
                LeaveBeach();
            }
        }

        /// <summary>
        /// Offsets the water spot by up to 3.5 units on the ground plane so swimmers spread out,
        /// and snaps the result to the NavMesh within 5 units. If no NavMesh point is found, it
        /// falls back to the exact water spot.
        /// </summary>
        private Vector3 GetDispersedWaterSpot()
        {
            Vector2 randomOffset = Random.insideUnitCircle * 3.5f;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(_waterSpot + new Vector3(randomOffset.x, 0, randomOffset.y), out hit, 5.0f, NavMesh.AllAreas))
            {
                return hit.position;
            }
            return _waterSpot;
        }

        /// <summary>
        /// Water time counts only after arrival, starting from the _behaviorTimer zeroed just
        /// before swimming began. After 10 s, one roll against DrowningRisk decides the outcome:
        /// with 0.15, Random.value falls below it about 15% of the time and drowning starts.
        /// Otherwise the visitor walks back to the towel in Relaxing, and without a config it never
        /// drowns.
        /// </summary>
        private void UpdateSwimming()
        {
            if (_navigator.HasReachedDestination())
            {
                _visualController?.SetWalking(false);
                _visualController?.SetActionState(VisitorActionAnim.Idle);
                _behaviorTimer += Time.deltaTime;

                if (_behaviorTimer >= 10f)
                {
                    _behaviorTimer = 0f;
                    // Roll for drowning risk when spending enough time in the water
                    if (_config != null && Random.value < _config.DrowningRisk)
                    {
                        StartDrowning();
                    }
                    else
                    {
                        // Exit water to dry off on the towel
                        if (_violations != null) _violations.IsSwimming = false;
                        _currentState = VisitorState.Relaxing;
                        _visualController?.SetWalking(true);
                        _visualController?.SetActionState(VisitorActionAnim.Idle);
                        _navigator.MoveTo(_targetSpot);
                        ShowDialogue(new[] { "Накупался! Пойду погреюсь на полотенце! ☀\uFE0F", "Водичка супер, пора позагорать!" }, 2.5f);
                    }
                }
            }
            else
            {
                _visualController?.SetWalking(true);
            }
        }

        /// <summary>
        /// Stops the agent and zeroes both timers, so the 3 s cry cadence and the 22 s limit in
        /// UpdateDrowning count from this moment.
        /// </summary>
        private void StartDrowning()
        {
            _currentState = VisitorState.Drowning;
            _drowningTimer = 0f;
            _behaviorTimer = 0f;
            _navigator.Stop();
            _visualController?.SetWalking(false);
            _visualController?.SetActionState(VisitorActionAnim.Sad); // Represents flailing/sinking in water
            ShowDialogue(_dialogues?.DrowningCryLines, 2.5f);
        }

        /// <summary>
        /// Repeats a cry line every 3 s; at 22 s it records the drowning, shows the drowned line
        /// and despawns the visitor.
        /// </summary>
        private void UpdateDrowning()
        {
            _drowningTimer += Time.deltaTime;
            _behaviorTimer += Time.deltaTime;

            // Help cry bubble every 3 seconds
            if (_behaviorTimer >= 3.0f)
            {
                _behaviorTimer = 0f;
                ShowDialogue(_dialogues?.DrowningCryLines, 2.5f);
            }

            // If not rescued within 22 seconds, drown and die
            if (_drowningTimer >= 22f)
            {
                _auditService?.RegisterDrowning();
                _bubbleWidget?.ShowReaction(null, _dialogues != null ? _dialogues.DrownedLine : "Буль-буль... 💀", 2.0f);
                // SetActive(false) triggers OnDisable, which unregisters the visitor and despawns
                // the towel.
                _currentState = VisitorState.Despawned;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shared by Leaving and Injured: reaching the exit despawns the visitor the same way
        /// drowning does.
        /// </summary>
        private void UpdateLeaving()
        {
            if (_navigator.HasReachedDestination())
            {
                _currentState = VisitorState.Despawned;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing unless a rule is broken. Otherwise it records the fine, shows the template
        /// with the amount inserted, plays a grumble, clears violations and sends the visitor off;
        /// a FineAmount of 40 puts 40 into the template's {0}.
        /// </summary>
        public void Interact()
        {
            if (_violations != null && _violations.IsViolatingRule(out _))
            {
                int fine = _config != null ? _config.FineAmount : 25;
                _auditService?.RegisterFine(fine);
                string bubbleReaction = _dialogues != null ? string.Format(_dialogues.FineTemplate, fine) : $"Ой, простите! Держите {fine}$!";
                _bubbleWidget?.ShowReaction(null, bubbleReaction, 2.5f);

                if (_grumbleSound != null && _audioService != null)
                    _audioService.PlaySfxAtPosition(_grumbleSound, transform.position, 1f);

                _violations.ClearViolations(); // No longer a violator
                LeaveBeach();
            }
        }

        /// <summary>
        /// A whistle rescues a drowning visitor at once and sends them to the exit, with no audit
        /// entry. In any other state it plays a grumble and leaves the reaction to the violation
        /// handler, given the current state.
        /// </summary>
        public void ReactToWhistle(Vector3 whistleSource)
        {
            // Spot drowning while whistling -> Rescue instantly
            if (_currentState == VisitorState.Drowning)
            {
                _currentState = VisitorState.Leaving; // Exit to shore
                _drowningTimer = 0f;
                _visualController?.SetWalking(true);
                _visualController?.SetActionState(VisitorActionAnim.Idle);

                ShowDialogue(_dialogues?.RescuedLines, 3.5f);
                LeaveBeach();
                return;
            }

            if (_grumbleSound != null && _audioService != null)
                _audioService.PlaySfxAtPosition(_grumbleSound, transform.position, 1f);

            _violations?.ReactToWhistle(_currentState, _dialogues, _bubbleWidget);
        }

        public void TakeInjury()
        {
            if (_isInjured) return;
            _isInjured = true;
            _currentState = VisitorState.Injured;
            _auditService?.RegisterInjury();
            ShowDialogue(_dialogues?.InjuryLines, 3.5f);

            // Injured crawling away
            _navigator.SetSpeed((_config != null ? _config.MoveSpeed : 3.0f) * 0.4f);
            _visualController?.SetWalking(true);
            _visualController?.SetActionState(VisitorActionAnim.Sad);

            // LeaveBeach sets the state to Leaving, which Update handles the same as Injured.
            LeaveBeach();
        }

        private void OnTriggerEnter(Collider other)
        {
            // The latch stops a second hazard contact from registering another injury.
            if (_isInjured) return;

            // Trigger collision impact if stepping on hazardous loot (glass/needle)
            if (other.TryGetComponent<LootItemView>(out var lootView) && lootView.Data != null && lootView.Data.Category == LootCategory.Hazard)
            {
                TakeInjury();
            }
        }

        /// <summary>
        /// Common exit for fines, rage quits, rescues and injuries; clearing the towel reference
        /// keeps repeat calls from despawning twice.
        /// </summary>
        public void LeaveBeach()
        {
            _currentState = VisitorState.Leaving;
            _visualController?.SetWalking(true);
            _visualController?.SetActionState(VisitorActionAnim.Idle);

            // Despawn belongings when this visitor packs up
            if (_currentTowel != null)
            {
                _currentTowel.DespawnTowel();
                _currentTowel = null;
            }

            _navigator.MoveTo(_exitSpot);
        }

        private void ShowDialogue(string[] lines, float duration)
        {
            if (lines == null || lines.Length == 0 || _bubbleWidget == null) return;
            // Null or empty line arrays and a missing bubble are skipped, so callers can pass
            // _dialogues?.Lines without their own checks.
            _bubbleWidget.ShowReaction(null, lines[Random.Range(0, lines.Length)], duration);
        }
    }
}
