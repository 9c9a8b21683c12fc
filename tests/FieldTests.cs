/*
 * Tests of the field and the order loop on the farm. Plots are stepped with
 * PlotManager.ChangePlotStage calls that take a plot index, a stage and a seed, and then grow on
 * their own over time. Saved crops collect in the wheelbarrow vector, and SellCrop takes them off
 * GameLoopManager's order. The master client rolls a new order and round time each time an order
 * is filled.
 */
using UnityEngine;
using Xunit;

public class FieldTests : GameTest
{
    [Fact]
    public void PlotsMoveThroughTheirStagesAndGrowTheirSeed()
    {
        EnterFarm();
        var plots = Find<PlotManager>().plots;
        // Stage 1 tills the plot, swapping the untilled mesh for the tilled one.
        Play("call PlotManager.ChangePlotStage 0 1 0");
        Assert.True(plots[0].tilled.activeSelf && !plots[0].untilled.activeSelf);
        // Stage 2 plants seed 2. Stage 3 waters the soil and keeps that seed, so the 5 passed with
        // it is not stored.
        Play("call PlotManager.ChangePlotStage 0 2 2", "call PlotManager.ChangePlotStage 0 3 5");
        Assert.True(plots[0].seeds.activeSelf);
        Assert.Equal(2, plots[0].seedType);
        Assert.Equal("WateredSoil", plots[0].tilled.GetComponent<MeshRenderer>().material.name);
        int[] seeds = { 2, 1, 3, 4 };
        // Plots 1 to 3 get seeds 1, 3 and 4 and are watered, so the four plots cover each seed.
        for (int i = 1; i < 4; i++) Play($"call PlotManager.ChangePlotStage {i} 2 {seeds[i]}", $"call PlotManager.ChangePlotStage {i} 3 5");

        // After 2.2 seconds the watered plots are grown. Seed 2 shows a beet, 1 a carrot, 3 a
        // sweet potato and 4 none of them.
        Play("wait 2.2");
        Assert.Equal(Plot.Stage.grown, plots[0].stage);
        Assert.True(plots[0].beet.activeSelf && !plots[0].carrot.activeSelf);
        Assert.True(plots[1].carrot.activeSelf && plots[2].sweetpotato.activeSelf);
        Assert.False(plots[3].carrot.activeSelf || plots[3].beet.activeSelf || plots[3].sweetpotato.activeSelf);

        // Stage 0 clears plot 0's seed and crop. Indices 99 and -1 are out of range and change no
        // plot, since plot 1 stays grown.
        Play("call PlotManager.ChangePlotStage 0 0 5", "call PlotManager.ChangePlotStage 99 0 0", "call PlotManager.ChangePlotStage -1 0 0");
        Assert.Equal(0, plots[0].seedType);
        Assert.False(plots[0].beet.activeSelf);
        Assert.Equal(Plot.Stage.grown, plots[1].stage);
    }

    [Fact]
    public void FarmSoundsPlayOnThePlotManagersSource()
    {
        EnterFarm();
        // Both sounds play on the PlotManager's own source, in call order.
        Play("call PlotManager.PlaySeededSound", "call PlotManager.PlayHarvestSound");
        Assert.Equal(new[] { "Seeded", "Harvested" }, Find<PlotManager>().aus.played);
    }

    [Fact]
    public void SellingTheWheelbarrowSubtractsFromTheOrderAndSpawnsTheCrops()
    {
        EnterFarm();
        var gm = Find<GameLoopManager>();
        // Each order starts at 10, so the sale can subtract without reaching zero.
        gm.carrotAmount = gm.beetAmount = gm.potatoAmount = 10;
        // Crops 1, 2 and 3 count as carrot, beet and sweet potato in the wheelbarrow's x, y and z.
        // Crop 4 is not counted.
        Play("call PlotManager.SaveCrop 1", "call PlotManager.SaveCrop 1", "call PlotManager.SaveCrop 2", "call PlotManager.SaveCrop 3", "call PlotManager.SaveCrop 4");
        Assert.Equal("(2.00, 1.00, 1.00)", Find<PlotManager>().wheelbarrowInventory.ToString());

        // Selling subtracts the load from the order, spawns one sold clone per crop and empties
        // the wheelbarrow.
        Play("call PlotManager.SellCrop");
        Assert.Equal((8, 9, 9), (gm.carrotAmount, gm.beetAmount, gm.potatoAmount));
        Assert.Equal((2, 1, 1), (Named("SoldCarrot(Clone)").Length, Named("SoldBeet(Clone)").Length, Named("SoldSweetPotato(Clone)").Length));
        Assert.Equal(Vector3.zero.ToString(), Find<PlotManager>().wheelbarrowInventory.ToString());
    }

    [Fact]
    public void MasterRollsTimedOrdersAndAFilledOrderStartsANewRoundWithTheTruck()
    {
        EnterFarm();
        var gm = Find<GameLoopManager>();
        // Entering as master starts the loop with a round time between minRoundTimer - 1 and
        // maxRoundTimer, which counts down by about the time waited.
        Assert.True(gm.loopStarted);
        Assert.Null(gm.truckAnimation.state);
        Assert.InRange(gm.roundTime, gm.minRoundTimer - 1, gm.maxRoundTimer);
        float left = gm.roundTime;
        Play("wait 0.5");
        Assert.InRange(left - gm.roundTime, 0.4f, 0.8f);

        for (int round = 0; round < 30; round++)
        {
            // Selling exactly the amounts asked fills the order. Each new order stays nonnegative
            // with at most 23 crops in all, and its time falls between minRoundTimer and
            // maxRoundTimer - 1. The truck animation has played by the end.
            gm.SellCrops(gm.carrotAmount, gm.beetAmount, gm.potatoAmount);
            Assert.True(gm.carrotAmount >= 0 && gm.beetAmount >= 0 && gm.potatoAmount >= 0);
            Assert.InRange(gm.carrotAmount + gm.beetAmount + gm.potatoAmount, 0, 23);
            Assert.InRange(gm.roundTime, gm.minRoundTimer, gm.maxRoundTimer - 1);
        }
        Assert.Equal("Base_Layer.Truck_Animation", gm.truckAnimation.state);
    }
}
