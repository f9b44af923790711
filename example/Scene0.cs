// Scene 0 as the Unity scene would hold it: its objects, their values and the prefabs. The values
// are chosen so that each job shows within a few hundred frames of typed input.
using FishNet.Managing;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Load has to run before menu is read, since menu is set only inside Build.
/// </summary>
public static class Scene0
{
    /// <summary>
    /// Given as mapSize to every RepeatObject through Repeat: on the character, on the three buoys
    /// and on the three scene tokens.
    /// </summary>
    public const float MapSize = 4;
    public static MultiplayerMenu menu;

    public static void Load()
    {
        // Build is passed to SceneManager under index 0 rather than called here, so the objects
        // come from the load of that index.
        SceneManager.Register(0, Build);
        SceneManager.LoadScene(0);
    }

    static void Build()
    {
        // Objects made with true as the second argument are the ones assigned to prefab fields:
        // Token to tokenPrfb, Missile to missilePrfb, Character to charPrfb, Player to
        // playerPrefab and BackgroundObject to the spawner's prefab.
        var token = Token(new GameObject("Token", true));
        var missile = new GameObject("Missile", true) { tag = "missile" }.AddComponent<Missile>();
        missile.rigbod = Body(missile.gameObject, 0.3f, 0.05f, new Color(1, 0.5f, 0));
        missile.speed = 0.03f;
        missile.dampner = 0.03f;
        var player = new GameObject("Player", true).AddComponent<Player>();
        player.charPrfb = Character(token, missile);
        var background = new GameObject("BackgroundObject", true).AddComponent<BackgroundObject>();
        background.sprite = background.gameObject.AddComponent<SpriteRenderer>();

        // The camera sits 10 back on z, and ScreenToWorldPoint adds the camera's position, so
        // while the camera stays at x 0, y 0 the screen centre (400, 300) maps to world x 0, y 0.
        var camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraFollow>();

        menu = new GameObject("Menu").AddComponent<MultiplayerMenu>();
        // Program's host and join commands invoke these buttons' onClick, so both fields must be
        // set before the first command.
        menu.hostButton = Child(menu.gameObject, "Host").AddComponent<Button>();
        menu.joinButton = Child(menu.gameObject, "Join").AddComponent<Button>();
        new GameObject("PlayerManager").AddComponent<PlayerManager>();
        var leaderboard = new GameObject("Leaderboard").AddComponent<Leaderboard>();
        leaderboard.board = leaderboard.gameObject.AddComponent<TextMeshProUGUI>();

        var spawner = new GameObject("BackgroundSpawner").AddComponent<BackgroundSpawner>();
        spawner.prefab = background;
        spawner.count = 5;
        spawner.boxSize = 10;
        spawner.maxSize = 1.5f;
        spawner.minSpeed = 0.2f;
        spawner.maxSpeed = 1;
        spawner.a = new Color(0.2f, 0.2f, 0.3f);
        spawner.b = new Color(0.4f, 0.4f, 0.5f);

        var network = new GameObject("NetworkManager");
        network.AddComponent<NetworkManager>();
        // PlayerSpawner has to sit on the NetworkManager's own object: ManagedObjects.StartClient
        // finds it with GetComponent on NetworkManager.Instance and instantiates its playerPrefab
        // for the connection.
        network.AddComponent<PlayerSpawner>().playerPrefab = player.gameObject;
        new GameObject("GameManager").AddComponent<GameManager>();

        for (int i = 1; i <= 3; i++)
        {
            var buoy = new GameObject("Buoy " + i);
            // For i = 1, 2 and 3 the buoys land at x = -2, 0 and 2 along y = 2, and the score
            // tokens below them at y = -2.
            buoy.transform.position = new Vector3(2 * i - 4, 2);
            var body = Body(buoy, 1, 1, Color.white);
            var sync = Sync(buoy, body, 2);
            Grab(buoy, body, sync);
            Repeat(buoy);
            var color = buoy.AddComponent<SpeedColor>();
            color.rigbod = body;
            color.sprite = buoy.GetComponent<SpriteRenderer>();

            var scoreToken = Token(new GameObject("Token " + i));
            scoreToken.transform.position = new Vector3(2 * i - 4, -2);
            scoreToken.randomizeScore = true;
            Repeat(scoreToken.gameObject);
        }
    }

    static Character Character(Token token, Missile missile)
    {
        var g = new GameObject("Character", true) { tag = "Player" };
        var body = Body(g, 1, 1, Color.white);
        var character = g.AddComponent<Character>();
        character.rigbod = body;
        character.sprite = g.GetComponent<SpriteRenderer>();
        character.setColor = true;
        character.nameTag = Child(g, "NameTag", true).AddComponent<TextMeshProUGUI>();
        character.scoreText = Child(g, "ScoreText", true).AddComponent<TextMeshProUGUI>();
        Repeat(g);
        var force = g.AddComponent<ForceHandler>();
        force.rigbod = body;
        force.threshold = 0.4f;
        var sync = Sync(g, body, 0.05f);
        Grab(g, body, sync);

        // The grab behaviour, the Grabbable, SpeedColor, ForceHandler, TokenSpawner and
        // MissileLauncher all get this one Rigidbody. The grab behaviour and the Grabbable also
        // share one SyncRigbod, so all of them act on the same body.
        var grab = g.AddComponent<GrabBehavior>();
        grab.rigbod = body;
        grab.sync = sync;
        grab.forceHandler = force;
        // Button 1 is the one that Program's press 1 and release 1 set; the stub Input holds only
        // buttons 0 to 2.
        grab.mouseIndex = 1;
        grab.maxReach = 3;
        grab.grabRadius = 0.5f;
        grab.force = 2;
        grab.dampner = 2;
        var arm = g.AddComponent<GrabbingArm>();
        arm.grabBhvr = grab;
        arm.line = g.AddComponent<LineRenderer>();

        var color = g.AddComponent<SpeedColor>();
        color.centerCandidate = true;
        color.rigbod = body;
        color.forceHandler = force;
        var spawner = g.AddComponent<TokenSpawner>();
        spawner.character = character;
        spawner.rigbod = body;
        spawner.tokenPrfb = token;
        spawner.forceHandler = force;
        var launcher = g.AddComponent<MissileLauncher>();
        launcher.rigbod = body;
        launcher.missilePrfb = missile;
        launcher.initialSpeed = 5;
        launcher.maxCatchVelocity = 2;
        launcher.amo = 3;
        g.AddComponent<MissileTarget>();
        g.AddComponent<PlayerCharacterInput>().character = character;
        return character;
    }

    /// <summary>
    /// Builds both the token prefab and the three scene tokens, so each carries the token tag and
    /// the same body of scale 0.5 and mass 0.1.
    /// </summary>
    static Token Token(GameObject g)
    {
        g.tag = "token";
        var token = g.AddComponent<Token>();
        token.rigbod = Body(g, 0.5f, 0.1f, new Color(1, 0.9f, 0));
        return token;
    }

    /// <summary>
    /// The physics step treats a body as a circle whose radius is half its x scale, so the missile
    /// has radius 0.15, a token 0.25, and a buoy or the character 0.5.
    /// </summary>
    static Rigidbody Body(GameObject g, float scale, float mass, Color color)
    {
        g.transform.localScale = Vector3.one * scale;
        g.AddComponent<SpriteRenderer>().color = color;
        var body = g.AddComponent<Rigidbody>();
        body.mass = mass;
        return body;
    }

    static SyncRigbod Sync(GameObject g, Rigidbody body, float maxVel)
    {
        var sync = g.AddComponent<SyncRigbod>();
        sync.rigbod = body;
        sync.maxVel = maxVel;
        return sync;
    }

    static void Grab(GameObject g, Rigidbody body, SyncRigbod sync)
    {
        var grabbable = g.AddComponent<Grabbable>();
        grabbable.rigbod = body;
        grabbable.sync = sync;
    }

    static void Repeat(GameObject g)
    {
        var repeat = g.AddComponent<RepeatObject>();
        repeat.mapSize = MapSize;
        repeat.setRandomPos = true;
    }

    /// <summary>
    /// Parents through transform.parent; only the character's name and score texts pass prefab as
    /// true, while the menu buttons keep the default false.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool prefab = false)
    {
        var child = new GameObject(name, prefab);
        child.transform.parent = parent.transform;
        return child;
    }
}
