// Plays the Unity engine's part: builds the scenes the scripts name and the player prefab in code, with blank boxes for
// the art, runs 60 frames a second of game time, and turns typed commands into keys, mouse and the lobby's buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Acts as Photon's prefab pool, so PhotonNetwork.Instantiate builds players here. Its public
/// fields point at the Game scene's objects for Screen and stay empty until BuildGame has run;
/// player is set only by Instantiate and tracks the latest spawn.
/// </summary>
public class Host : IPunPrefabPool
{
    public PlayerController player;
    public RailRoadPart[] parts;
    public Item[] items;
    public ItemHold itemHold;
    CreateAndJoinRooms lobby;

    public Host()
    {
        PhotonNetwork.PrefabPool = this;
        SceneManager.Register("Connect", () => new GameObject("ConnectToServer").AddComponent<ConnectToServer>());
        SceneManager.Register("Lobby", BuildLobby);
        SceneManager.Register("Game", BuildGame);
        // Every builder is registered first because LoadScene only queues the name, and the next
        // Time.Frame looks the builder up and runs it. Run(0.1f) is six frames, so the first
        // Screen already shows the Connect scene loaded and its scripts started.
        SceneManager.LoadScene("Connect");
        Run(0.1f);
    }

    static void Main()
    {
        Host host = new Host();
        Console.WriteLine(host.Screen());
        // Reads commands until input ends or a line trims to quit. Blank lines are skipped, so
        // Command never gets an empty word list.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            if (line.Trim() != "") Console.WriteLine(host.Command(line));
        }
    }

    public void Run(float seconds)
    {
        // Steps whole 1/60 s frames and rounds the count: 0.5 s gives 30 frames, and anything
        // under 1/120 s gives none.
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++) Time.Frame(1f / 60);
    }

    public string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string name = words.Length > 1 ? words[1] : "";
        // The first word picks the action and name holds the second word, or is empty. hold and
        // mouse parse further words as floats, so a missing word or a non-number throws.
        switch (words[0])
        {
            // Checked before the create and join cases, since lobby refers to objects that exist
            // only in the Lobby scene.
            case "create" or "join" when SceneManager.activeScene != "Lobby":
                return "not in the Lobby";
            case "create":
                // Fills the input field and calls the script's handler, as typing a name and
                // clicking the lobby button would.
                lobby.CreateRoomInput.text = name;
                lobby.CreateRoom();
                break;
            case "join":
                lobby.JoinRoomInput.text = name;
                lobby.JoinRoom();
                break;
            case "open":
                // Registers a room directly on the in-process server, as another client would, so
                // a later join has a room to enter. GameServer returns 0 when the name is taken.
                Console.WriteLine(GameServer.CreateRoom(name) == 0 ? "the name is taken" : "another player opened " + name);
                break;
            case "press" or "hold":
                // Key names joined by + are pressed together, and names ending in Button are mouse
                // controls. For example, w+leftShift gives <Keyboard>/w and <Keyboard>/leftShift,
                // and leftButton gives <Mouse>/leftButton.
                string[] keys = name.Split('+').Select(k => (k.EndsWith("Button") ? "<Mouse>/" : "<Keyboard>/") + k).ToArray();
                foreach (string key in keys) InputSystem.Press(key);
                // press holds the keys for one frame, while hold uses the seconds in the third
                // word: hold w 2 runs 120 frames with w down.
                Run(words[0] == "hold" ? float.Parse(words[2]) : 1f / 60);
                // Release happens between frames, so the canceled handlers fire after the last
                // Update that saw the keys down.
                foreach (string key in keys) InputSystem.Release(key);
                return Screen();
            case "mouse":
                // The delta lasts one frame, because each Time.Frame ends by zeroing it, so the
                // Run below consumes it exactly once.
                InputSystem.MoveMouse(float.Parse(words[1]), float.Parse(words[2]));
                break;
            case "wait":
                Run(float.Parse(words[1]));
                return Screen();
            default:
                return "unknown command: " + line;
        }
        // One frame lets the lobby call, the room or the mouse move reach the scripts' Update
        // before the screen is drawn.
        Run(1f / 60);
        return Screen();
    }

    /// <summary>
    /// Reports only the scene name outside the Game scene. Inside it, a spawned player is required,
    /// because its fields are read directly.
    /// </summary>
    public string Screen()
    {
        StringBuilder screen = new StringBuilder("scene: " + SceneManager.activeScene);
        if (SceneManager.activeScene != "Game") return screen.ToString();
        Transform body = player.transform;
        // Casts through the centre of the player's camera view, up to interactRange, against every
        // layer. On no hit, hit.transform stays null and the line reads nothing.
        Physics.Raycast(player.cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)), out RaycastHit hit, player.interactRange);
        screen.Append($"\nplayer at {body.position}, yaw {body.eulerAngles.y:0}, pitch {player.xRotation:0}, crosshair on {hit.transform?.name ?? "nothing"}");
        // The hand is the first item parented to the player's own transform, and the seated flag
        // comes from moveLocked.
        screen.Append($"\nhand: {items.FirstOrDefault(i => i.transform.parent == body)?.name ?? "empty"}, stamina {player.stamina}/{player.maxStamina}, {(player.moveLocked ? "seated" : "standing")}");
        screen.Append("\nrailroad (part buildState animation, * collider on):");
        // Each part prints its name, its buildState, its Animator state (or - if none was played),
        // and a * when its collider is on, so dirt starts as dirt 0 -*.
        foreach (RailRoadPart part in parts) screen.Append($" {part.name} {part.buildState} {part.GetComponent<Animator>().state ?? "-"}{(part.GetComponent<BoxCollider>().enabled ? "*" : "")}");
        foreach (Item item in items) screen.Append($"\n{item.name}: {(item.transform.parent == null ? "on the ground at " + item.transform.position : "in " + item.transform.parent.name)}");
        return screen.ToString();
    }

    /// <summary>
    /// Builders run while SceneManager.loading is set, so nothing added here wakes until the whole
    /// scene is built. That is why the fields assigned after AddComponent are in place before
    /// Awake.
    /// </summary>
    void BuildLobby()
    {
        lobby = new GameObject("CreateAndJoinRooms").AddComponent<CreateAndJoinRooms>();
        lobby.CreateRoomInput = new GameObject("CreateRoomInput").AddComponent<TMP_InputField>();
        lobby.JoinRoomInput = new GameObject("JoinRoomInput").AddComponent<TMP_InputField>();
    }

    void BuildGame()
    {
        Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), "Untagged", "Ground");
        SpawnPlayers spawner = new GameObject("SpawnPlayers").AddComponent<SpawnPlayers>();
        // This prefab object stays inactive, so its scripts never wake. Spawns go through
        // Instantiate, which builds a fresh body rather than copying this one.
        spawner.playerPrefab = BuildPlayer();
        (spawner.minX, spawner.maxX, spawner.minY, spawner.maxY) = (-0.1f, 0.1f, -0.1f, 0.1f);

        RailRoad railRoad = new GameObject("RailRoad").AddComponent<RailRoad>();
        railRoad.gameObject.AddComponent<PhotonView>();
        railRoad.transform.position = new Vector3(0, 0, 4.4f);
        // Each name must also be a public field of RailRoad, which is filled by reflection below.
        // GetField gives null for any other name, and SetValue then throws.
        string[] names = { "dirt", "gravel", "wood1", "wood2", "metal1", "metal2", "spike1", "spike2", "spike3", "spike4" };
        // These arrays run parallel to names: wood1 and wood2 share part 3, and the spikes take
        // parts 5 to 8. tools are item tool numbers, so dirt needs the Shovel (1), gravel the Rake
        // (2), wood the Adze (3), metal the Tongs (4) and the spikes the Hammer (5).
        int[] partNumbers = { 1, 2, 3, 3, 4, 4, 5, 6, 7, 8 }, tools = { 1, 2, 3, 3, 4, 4, 5, 5, 5, 5 };
        // Positions are local to RailRoad: spike1 at (-0.5, 0.25, -1) lands at (-0.5, 0.25, 3.4)
        // in the world.
        Vector3[] places = { new(0, 0.05f, 0), new(0, 0.05f, 0), new(0, 0.1f, -1), new(0, 0.1f, 1), new(-0.5f, 0.2f, 0), new(0.5f, 0.2f, 0),
            new(-0.5f, 0.25f, -1), new(-0.5f, 0.25f, 1), new(0.5f, 0.25f, -1), new(0.5f, 0.25f, 1) };
        Vector3[] sizes = { new(2.4f, 0.1f, 3), new(2.4f, 0.1f, 3), new(2.4f, 0.1f, 0.6f), new(2.4f, 0.1f, 0.6f), new(0.4f, 0.1f, 3), new(0.4f, 0.1f, 3),
            new(0.4f, 0.1f, 0.6f), new(0.4f, 0.1f, 0.6f), new(0.4f, 0.1f, 0.6f), new(0.4f, 0.1f, 0.6f) };
        parts = new RailRoadPart[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject piece = Box(names[i], railRoad.transform, places[i], sizes[i], "RailRoad", "Default");
            // Only dirt starts with its collider on, so rays, including the crosshair's, can hit
            // no other part until its collider is enabled.
            piece.GetComponent<BoxCollider>().enabled = i == 0;
            piece.AddComponent<Animator>();
            parts[i] = piece.AddComponent<RailRoadPart>();
            (parts[i].part, parts[i].neededItem, parts[i].parentRailRoad) = (partNumbers[i], tools[i], railRoad);
            // Only wood2 and metal2 start at buildState 10; every other part starts at 0.
            parts[i].buildState = names[i] == "wood2" || names[i] == "metal2" ? 10 : 0;
            typeof(RailRoad).GetField(names[i]).SetValue(railRoad, piece);
        }

        string[] toolNames = { "Shovel", "Rake", "Adze", "Tongs", "Hammer" };
        items = new Item[toolNames.Length];
        for (int i = 0; i < toolNames.Length; i++)
        {
            // Tools line up along z 1.6 at x -1, -0.5, 0, 0.5 and 1, and each is numbered i + 1,
            // from Shovel 1 to Hammer 5. A 0.3 cube centred at y 0.15 rests on the floor, which
            // matches groundY.
            GameObject tool = Box(toolNames[i], null, new Vector3(i * 0.5f - 1, 0.15f, 1.6f), new Vector3(0.3f, 0.3f, 0.3f), "Item", "Item");
            tool.AddComponent<PhotonView>();
            items[i] = tool.AddComponent<Item>();
            (items[i].tool, items[i].staminaLoss, items[i].groundY, items[i].groundRotation) = (i + 1, 1, 0.15f, new Vector3(0, 0, 90));
        }

        GameObject hold = Box("ItemHold", null, new Vector3(-2, 0.25f, 1.6f), new Vector3(0.6f, 0.5f, 0.6f), "ItemHold", "Item");
        hold.AddComponent<PhotonView>();
        itemHold = hold.AddComponent<ItemHold>();
        itemHold.acceptableItems = new List<int> { 1, 2 };
        // The item position sits 0.4 above the hold's centre, which is 0.15 above its 0.5-tall
        // box.
        itemHold.itemPosition = Part(hold.transform, "ItemPosition", new Vector3(0, 0.4f, 0));

        GameObject seat = Box("Seat", null, new Vector3(2, 0.5f, 1.6f), new Vector3(0.8f, 0.5f, 0.8f), "Untagged", "Seat");
        // The box is centred at y 0.5, so lowering the collider's centre by 0.25 makes it span y 0
        // to 0.5, resting on the floor.
        seat.GetComponent<BoxCollider>().center = new Vector3(0, -0.25f, 0);
    }

    /// <summary>
    /// Makes a named object under parent with an enabled box collider of the given size.
    /// NameToLayer here also registers any layer name not seen before.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, string tag, string layer)
    {
        GameObject box = Part(parent, name, position).gameObject;
        (box.tag, box.layer) = (tag, LayerMask.NameToLayer(layer));
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    // The player prefab, built inactive as a prefab is instantiated: its fields are set before it wakes.
    GameObject BuildPlayer()
    {
        GameObject body = new GameObject("Player");
        body.SetActive(false);
        body.AddComponent<CharacterController>();
        body.AddComponent<PhotonView>();
        PlayerController controller = body.AddComponent<PlayerController>();
        controller.cam = Part(body.transform, "Camera", new Vector3(0, 0.6f, 0)).gameObject.AddComponent<Camera>();
        controller.cam.gameObject.AddComponent<AudioListener>();
        typeof(PlayerController).GetField("mainCamera", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, controller.cam);
        // One unit below the centre, which is the bottom of the two-unit capsule that
        // CharacterController models.
        controller.groundCheck = Part(body.transform, "GroundCheck", new Vector3(0, -1, 0));
        controller.itemHolder = Part(body.transform, "ItemHolder", new Vector3(0.4f, 0.2f, 0.6f));
        (controller.interactRange, controller.toolRange, controller.seatRecoveryTime) = (4, 4, 1);
        controller.stamina = controller.maxStamina = 20;
        return body;
    }

    static Transform Part(Transform parent, string name, Vector3 localPosition)
    {
        // The parent is set before localPosition because SetParent keeps the world position, so
        // the local offset has to be applied afterwards.
        Transform part = new GameObject(name).transform;
        part.SetParent(parent);
        part.localPosition = localPosition;
        return part;
    }

    /// <summary>
    /// Only the Player id is known, and any other id gives null. The body is returned inactive;
    /// PhotonNetwork then gives it a view ID and an owner and activates it, which wakes its
    /// scripts.
    /// </summary>
    public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
    {
        if (prefabId != "Player") return null;
        GameObject body = BuildPlayer();
        (body.transform.position, body.transform.rotation) = (position, rotation);
        player = body.GetComponent<PlayerController>();
        return body;
    }
}
