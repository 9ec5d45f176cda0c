/*
 * Drives the reactor core through its terminal, its slot-cell limit gizmos, fuel rod burn-up and a
 * full meltdown. Host.Core builds a core with a number of rods already placed, and Host.Click
 * presses a named gizmo on a building. Ticks are advanced between steps so the core's periodic
 * work runs before the asserts, which read the core's fields and inspect string directly.
 */
using System.Linq;
using RimWorld;
using Verse;
using Xunit;

namespace Rimushima.Tests
{
    public class ReactorTests
    {
        [Fact]
        public void CoreWithRodsTurbinesAndSetTerminalHeatsUpAndPutsOutPower()
        {
            Host.NewMap();
            reactorCore core = Host.Core(0, 2);
            ReactorControl terminal = Host.Spawn<ReactorControl>("ReactorControl", 10, 14);
            // Five presses of each set controlRodTo to 0.5 and targetTemp to 250, since each press
            // moves them by 0.1 and 50.
            for (int i = 0; i < 5; i++)
            {
                Host.Click(terminal, "Rods +0.1");
                Host.Click(terminal, "Temp +50");
            }
            Find.TickManager.DoTicks(1000);
            // With no rods in the slots the terminal settings alone give no heat and no power.
            Assert.Equal(0f, core.coreTemp);
            Assert.Equal(0f, core.GetComp<CompPowerPlant>().PowerOutput);

            // Fills every slot cell; with the default limit of 2 this places two rods, matching
            // fuelCount below.
            foreach (IntVec3 cell in core.AllSlotCellsList())
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("FuelRods")), cell);
            }
            Find.TickManager.DoTicks(1000);
            Assert.Equal(2, core.fuelCount);
            Assert.Equal(2, core.turbineCount);
            // Settles above the 250 target set by the five Temp presses.
            Assert.True(core.coreTemp > 250f);
            Assert.True(core.GetComp<CompPowerPlant>().PowerOutput > 100f);
            Assert.Contains("Core Temp " + core.coreTemp.ToString("0.000") + "C", core.GetInspectString());
            Assert.Contains("Fuel rod limit = 2", core.GetInspectString());
        }

        [Fact]
        public void TerminalLinksToTheCoreOnItsNetAndMovesItsTargets()
        {
            Host.NewMap();
            ReactorControl terminal = Host.Spawn<ReactorControl>("ReactorControl", 10, 14);
            ReactorControl elsewhere = Host.Spawn<ReactorControl>("ReactorControl", 30, 30);
            reactorCore core = Host.Core(0, 0);
            // The terminal links only while ticking, and the one at 30,30 is not on the core's net
            // so stays unlinked.
            Assert.Null(terminal.linkedCore);
            Find.TickManager.DoTicks(250);
            Assert.Same(core, terminal.linkedCore);
            Assert.Same(terminal, core.reactorControl);
            Assert.Null(elsewhere.linkedCore);

            // Twelve presses would reach 1.2, but controlRodTo stops at 1; likewise two Temp −50
            // presses from 50 stop at 0.
            for (int i = 0; i < 12; i++)
            {
                Host.Click(terminal, "Rods +0.1");
            }
            Assert.Equal(1f, core.controlRodTo);
            Host.Click(terminal, "Rods -0.1");
            // Compared to 4 places because 1 − 0.1 is not exact in float.
            Assert.Equal(0.9f, core.controlRodTo, 4);
            Host.Click(terminal, "Temp +50");
            Assert.Equal(50f, core.targetTemp);
            Host.Click(terminal, "Temp -50");
            Host.Click(terminal, "Temp -50");
            Assert.Equal(0f, core.targetTemp);
        }

        [Fact]
        public void LimitGizmosRemakeTheSlotCellsDownToOne()
        {
            Host.NewMap();
            reactorCore core = Host.Core(12, 0);
            Find.TickManager.DoTicks(100);
            Assert.Equal(12, core.fuelCount);
            // Raises the limit from 2 to 3: the slot cells become the first three fuel cells and
            // the slot group holds three of the twelve rods.
            Host.Click(core, "+1");
            Assert.Equal(core.AllFuelCells().Take(3), core.AllSlotCellsList());
            Assert.Equal(3, core.GetSlotGroup().HeldThings.Count());
            for (int i = 0; i < 4; i++)
            {
                Host.Click(core, "-1");
            }
            // Four presses from 3 would go below zero; the limit stops at 1.
            Assert.Equal(1, core.fuelRodLimit);
            Assert.Equal(core.AllFuelCells().Take(1), core.AllSlotCellsList());
            // Remaking the cells leaves a single slot group on the map, not a stale one beside the
            // new.
            Assert.Same(core.GetSlotGroup(), Find.Map.slotGroups.Single());
        }

        [Fact]
        public void RodBurnsOnlyInACoreAndTurnsIntoSpentRods()
        {
            Host.NewMap();
            reactorCore core = Host.Core(1, 0);
            FuelRod rod = (FuelRod)core.GetSlotGroup().HeldThings.Single();
            FuelRod loose = Host.Spawn<FuelRod>("FuelRods", 30, 30);
            Find.TickManager.DoTicks(250);
            // A rod in a core burns one fuel per tick, while the loose rod keeps its full fuel.
            Assert.Equal(rod.ticksTillSpent - 250, rod.fuel);
            Assert.Equal(loose.ticksTillSpent, loose.fuel);
            // A rod in a core takes its graphic from GraphicsLoader, while a loose rod uses its
            // def's graphic.
            Assert.Contains(rod.Graphic, GraphicsLoader.graphic);
            Assert.NotNull(loose.Graphic);
            Assert.Same(loose.def.graphic, loose.Graphic);

            rod.fuel = rod.ticksTillSpent / 2;
            Assert.EndsWith("Fuel remaining 50%", rod.GetInspectString());
            // 100 fuel runs out within the next 250 ticks, so the rod is destroyed and spent rods
            // take its cell beside the core.
            rod.fuel = 100;
            Find.TickManager.DoTicks(250);
            Assert.True(rod.Destroyed);
            Assert.Equal("SpentFuelRods", rod.Position.GetThingList().Single(t => t != core).def.defName);
        }

        [Fact]
        public void OverheatedCoreRunsTheMeltdownStagesInOrder()
        {
            Host.NewMap();
            // The third rod lies above the limit of 2, and melts all the same.
            reactorCore core = Host.Core(3, 0);
            Pawn pawn = Host.Spawn<Pawn>("Human", 20, 20);
            Find.Map.roofed.UnionWith(core.OccupiedRect().Cells);
            // With the rods fully withdrawn and the core roofed over, 1200 ticks reach meltdown
            // temperature and 3000 more run every stage up to fallout.
            core.controlRodTo = 1f;
            Find.TickManager.DoTicks(1200);
            Assert.True(core.meltdownTempReached);
            Find.TickManager.DoTicks(3000);

            Assert.Equal(reactorCore.MeltdownStage.radioactiveFallout, core.meltdownStage);
            Assert.DoesNotContain(Find.Map.things, t => t.def.defName == "FuelRods");
            Assert.True(pawn.health.hediffSet.HasHediff(HediffDef.Named("Radiation")));
            Assert.Empty(Find.Map.roofed);
            string[] stages = { "Explosion: Bomb", "Fire", "Roof collapse", "Explosion: Flame" };
            // Picks the log lines that start with a stage name and checks they came in this order,
            // bomb first and flame last.
            Assert.Equal(stages, Log.lines.Select(l => stages.FirstOrDefault(l.StartsWith)).Where(e => e != null));
        }
    }
}
