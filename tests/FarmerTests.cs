/*
 * Xunit tests that play the farm as the local player. Each test enters the farm through EnterFarm,
 * gives input through Play lines or Controls.Set, and then reads transforms, Animator parameters,
 * played sounds and spawned clones. Play lines hold the left stick for a time and an x and y
 * direction, press keys, place other players' farmers at an x and z, or wait. Positions add up
 * from one line to the next. Other farmers serve as targets, and as the source of a remote shot
 * sent through PhotonView RPCs.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class FarmerTests : GameTest
{
    /// <summary>
    /// GetValueOrDefault gives null while TorsoType was never set. In these tests it is 0 with the
    /// tractor or after a drop, 1 with the seed bag and 2 with the shotgun.
    /// </summary>
    static object Torso(PlayerController farmer) => farmer.GetComponent<Animator>().parameters.GetValueOrDefault("TorsoType");

    [Fact]
    public void OwnFarmerWalksTurnsToItsWayAndStaysOnTheGround()
    {
        EnterFarm();
        Play("other Farmer 5 5");
        var farmer = Own();
        var other = All<PlayerController>().Single(p => p != farmer);
        // Set directly, the stick stays at (0, 1) until it is set again, so the farmer walks
        // toward +z for all of Host.Run(1).
        Controls.Set("<Gamepad>/leftStick", new Vector2(0, 1));
        Host.Run(1);
        Assert.InRange(farmer.transform.position.z, 9, 11);
        Assert.True((bool)farmer.GetComponent<Animator>().parameters["Moving"]);

        // The hold line replaces that input with +x for half a second and then lets go, so Moving
        // reads false afterwards. The farmer keeps facing its last way (yaw 90), and the farmer
        // placed at (5, 5) has not moved.
        Play("hold leftStick 0.5 1 0");
        Assert.InRange(farmer.transform.position.x, 4, 6);
        Assert.Equal(90, farmer.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(0, farmer.transform.position.y);
        Assert.False((bool)farmer.GetComponent<Animator>().parameters["Moving"]);
        Assert.Equal("(5.00, 0.00, 5.00)", other.transform.position.ToString());
    }

    [Fact]
    public void TractorDrivesAlongItsFacingAndSteersReversedBackwards()
    {
        EnterFarm();
        // Walking right for 0.3 seconds brings the tractor into reach. Pressing e mounts it into
        // the FootSlot and sets TorsoType to 0.
        Play("hold leftStick 0.3 1 0", "press e");
        var farmer = Own();
        Assert.Equal("FootSlot", Find<Tractor>().transform.parent.gameObject.name);
        Assert.Equal(0, Torso(farmer));

        // Pushing the stick up still moves the tractor along +x, the way it faced, not toward +z
        // as a walking farmer would.
        Play("hold leftStick 0.5 0 1");
        Assert.InRange(farmer.transform.position.x, 7, 9);
        Assert.Equal(0, farmer.transform.position.z, 2);
        // Steering right while going forward turns the yaw up from 90. The same steer in reverse
        // turns it back down, so reversing flips the steering.
        Play("hold leftStick 0.5 0.5 1");
        Assert.InRange(farmer.transform.rotation.eulerAngles.y, 125, 140);
        Play("hold leftStick 0.5 0.5 -1");
        Assert.InRange(farmer.transform.rotation.eulerAngles.y, 85, 95);
    }

    [Fact]
    public void ItemInReachIsPickedUpIntoItsSlotAndDroppedWhereItIs()
    {
        EnterFarm();
        var farmer = Own();
        // With nothing in reach, e changes nothing and TorsoType stays unset.
        Play("press e");
        Assert.Null(Torso(farmer));

        // Walking forward for 0.3 seconds reaches the shotgun. Once held, it hangs in HandSlot
        // with a kinematic body and plays Pickup once.
        Play("hold leftStick 0.3 0 1", "press e");
        var shotgun = Find<Shotgun>();
        Assert.Equal("HandSlot", shotgun.transform.parent.gameObject.name);
        Assert.True(shotgun.rb.isKinematic);
        Assert.Equal(2, Torso(farmer));
        Assert.Equal("Pickup", Assert.Single(shotgun.audioSrc.played));

        // The drop leaves the shotgun where the hand held it, 0.6 in front of the farmer, and
        // hands its body back to physics.
        Play("hold leftStick 0.2 0 1", "press e");
        Assert.Null(shotgun.transform.parent);
        Assert.Equal(farmer.transform.position.z + 0.6f, shotgun.transform.position.z, 2);
        Assert.False(shotgun.rb.isKinematic);
        Assert.Equal(0, Torso(farmer));
    }

    [Fact]
    public void ShotgunKnocksOutAFarmerInFrontWithSoundAndAShortFlash()
    {
        EnterFarm();
        // Firing with empty hands makes no flash.
        Play("press space");
        Assert.Empty(Named("MuzzleFlash(Clone)"));

        // Only the farmers at z 13 and 14, ahead of the shooter, become ragdolls where they stood.
        // The one at z -5, behind, stays up.
        Play("hold leftStick 0.3 0 1", "press e", "other Farmer 0 13", "other Farmer 2 14", "other Farmer 0 -5", "press space");
        Assert.Equal(new[] { 13f, 14f }, Named("Ragdoll(Clone)").Select(r => r.transform.position.z));
        Assert.Equal(new[] { "Pickup", "Shot" }, Find<Shotgun>().audioSrc.played);
        Assert.Single(Named("MuzzleFlash(Clone)"));
        // The flash is gone after 1.1 seconds.
        Play("wait 1.1");
        Assert.Empty(Named("MuzzleFlash(Clone)"));

        // Another player's shot comes as their RPC; only their client deals its damage.
        Play("press e", "other Farmer 10 0", "other Farmer 10 20");
        // The remote farmer is the one placed at (10, 0, 0). The own farmer dropped the shotgun
        // first with e, so this one can pick it up by its PickupManager index.
        var view = All<PlayerController>().Single(p => p.transform.position.ToString() == "(10.00, 0.00, 0.00)").GetComponent<PhotonView>();
        view.RPC("RPC_PickUp", RpcTarget.All, PickupManager.instance.GetIndexOfPickupable(Find<Shotgun>().gameObject));
        view.RPC("RPC_Interact", RpcTarget.All, true);
        // The shot plays its sound here, but the farmer at (10, 0, 20) is not knocked out on this
        // client, so the ragdoll count stays 2.
        Assert.Equal(2, Named("Ragdoll(Clone)").Length);
        Assert.Equal("Shot", Find<Shotgun>().audioSrc.played.Last());
    }

    [Fact]
    public void KnockedOutFarmerDropsItsItemAndRespawnsOnce()
    {
        EnterFarm();
        Play("hold leftStick 0.3 -1 0", "press e");
        var farmer = Own();
        var bag = Find<SeedBag>();
        Assert.Equal(1, Torso(farmer));
        var place = bag.transform.position.ToString();

        // Two hits still make only one ragdoll. Afterwards, farmer == null uses Unity's check for
        // a destroyed object.
        farmer.TakeDamage();
        farmer.TakeDamage();
        Assert.Single(Named("Ragdoll(Clone)"));
        Assert.Null(bag.transform.parent);
        Assert.Equal(place, bag.transform.position.ToString());
        Assert.False(bag.rb.isKinematic);
        Assert.True(farmer == null);
        // No farmer exists at 2.7 seconds and one exists by 3.2, so the respawn delay lies between
        // those times.
        Play("wait 2.7");
        Assert.Empty(All<PlayerController>());
        Play("wait 0.5");
        Assert.Single(All<PlayerController>());
    }

    [Fact]
    public void DrivenTractorRunsOverOtherFarmersOnly()
    {
        EnterFarm();
        // A farmer standing by the idle tractor is not harmed.
        Play("other Farmer 4 2", "wait 0.1");
        Assert.Empty(Named("Ragdoll(Clone)"));

        // Driving forward for a second runs over the farmer at x 15, and the driver stays alive.
        Play("hold leftStick 0.3 1 0", "press e", "other Farmer 15 0", "hold leftStick 1 0 1");
        Assert.Equal(15, Assert.Single(Named("Ragdoll(Clone)")).transform.position.x);
        Assert.NotNull(Own());
    }
}
