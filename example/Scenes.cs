// The host's part: builds the content of the scenes that Unity would load from its scene files.
// Art is a blank placeholder (empty sprites, silent clips, animator states with lengths).
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the three scenes' objects in code: Register makes the shared prefabs and the event once,
/// and the builders it registers wire every component's fields to them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Length in seconds of the silent song clip; at 2 units a second the last obstacle, at x 80,
    /// is due at 40 s.
    /// </summary>
    public const float SongLength = 48f;

    /// <summary>
    /// One EventSO is created per Register and handed to GameManager and to every level object, so
    /// all of them hold the same instance; each level build also reuses the prefabs kept here.
    /// </summary>
    static EventSO gameEvent;
    static GameObject perfectPrefab, greatPrefab, hitFXPrefab, hitParticle, getPrefab, minePrefab, afterimagePrefab;

    /// <summary>
    /// Registers "Init" (the first scene, with InitializeScene), "Persistent" and "Level_01".
    /// </summary>
    public static void Register(bool autoMode)
    {
        gameEvent = ScriptableObject.CreateInstance<EventSO>();
        perfectPrefab = TextPrefab("Perfect");
        greatPrefab = TextPrefab("Great");
        getPrefab = TextPrefab("Get");
        hitFXPrefab = Engine.Prefab("HitFX");
        Sprite(hitFXPrefab);
        Anim(hitFXPrefab, ("Hit", 0.3f));
        hitFXPrefab.AddComponent<HitFX>();
        hitParticle = Engine.Prefab("HitParticle");
        minePrefab = Engine.Prefab("MineParticle");
        afterimagePrefab = Engine.Prefab("Afterimage");
        Sprite(afterimagePrefab);
        afterimagePrefab.AddComponent<Afterimage>();

        // Each scene is registered with a builder rather than with objects; the Persistent builder
        // captures autoMode for GameManager.
        Engine.RegisterScene("Init", () => new GameObject("InitializeScene").AddComponent<InitializeScene>());
        Engine.RegisterScene("Persistent", () => BuildPersistent(autoMode));
        Engine.RegisterScene("Level_01", BuildLevel);
    }

    static void BuildPersistent(bool autoMode)
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        // Show reads this factor back through the UIManager, which sits on the same object.
        canvas.AddComponent<CanvasScaler>().scaleFactor = 4;
        UIManager ui = canvas.AddComponent<UIManager>();
        ui.StartGameButtonClip = Clip("StartGameButton");
        ui.NormalButtonClip = Clip("NormalButton");
        ui.SwitchButtonClip = Clip("SwitchButton");
        ui.StartPanel = Child("StartPanel", canvas.transform);
        ui.SettingPanel = Child("SettingPanel", canvas.transform);
        // The sliders and the window size text sit under SettingPanel, so Show lists them only
        // while that panel is active.
        ui.BGMSlider = Child("BGMSlider", ui.SettingPanel.transform).AddComponent<Slider>();
        ui.SFXSlider = Child("SFXSlider", ui.SettingPanel.transform).AddComponent<Slider>();
        ui.ScreenAdjustPanel = Child("ScreenAdjustPanel", ui.SettingPanel.transform);
        ui.windowSizeText = Text("WindowSizeText", ui.ScreenAdjustPanel);
        ui.GamingPanel = Child("GamingPanel", canvas.transform);
        ui.ScoreText = Text("ScoreText", ui.GamingPanel);
        ui.PausePanel = Child("PausePanel", canvas.transform);
        ui.PlayPanel = Child("PlayPanel", canvas.transform);
        ui.EndPanel = Child("EndPanel", canvas.transform);
        ui.FinalScoreText = Text("FinalScoreText", ui.EndPanel);
        ui.ResetCountText = Text("ResetCountText", ui.EndPanel);
        // StartGame shows this mask and fades it.
        ui.BlackMask = Child("BlackMask", canvas.transform).AddComponent<Image>();

        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.gameEvent = gameEvent;
        gameManager.isAutoMode = autoMode;
        AudioManager audioManager = new GameObject("AudioManager").AddComponent<AudioManager>();
        // Both sources sit on the AudioManager's own object; only the music source gets a clip, 48
        // s long, and the game uses its play time as its clock.
        audioManager.BGMAudioSource = audioManager.gameObject.AddComponent<AudioSource>();
        audioManager.BGMAudioSource.clip = Clip("Level_01_Song", SongLength);
        audioManager.SFXAudioSource = audioManager.gameObject.AddComponent<AudioSource>();
        // Created in this order so InputManager records a press before the melody objects test it.
        new GameObject("InputManager").AddComponent<InputManager>();
        new GameObject("SceneLoaderManager").AddComponent<SceneLoaderManager>();
        new GameObject("MelodyManager").AddComponent<MelodyManager>();
        new GameObject("CheckPointManager").AddComponent<CheckPointManager>();

        // Three scrolling layers each for play and for the menu, the front one fastest: 0.1, 0.05
        // and 0.02 on x.
        BackgroundControl background = new GameObject("Background").AddComponent<BackgroundControl>();
        background.ForeMaterial = new Material("Fore");
        background.MidMaterial = new Material("Mid");
        background.BackMaterial = new Material("Back");
        background.foreSpeed = new Vector2(0.1f, 0);
        background.midSpeed = new Vector2(0.05f, 0);
        background.backSpeed = new Vector2(0.02f, 0);
        MainMenuBackground menuBackground = new GameObject("MainMenuBackground").AddComponent<MainMenuBackground>();
        menuBackground.ForeMaterial = new Material("MenuFore");
        menuBackground.MidMaterial = new Material("MenuMid");
        menuBackground.BackMaterial = new Material("MenuBack");
        menuBackground.foreSpeed = new Vector2(0.1f, 0);
        menuBackground.midSpeed = new Vector2(0.05f, 0);
        menuBackground.backSpeed = new Vector2(0.02f, 0);
    }

    /// <summary>
    /// Level_01. The map moves 2 units a second, so an object at x reaches the player at x / 2 seconds.
    /// Lanes: 0 at y 0, 1 at y -0.5 (the player's start), 2 at y -1.
    /// </summary>
    static void BuildLevel()
    {
        GameObject player = new GameObject("Player");
        // Starts on lane 1 (y -0.5); PlayerControl derives its lane and sorting layer from this y.
        player.transform.position = new Vector3(0, -0.5f, 0);
        GameObject body = Child("Body", player.transform);
        // The body child carries the tag, the collider and the animator, while the parent holds
        // only the lane position; PlayerControl's state machine takes its Animator from the body.
        body.tag = "Player";
        PlayerControl control = player.AddComponent<PlayerControl>();
        control.mainBodyRenderer = Sprite(body);
        Anim(body, ("Idle", 1f), ("Run", 0.5f), ("Attack", 0.3f), ("Interact1", 0.5f), ("Interact2", 0.4f));
        // A 0.3 by 0.4 box rising from the body's feet.
        Box<BoxCollider2D>(body, 0.3f, 0.4f);
        control.playerTransform = body.transform;
        control.AttackClip = Clip("Attack");
        control.afterimagePrefab = afterimagePrefab;

        // Objects are placed at map x: at 2 units a second, x 6 is due at 3 s and the checkpoint
        // at x 36 at 18 s.
        Transform map = new GameObject("Map").AddComponent<MapControl>().transform;
        // The y gives the lane: 0 is lane 0, -0.5 is lane 1 and -1 is lane 2.
        DaShaChun(map, 6, -0.5f);
        WeiMianShiJie(map, 12, -0.5f);
        CrackStone(map, 18, -0.5f);
        StarSound(map, 24, 0);
        GhostFireGroup(map, 30, 0);
        CheckPoint(map, 36);
        Spike(map, 42, 0);
        TuDouDiLei(map, 48, 0);
        DaShaChun(map, 54, -0.5f);
        Spike(map, 60, -0.5f);
        WeiMianShiJie(map, 66, -1);
        TuDouDiLei(map, 72, -1);
        CrackStone(map, 80, -1);
        // At x 100 it reaches the player at 50 s, after the 48 s song has ended.
        Child("MoveDecoration", map, 100, 1).AddComponent<MoveDecoration>().gameEvent = gameEvent;
    }

    /// <summary>
    /// An enemy with an animated body child and a separate shadow child; its judgement text, hit
    /// effect and particle prefabs are the shared ones.
    /// </summary>
    static void DaShaChun(Transform map, float x, float y)
    {
        GameObject root = Child("DaShaChun", map, x, y);
        DaShaChun enemy = root.AddComponent<DaShaChun>();
        enemy.gameEvent = gameEvent;
        enemy.TriggerClip = Clip("DaShaChun_Hit");
        GameObject body = Child("Body", root.transform);
        enemy.mainBodyRenderer = Sprite(body);
        enemy.mainBodyAnimator = Anim(body, ("Idle", 1f), ("Trigger", 0.5f));
        enemy.shadowRenderer = Sprite(Child("Shadow", root.transform));
        enemy.PerfectPrefab = perfectPrefab;
        enemy.GreatPrefab = greatPrefab;
        enemy.HitFXPrefab = hitFXPrefab;
        enemy.HitParticle = hitParticle;
    }

    /// <summary>
    /// Built like DaShaChun, but its body has no Animator.
    /// </summary>
    static void WeiMianShiJie(Transform map, float x, float y)
    {
        GameObject root = Child("WeiMianShiJie", map, x, y);
        WeiMianShiJie enemy = root.AddComponent<WeiMianShiJie>();
        enemy.gameEvent = gameEvent;
        enemy.TriggerClip = Clip("WeiMianShiJie_Hit");
        enemy.mainBodyRenderer = Sprite(Child("Body", root.transform));
        enemy.shadowRenderer = Sprite(Child("Shadow", root.transform));
        enemy.PerfectPrefab = perfectPrefab;
        enemy.GreatPrefab = greatPrefab;
        enemy.HitFXPrefab = hitFXPrefab;
        enemy.HitParticle = hitParticle;
    }

    /// <summary>
    /// The stone's renderer and animator sit on the root itself, not on a child.
    /// </summary>
    static void CrackStone(Transform map, float x, float y)
    {
        GameObject root = Child("CrackStone", map, x, y);
        CrackStone stone = root.AddComponent<CrackStone>();
        stone.gameEvent = gameEvent;
        stone.TriggerClip = Clip("CrackStone_Break");
        stone.mainBodyRenderer = Sprite(root);
        stone.mainAnimator = Anim(root, ("Idle", 1f), ("Break", 0.5f));
    }

    static void StarSound(Transform map, float x, float y)
    {
        GameObject root = Child("StarSound", map, x, y);
        StarSound star = root.AddComponent<StarSound>();
        star.gameEvent = gameEvent;
        star.TriggerClip = Clip("StarSound");
        star.mainBodyRenderer = Sprite(Child("Body", root.transform));
        star.shadowRenderer = Sprite(Child("Shadow", root.transform));
        star.getPrefab = getPrefab;
    }

    static void GhostFireGroup(Transform map, float x, float y)
    {
        GameObject root = Child("GhostFireGroup", map, x, y);
        GhostFireGroup group = root.AddComponent<GhostFireGroup>();
        group.gameEvent = gameEvent;
        group.ghostFireClip = Clip("GhostFire");
        group.signBodyRenderer = Sprite(Child("Sign", root.transform));
        // The fires are 0.25 apart, so 0.125 s apart at 2 units a second; in a group at x 30 they
        // stand at 30.45, 30.7, 30.95 and 31.2.
        group.ghostFires = new GameObject[4];
        for (int i = 0; i < group.ghostFires.Length; i++)
        {
            // Each fire stands 0.45 ahead of its due point, so it is collected before it touches
            // the player; one left uncollected runs into the player.
            GameObject fire = Child("GhostFire", root.transform, 0.45f + i * 0.25f, 0);
            Sprite(fire);
            Box<CapsuleCollider2D>(fire, 0.2f, 0.2f);
            fire.AddComponent<GhostFire>();
            group.ghostFires[i] = fire;
        }
    }

    /// <summary>
    /// The checkpoint always stands on lane 0, and its second picture starts hidden.
    /// </summary>
    static void CheckPoint(Transform map, float x)
    {
        GameObject root = Child("CheckPoint", map, x, 0);
        Anim(root, ("Idle", 1f), ("Open", 0.5f));
        GameObject vicePic = Child("VicePic", root.transform);
        Sprite(vicePic);
        vicePic.SetActive(false);
        root.AddComponent<CheckPoint>().vicePic = vicePic;
    }

    static void Spike(Transform map, float x, float y)
    {
        GameObject root = Child("Spike", map, x, y);
        Sprite(root);
        Box<PolygonCollider2D>(root, 0.4f, 0.3f);
        root.AddComponent<Spike>().gameEvent = gameEvent;
    }

    static void TuDouDiLei(Transform map, float x, float y)
    {
        GameObject root = Child("TuDouDiLei", map, x, y);
        Sprite(root);
        Anim(root, ("Idle", 1f), ("Trigger", 0.5f));
        Box<PolygonCollider2D>(root, 0.4f, 0.3f);
        TuDouDiLei mine = root.AddComponent<TuDouDiLei>();
        mine.gameEvent = gameEvent;
        mine.triggerClip = Clip("TuDouDiLei_Bloom");
        // All four particle slots take the same prefab.
        mine.particle1 = mine.particle2 = mine.particle3 = mine.particle4 = minePrefab;
    }

    /// <summary>
    /// Sets a local position, so an object made under the map moves with the map.
    /// </summary>
    static GameObject Child(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        child.transform.localPosition = new Vector3(x, y, 0);
        return child;
    }

    /// <summary>
    /// A judgement text prefab: a sprite plus TextFX.
    /// </summary>
    static GameObject TextPrefab(string name)
    {
        GameObject prefab = Engine.Prefab(name);
        Sprite(prefab);
        prefab.AddComponent<TextFX>();
        return prefab;
    }

    /// <summary>
    /// Each renderer gets a fresh blank sprite.
    /// </summary>
    static SpriteRenderer Sprite(GameObject target)
    {
        SpriteRenderer spriteRenderer = target.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = new Sprite();
        return spriteRenderer;
    }

    static Text Text(string name, GameObject panel)
    {
        return Child(name, panel.transform).AddComponent<Text>();
    }

    static Animator Anim(GameObject target, params (string name, float length)[] states)
    {
        Animator animator = target.AddComponent<Animator>();
        foreach (var state in states)
        {
            animator.AddState(state.name, state.length);
        }
        return animator;
    }

    // A box standing on the object's feet: width by height, its bottom at the object's y.
    static void Box<T>(GameObject target, float width, float height) where T : Collider2D
    {
        T box = target.AddComponent<T>();
        box.size = new Vector2(width, height);
        // The offset lifts the centre by half the height, so a box 0.4 high spans y 0 to 0.4 above
        // the object.
        box.offset = new Vector2(0, height / 2);
    }

    static AudioClip Clip(string name, float seconds = 0.2f)
    {
        // A mono clip at 44100 Hz: the 0.2 s default holds 8820 samples and the 48 s song holds
        // 2,116,800.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
