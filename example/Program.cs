// The start: does the game's part. It loads the mod in the current folder into the stand-in host,
// builds a small colony around a reactor core, sets the control terminal through its gizmos and
// prints the core's inspect string and power output while the game ticks.
using System;
using System.IO;
using System.Linq;
using RimWorld;
using Verse;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            LoadedModManager.LoadMod(Directory.GetCurrentDirectory());
            Spawn("Human", new IntVec3(2, 0, 2));
            // The core covers x and z 8 to 13; the others touch it, so they share its power net.
            ThingWithComps core = Spawn("ReactorCore", new IntVec3(10, 0, 10));
            foreach (IntVec3 cell in ((ISlotGroupParent)core).AllSlotCellsList())
            {
                Spawn("FuelRods", cell);
            }
            Spawn("Turbine", new IntVec3(14, 0, 10));
            Spawn("Turbine", new IntVec3(14, 0, 12));
            Spawn("CoolingTower", new IntVec3(6, 0, 10));
            Thing terminal = Spawn("ReactorControl", new IntVec3(10, 0, 14));
            foreach (string label in new[] { "Rods +0.1", "Rods +0.1", "Rods +0.1", "Rods +0.1", "Rods +0.1", "Temp +50", "Temp +50", "Temp +50", "Temp +50", "Temp +50", "Temp +50" })
            {
                terminal.GetGizmos().OfType<Command_Action>().First(c => c.defaultLabel == label).action();
            }
            for (int i = 0; i < 5; i++)
            {
                Find.TickManager.DoTicks(300);
                Console.WriteLine("Tick " + Find.TickManager.TicksGame + ": " + core.GetInspectString().Replace(Environment.NewLine, ", ") + ", power output " + core.GetComp<CompPowerPlant>().PowerOutput.ToString("F0"));
            }
        }

        private static ThingWithComps Spawn(string defName, IntVec3 cell)
        {
            Thing thing = ThingMaker.MakeThing(ThingDef.Named(defName));
            thing.Faction = Faction.OfPlayer;
            return (ThingWithComps)GenSpawn.Spawn(thing, cell);
        }
    }
}
