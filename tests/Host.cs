using System;
using System.IO;
using System.Linq;
using RimWorld;
using Verse;
using Xunit;

// The stand-in host keeps one current map, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rimushima.Tests
{
    public static class Host
    {
        /// <summary>
        /// Loads the mod from the repository as the game's startup does (once), and starts a new
        /// map.
        /// </summary>
        public static void NewMap()
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "Defs")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            LoadedModManager.LoadMod(dir);
            Find.Map = new Map();
            Log.lines.Clear();
            Rand.Seed = 1;
        }

        public static T Spawn<T>(string defName, int x, int z) where T : Thing
        {
            Thing thing = ThingMaker.MakeThing(ThingDef.Named(defName));
            thing.Faction = Faction.OfPlayer;
            return (T)GenSpawn.Spawn(thing, new IntVec3(x, 0, z));
        }

        public static void Click(Thing thing, string label)
        {
            thing.GetGizmos().OfType<Command_Action>().First(c => c.defaultLabel == label).action();
        }

        /// <summary>
        /// A core at (10, 10), covering 8 to 13, with rods in the first of its twelve fuel cells
        /// (in slot cell order), and turbines on its power net.
        /// </summary>
        public static reactorCore Core(int rods, int turbines)
        {
            reactorCore core = Spawn<reactorCore>("ReactorCore", 10, 10);
            foreach (IntVec3 cell in core.AllFuelCells().Take(rods))
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("FuelRods")), cell);
            }
            for (int i = 0; i < turbines; i++)
            {
                Spawn<Turbine>("Turbine", 14, 8 + 2 * i);
            }
            return core;
        }
    }
}
