/*
 * Runs the game's scenes through a Host driven by semicolon-separated command strings, then checks
 * the active scene, the player's position and camera, where each item is parented, the build state
 * of each railroad part and the player's stamina. Play and Do feed the commands to Host.Command
 * strictly in order, so each test's assertions depend on the exact timing and aim the earlier
 * commands produce. Place and States turn item parents and part states into short strings that the
 * assertions can compare.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class JobTests
{
    // Each test enters Game in a room of its own, looking 45 degrees down at the row of tools.
    static Host Play(string commands) => Do(new Host(), "create;mouse 0 -27;" + commands);

    /// <summary>
    /// Splitting on ';' means no single command can contain a semicolon; the host is returned so
    /// calls can be chained and inspected.
    /// </summary>
    static Host Do(Host host, string commands)
    {
        foreach (string command in commands.Split(';')) host.Command(command);
        return host;
    }

    /// <summary>
    /// Items with no parent report "ground", so held, mounted and dropped items can be compared by
    /// their parent's name.
    /// </summary>
    static string Place(Item item) => item.transform.parent?.name ?? "ground";
    /// <summary>
    /// Each part reads as build state, then animator state or "-", then "*" if its collider is on.
    /// For example "1Dirt1*" is state 1 with animation Dirt1 and the collider enabled, and "0-" is
    /// state 0 with no animation and the collider off.
    /// </summary>
    static string States(Host host) => string.Join(" ", host.parts.Select(p => p.buildState + (p.GetComponent<Animator>().state ?? "-") + (p.GetComponent<BoxCollider>().enabled ? "*" : "")));

    [Fact]
    public void ConnectReachesTheLobby()
    {
        new Host();
        Assert.Equal("Lobby", SceneManager.activeScene);
    }

    [Fact]
    public void CreateAndJoinEnterGame()
    {
        Do(new Host(), "create mine");
        Assert.Equal("Game", SceneManager.activeScene);
        // A second Host connects in the same process; it joins the room the other one opened and
        // so is not the master client.
        Host joined = Do(new Host(), "open theirs;join theirs");
        Assert.Equal("Game", SceneManager.activeScene);
        Assert.False(PhotonNetwork.IsMasterClient);
        Assert.True(joined.player.GetComponent<PhotonView>().IsMine);
    }

    [Fact]
    public void TakenEmptyOrUnknownRoomStaysInLobby()
    {
        // The scene is still Lobby after the whole chain, so every create or join in it is
        // expected to fail.
        Do(new Host(), "open taken;create taken;join;join nowhere");
        Assert.Equal("Lobby", SceneManager.activeScene);
    }

    [Fact]
    public void SpawnsInsideTheBounds()
    {
        Vector3 position = Do(new Host(), "create").player.transform.position;
        Assert.InRange(position.x, -0.1f, 0.1f);
        Assert.InRange(position.z, -0.1f, 0.1f);
        Assert.Equal(1, position.y, 2);
    }

    [Fact]
    public void WalksSprintsTurnsAndLooks()
    {
        Host host = Play("hold w 1");
        Transform body = host.player.transform;
        // Walking for one second covers about 2 units, so walking speed is about 2 units per
        // second.
        Assert.InRange(body.position.z, 1.85f, 2.15f);
        // Sprinting adds about 4 more units in one second; mouse 54 turns 90 degrees, which is 5/3
        // degree per unit, matching the -27 in Play that tilts the view 45 degrees down.
        Do(host, "hold w+leftShift 1;mouse 54 0;hold w 1");
        Assert.InRange(body.position.z, 5.85f, 6.15f);
        Assert.InRange(body.position.x, 1.85f, 2.15f);
        Assert.Equal(90, body.eulerAngles.y, 1);
        Assert.Equal(1, body.position.y, 2);
        Assert.Equal(-0.71f, host.player.cam.transform.forward.y, 2);
    }

    [Fact]
    public void SprintResetsMovingBackOrSidewaysAndPitchStopsAt90()
    {
        // With shift held, moving back or sideways for 0.5 s still covers only about 1 unit, which
        // is walking pace; mouse -100 would be about 167 degrees, so the expected forward.y of -1
        // shows pitch stopping at straight down.
        Host host = Play("hold leftShift+s 0.5;wait 0.1;hold leftShift+a 0.5;mouse 0 -100");
        Assert.InRange(host.player.transform.position.z, -1.2f, -0.9f);
        Assert.InRange(host.player.transform.position.x, -1.2f, -0.9f);
        Assert.Equal(-1, host.player.cam.transform.forward.y, 3);
    }

    [Fact]
    public void PicksUpDroppingTheHeldOne()
    {
        // At walking pace, 0.25 s to the right is about half a unit, enough to bring items[3] into
        // view; the second pick-up drops items[2].
        Host host = Play("press e;hold d 0.25;press e");
        Assert.Equal("Player", Place(host.items[3]));
        Assert.Equal("ground", Place(host.items[2]));
    }

    [Fact]
    public void ItemHoldTakesAcceptedToolsSwapsAndGivesBack()
    {
        Host host = Play("hold a 0.5;press e;hold a 0.5;press e");
        Assert.Equal("ItemHold", Place(host.items[0]));
        Do(host, "hold d 1;press e;hold a 1;press e");
        Assert.Equal("Player", Place(host.items[2]));
        Assert.Equal(host.items[0].gameObject, host.itemHold.itemHeld);
        Do(host, "hold d 0.75;press e;hold a 0.75;press e");
        Assert.Equal("ItemHold", Place(host.items[1]));
        Assert.Equal("Player", Place(host.items[0]));
        // Mouse 6 raises the view by 10 degrees, aiming at the item held in the ItemHold so that
        // pressing e swaps it with the one in hand.
        Do(host, "mouse 0 6;press e");
        Assert.Equal("ItemHold", Place(host.items[0]));
        Assert.Equal("Player", Place(host.items[1]));
        Do(host, "press q;mouse 0 -6;press e");
        Assert.Equal("Player", Place(host.items[0]));
        Assert.Null(host.itemHold.itemHeld);
    }

    [Fact]
    public void DropsWhereLookedElseAheadElseBelow()
    {
        Host host = Play("press e;mouse 54 0;press q");
        Transform adze = host.items[2].transform;
        Assert.Equal("ground", Place(host.items[2]));
        Assert.InRange(adze.position.x, 1.4f, 1.8f);
        Assert.Equal(0.15f, adze.position.y, 2);
        Assert.Equal(180, adze.eulerAngles.y, 1);
        Assert.Equal(90, adze.eulerAngles.z, 1);
        Do(host, "press e;mouse 0 100;press q");
        Assert.InRange(adze.position.x, 0.85f, 1.15f);
        // After looking straight up and walking about 19.5 units, nothing is below the aim, so the
        // drop is expected level with the player along z.
        host = Play("press e;mouse 0 100;hold w 9.75;press q");
        Assert.Equal(host.player.transform.position.z, host.items[2].transform.position.z, 2);
    }

    [Fact]
    public void SeatRecoversStaminaUpToTheMostAndQOrMovingStandsUp()
    {
        // The player sits at height 1.5 with movement locked; stamina is 19 half a second later
        // and has reached 20 after three more seconds.
        Host host = Play("press e;press leftButton;press leftButton;hold d 1;press e;wait 0.5");
        Assert.True(host.player.moveLocked);
        Assert.Equal(1.5f, host.player.transform.position.y, 2);
        Assert.Equal(19, host.player.stamina);
        Do(host, "wait 3");
        Assert.Equal(20, host.player.stamina);
        Do(host, "press q");
        Assert.False(host.player.moveLocked);
        Do(host, "press e;hold w 0.1");
        Assert.False(host.player.moveLocked);
    }

    [Fact]
    public void WrongToolBuildsNothingButCostsStamina()
    {
        // One swing with a tool the part does not take lowers stamina to 19 and leaves the first
        // part at state 0.
        Host host = Play("press e;hold w 1;press leftButton");
        Assert.Equal(19, host.player.stamina);
        Assert.StartsWith("0-* 0- ", States(host));
    }

    [Fact]
    public void ToolsBuildTheRailroadStepByStep()
    {
        Host host = Play("hold a 0.5;press e;hold w 1;press leftButton");
        Assert.StartsWith("1Dirt1* 0- ", States(host));
        Do(host, "press leftButton;hold s 1;hold d 0.25;press e;hold w 1;press leftButton;hold s 1;hold d 0.25;press e;hold w 1;press leftButton");
        // The first three parts are built, and the fourth has turned on its collider.
        Assert.Equal("2Dirt2 1Gravel 1Wood1 10-* 0- 10- 0- 0- 0- 0-", States(host));
        Do(host, "hold w 1;press leftButton;hold s 2;hold d 0.25;press e;hold w 1;press leftButton;hold a 0.5;press leftButton;hold s 1;hold d 0.75;press e;"
            + "hold w 1;hold a 0.25;press leftButton");
        Assert.Equal("2Dirt2 1Gravel 1Wood1 11Wood2 1Metal1 11Metal2 0-* 0-* 1Spike* 0-*", States(host));
        Do(host, "press leftButton;press leftButton;hold w 1;press leftButton;press leftButton;press leftButton;hold a 0.5;"
            + "press leftButton;press leftButton;press leftButton;hold s 1;press leftButton;press leftButton");
        Assert.Equal("2Dirt2 1Gravel 1Wood1 11Wood2 1Metal1 11Metal2 2Hammer1* 3Hammer2* 3Hammer2* 3Hammer2*", States(host));
        Do(host, "press leftButton");
        // The last swing leaves the seventh part at state 3 with Hammer2, while stamina has gone
        // down to 1.
        Assert.Equal(3, host.parts[6].buildState);
        Assert.Equal("Hammer2", host.parts[6].GetComponent<Animator>().state);
        Assert.Equal(1, host.player.stamina);
    }

    [Fact]
    public void HeldItemsFollowTheirParentByViewId()
    {
        Host host = Play("hold a 0.5;press e");
        Item shovel = host.items[0];
        Assert.Equal(host.player.GetComponent<PhotonView>().ViewID, shovel.parentRef);
        // Moving the shovel away only lasts until the next update, which puts it back on the
        // player's itemHolder.
        shovel.transform.position = new Vector3(5, 5, 5);
        Do(host, "wait 0.02");
        Assert.True(Vector3.Distance(host.player.itemHolder.position, shovel.transform.position) < 0.01f);
        Do(host, "hold a 0.5;press e");
        Assert.Equal(host.itemHold.GetComponent<PhotonView>().ViewID, shovel.parentRef);
        Assert.Equal(host.itemHold.itemPosition.forward.x, shovel.transform.forward.x, 3);
    }
}
