using System.Linq;
using RimWorld;
using Verse;
using Xunit;

namespace Rimushima.Tests
{
    public class IncidentTests
    {
        /// <summary>
        /// Runs the named def's worker with empty parms; the worker is made once per def and then
        /// reused.
        /// </summary>
        private static bool Execute(string defName)
        {
            return DefDatabase<IncidentDef>.GetNamed(defName).Worker.TryExecute(new IncidentParms());
        }

        private static Filth FilthOf(string defName)
        {
            // Single fails the test unless exactly one filth of that def is on the map.
            return Find.Map.things.OfType<Filth>().Single(f => f.def.defName == defName);
        }

        [Fact]
        public void EachIncidentActsOnAColonyCoreAndSendsItsLetter()
        {
            Host.NewMap();
            // With no core on the map, every incident must refuse.
            foreach (IncidentDef def in DefDatabase<IncidentDef>.AllDefs)
            {
                Assert.False(def.Worker.TryExecute(new IncidentParms()));
            }
            Assert.DoesNotContain(Log.lines, l => l.StartsWith("Letter"));

            reactorCore core = Host.Core(12, 0);
            Find.TickManager.DoTicks(100);
            core.coreStability = -1f;
            Assert.True(Execute("CoolantLeak"));
            Assert.True(Execute("RadioactiveCoolantLeak"));
            Assert.True(Execute("RadioactiveDust"));
            foreach (string filth in new[] { "Coolant", "RadioactiveCoolant", "RadioactiveDust" })
            {
                // Thickness starts at 1, so 15 means the one filth was thickened 14 times.
                Assert.Equal(15, FilthOf(filth).thickness);
                Assert.Contains(FilthOf(filth).Position, core.OccupiedRect().EdgeCells);
            }
            Assert.True(Execute("CrackedFuelrod"));
            Assert.Contains(Find.Map.things.Single(t => t.def.defName == "FuelRodsCracked").Position, core.AllSlotCellsList());
            Assert.True(Execute("CrackedCore"));
            Assert.True(core.crackedCore);
            Assert.True(Execute("SteamBurst"));
            // The steam burst's explosion comes later: after 150 more ticks, a Bomb explosion must
            // be in the log.
            Find.TickManager.DoTicks(150);
            Assert.Contains(Log.lines, l => l.StartsWith("Explosion: Bomb"));
            foreach (IncidentDef def in DefDatabase<IncidentDef>.AllDefs)
            {
                Assert.Contains("Letter: " + def.letterLabel + ": " + def.letterText, Log.lines);
            }
        }

        [Fact]
        public void IncidentFailsWithoutALetterWhenTheCoreRefuses()
        {
            Host.NewMap();
            reactorCore core = Host.Core(4, 0);
            Find.TickManager.DoTicks(100);
            core.coreStability = -1f;
            // With 4 rods, both of these refuse at stability -1, and the crack refuses at
            // stability 1.
            Assert.False(Execute("SteamBurst"));
            Assert.False(Execute("CoolantLeak"));
            core.coreStability = 1f;
            Assert.False(Execute("CrackedFuelrod"));
            Assert.DoesNotContain(Log.lines, l => l.StartsWith("Letter"));
        }

        [Fact]
        public void RodAboveALoweredLimitCanCrack()
        {
            Host.NewMap();
            reactorCore core = Host.Core(0, 0);
            // Index 5 is the sixth fuel cell in slot order, and it holds the only rod.
            IntVec3 aboveLimit = core.AllFuelCells().ElementAt(5);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("FuelRods")), aboveLimit);
            Find.TickManager.DoTicks(100);
            core.coreStability = -1f;
            Assert.True(Execute("CrackedFuelrod"));
            // The core is left out, so the one other thing in that cell must be the cracked rod.
            Assert.Equal("FuelRodsCracked", aboveLimit.GetThingList().Single(t => t != core).def.defName);
        }
    }
}
