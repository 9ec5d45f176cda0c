/*
 * Checks the StoreNuclearWaste work giver: a colonist hauls spent rods into an empty dry cask, and
 * with no empty usable cask no job is given and the fail reason is set.
 */
using System.Linq;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

namespace Rimushima.Tests
{
    public class WasteTests
    {
        private static WorkGiverDef StoreNuclearWaste
        {
            get
            {
                // Looked up by name on each access.
                return DefDatabase<WorkGiverDef>.GetNamed("StoreNuclearWaste");
            }
        }

        [Fact]
        public void ColonistHaulsSpentRodsIntoAnEmptyCask()
        {
            Host.NewMap();
            Thing rods = Host.Spawn<Thing>("SpentFuelRods", 5, 5);
            Building_DryCask cask = Host.Spawn<Building_DryCask>("DryCask", 10, 5);
            Pawn pawn = Host.Spawn<Pawn>("Human", 0, 0);
            // The job is taken at once; 300 ticks are enough to walk, carry the rods 5 cells and
            // unload, ending with the pawn on the cask's cell holding nothing.
            Assert.Equal("HaulToCask", pawn.jobs.TryTakeWork(StoreNuclearWaste).def.defName);
            Find.TickManager.DoTicks(300);
            Assert.Null(pawn.jobs.curJob);
            Assert.Same(rods, cask.container.innerList.Single());
            Assert.False(rods.Spawned);
            Assert.Null(pawn.carrier.CarriedThing);
            Assert.Equal(cask.Position, pawn.Position);
        }

        [Fact]
        public void NoJobButTheReasonWithoutAnEmptyUsableCask()
        {
            Host.NewMap();
            Pawn pawn = Host.Spawn<Pawn>("Human", 0, 0);
            // With no spent rods and no cask on the map, the scanner skips the pawn.
            Assert.True(((WorkGiver_Scanner)StoreNuclearWaste.Worker).ShouldSkip(pawn));
            Host.Spawn<Thing>("SpentFuelRods", 5, 5);
            Building_DryCask loaded = Host.Spawn<Building_DryCask>("DryCask", 10, 5);
            Assert.True(loaded.TryAcceptThing(ThingMaker.MakeThing(ThingDef.Named("SpentFuelRods")), true));
            // A cask takes one load of spent rods and refuses a second, so it is no longer empty.
            Assert.False(loaded.TryAcceptThing(ThingMaker.MakeThing(ThingDef.Named("SpentFuelRods")), true));
            Host.Spawn<Building_DryCask>("DryCask", 12, 5).forbidden = true;
            // Clears any earlier reason so the one read below comes from this call.
            JobFailReason.Is(null);
            Assert.Null(pawn.jobs.TryTakeWork(StoreNuclearWaste));
            Assert.Equal("No Empty dry cask", JobFailReason.Reason);
        }
    }
}
