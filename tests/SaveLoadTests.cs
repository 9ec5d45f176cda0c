/*
 * Saves and reloads a map with Scribe.SaveAndLoadMap and checks that reactor, fuel rod, relay box
 * and dry cask state survive, and that a meltdown resumes from its saved stage. The core found
 * after loading is a new object, so asserts compare its fields with those of the object from
 * before the save.
 */
using System.Linq;
using RimWorld;
using Verse;
using Xunit;

namespace Rimushima.Tests
{
    public class SaveLoadTests
    {
        [Fact]
        public void SavedColonyLoadsWithItsState()
        {
            Host.NewMap();
            reactorCore core = Host.Core(2, 2);
            core.controlRodTo = 0.5f;
            core.targetTemp = 300f;
            core.crackedCore = true;
            core.settings.Priority = StoragePriority.Important;
            // Raises the fuel rod limit from 2 to 3, which loaded.fuelRodLimit must keep.
            Host.Click(core, "+1");
            FuelRod rod = Host.Spawn<FuelRod>("FuelRods", 30, 30);
            rod.fuel = rod.ticksTillSpent / 2;
            magicBox box = Host.Spawn<magicBox>("magicBox", 40, 40);
            box.conduitNet = magicBox.ConduitNet.Red;
            Building_DryCask cask = Host.Spawn<Building_DryCask>("DryCask", 50, 50);
            cask.TryAcceptThing(ThingMaker.MakeThing(ThingDef.Named("SpentFuelRods")), true);
            // Ticks before saving so coreTemp, controlRod and lastTickPower hold values worth
            // comparing.
            Find.TickManager.DoTicks(500);

            Scribe.SaveAndLoadMap();
            reactorCore loaded = Find.Map.things.OfType<reactorCore>().Single();
            Assert.NotSame(core, loaded);
            Assert.Equal(core.coreTemp, loaded.coreTemp);
            Assert.Equal(core.controlRod, loaded.controlRod);
            Assert.Equal(core.lastTickPower, loaded.lastTickPower);
            Assert.Equal(0.5f, loaded.controlRodTo);
            Assert.Equal(300f, loaded.targetTemp);
            Assert.Equal(3, loaded.fuelRodLimit);
            Assert.True(loaded.crackedCore);
            Assert.Equal(StoragePriority.Important, loaded.settings.Priority);
            Assert.Equal(rod.fuel, Find.Map.things.OfType<FuelRod>().Single(r => r.Position == rod.Position).fuel);
            Assert.Equal(magicBox.ConduitNet.Red, Find.Map.things.OfType<magicBox>().Single().conduitNet);
            Assert.Equal("SpentFuelRods", Find.Map.things.OfType<Building_DryCask>().Single().container.innerList.Single().def.defName);
            Find.TickManager.DoTicks(100);
            // After 100 more ticks the loaded core counts its two rods again.
            Assert.Equal(2, loaded.fuelCount);
        }

        [Fact]
        public void MeltdownGoesOnFromItsStageAfterLoad()
        {
            Host.NewMap();
            reactorCore core = Host.Core(2, 0);
            // Starts the meltdown directly; 1000 ticks bring it to the radiationLeak stage.
            core.meltdownTempReached = true;
            Find.TickManager.DoTicks(1000);
            Assert.Equal(reactorCore.MeltdownStage.radiationLeak, core.meltdownStage);
            // Clears the log so the check below sees only lines written after the load: a bomb
            // line there would mean the earlier stage ran again.
            Log.lines.Clear();

            Scribe.SaveAndLoadMap();
            Assert.Equal(core.meltdownStage, Find.Map.things.OfType<reactorCore>().Single().meltdownStage);
            Find.TickManager.DoTicks(300);
            Assert.DoesNotContain(Log.lines, l => l.StartsWith("Explosion: Bomb"));
        }
    }
}
