/*
 * Tests of the menu's network path. Buttons wait for the master server, and creating or joining a
 * room loads the farm scene with the local player's controller and farmer. Leaving returns to a
 * menu that can create a room again. Other rooms and other players' objects come from Play lines
 * such as other-room and other.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void ButtonsWaitForTheMasterServer()
    {
        // Join starts disabled, and clicking Create before the master server is reached makes no
        // room. After 0.1 seconds both buttons work and scene sync is on.
        Assert.False(Find<Button>("Join").interactable);
        Play("click Create", "wait 0.1");
        Assert.Null(PhotonNetwork.CurrentRoom);
        Assert.True(Find<Button>("Create").interactable && Find<Button>("Join").interactable);
        Assert.True(PhotonNetwork.AutomaticallySyncScene);
    }

    [Fact]
    public void CreatingARoomLoadsTheFarmWithOneControllerAndItsFarmer()
    {
        EnterFarm();
        Assert.Equal("farm", PhotonNetwork.CurrentRoom.Name);
        Assert.True(PhotonNetwork.IsMasterClient);
        Assert.NotEmpty(All<PlotManager>());
        Assert.True(Assert.Single(All<InGameController>()).isMine);
        Assert.True(Assert.Single(All<PlayerController>()).GetComponent<PhotonView>().IsMine);
        // PhotonRoom outlives the scene change, while the lobby manager goes with the menu.
        Assert.Single(All<PhotonRoom>());
        Assert.Empty(All<PhotonLobbyManager>());
    }

    [Fact]
    public void JoiningNeedsAnExistingRoomAndFollowsItsMaster()
    {
        // Neither an unknown room name nor an empty one joins, so the menu stays.
        Play("wait 0.1", "type nowhere", "click Join", "wait 0.1", "type", "click Join", "wait 0.1");
        Assert.Null(PhotonNetwork.CurrentRoom);
        Assert.NotEmpty(All<PhotonLobbyManager>());

        // Once barn exists elsewhere, joining it loads the farm as a non-master client with one
        // own farmer.
        Play("other-room barn", "type barn", "click Join", "wait 0.2");
        Assert.Equal("barn", PhotonNetwork.CurrentRoom.Name);
        Assert.False(PhotonNetwork.IsMasterClient);
        Assert.NotEmpty(All<PlotManager>());
        Assert.True(Assert.Single(All<PlayerController>()).GetComponent<PhotonView>().IsMine);
    }

    [Fact]
    public void LeavingTheRoomReturnsToAUsableMenu()
    {
        EnterFarm();
        Play("leave", "wait 0.2");
        Assert.Empty(All<PlotManager>());
        Assert.True(Find<Button>("Create").interactable);

        // An empty name still creates a room, under a name that is not empty.
        Play("type", "click Create", "wait 0.2");
        Assert.NotEmpty(PhotonNetwork.CurrentRoom.Name);
        Assert.NotEmpty(All<PlotManager>());
    }

    [Fact]
    public void OtherPlayersControllerHidesItsUIAndSpawnPlayerWaits()
    {
        EnterFarm();
        // A controller owned by another player hides its UI.
        Play("other InGameController 0 0", "wait 0.1");
        Assert.False(All<InGameController>().Single(c => !c.isMine).UI.activeSelf);

        // The player spawned by the call is absent after 1 second and present after 2.2.
        Play("call InGameController.SpawnPlayer 2", "wait 1");
        Assert.Single(All<PlayerController>());
        Play("wait 1.2");
        Assert.Equal(2, All<PlayerController>().Length);
    }
}
