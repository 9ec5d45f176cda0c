// Stand-in for the host game's current map. One Map object also stands in for the managers and
// listers that Find hands out: ticks, things, buildings, pawns, slot groups and map conditions.
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public class Map
    {
        public int TicksGame;
        /// <summary>
        /// One temperature for the whole map; the game keeps a temperature for each room.
        /// </summary>
        public float temperature = 21f;
        public List<Thing> things = new List<Thing>();
        public Dictionary<IntVec3, List<Thing>> thingGrid = new Dictionary<IntVec3, List<Thing>>();
        public HashSet<IntVec3> roofed = new HashSet<IntVec3>();
        public List<SlotGroup> slotGroups = new List<SlotGroup>();
        public List<MapCondition> conditions = new List<MapCondition>();
        public Dictionary<Thing, Pawn> reservations = new Dictionary<Thing, Pawn>();

        public List<Pawn> AllPawnsSpawned
        {
            get
            {
                return things.OfType<Pawn>().ToList();
            }
        }

        public List<Thing> ThingsAt(IntVec3 c)
        {
            List<Thing> list;
            if (!thingGrid.TryGetValue(c, out list))
            {
                list = new List<Thing>();
                thingGrid[c] = list;
            }
            return list;
        }

        /// <summary>
        /// Indexes the thing by every cell it occupies; power nets are remade for a power thing.
        /// </summary>
        public void Register(Thing thing)
        {
            things.Add(thing);
            thing.Spawned = true;
            foreach (IntVec3 c in thing.OccupiedRect().Cells)
            {
                ThingsAt(c).Add(thing);
            }
            RebuildPowerNets(thing);
        }

        public void Deregister(Thing thing)
        {
            things.Remove(thing);
            thing.Spawned = false;
            foreach (IntVec3 c in thing.OccupiedRect().Cells)
            {
                ThingsAt(c).Remove(thing);
            }
            reservations.Remove(thing);
            RebuildPowerNets(thing);
        }

        /// <summary>
        /// Power things whose occupied cells touch share one net; a lone one has a net of its own.
        /// </summary>
        private void RebuildPowerNets(Thing changed)
        {
            ThingWithComps withComps = changed as ThingWithComps;
            if (withComps == null || withComps.GetComp<CompPower>() == null)
            {
                return;
            }
            withComps.GetComp<CompPower>().transNet = null;
            List<CompPower> left = things.OfType<ThingWithComps>().Select(t => t.GetComp<CompPower>()).Where(c => c != null).ToList();
            while (left.Count > 0)
            {
                PowerNet net = new PowerNet();
                net.transmitters.Add(left[0]);
                left.RemoveAt(0);
                for (int i = 0; i < net.transmitters.Count; i++)
                {
                    // Nets form from touching alone, with each occupied rectangle grown by one
                    // cell, whereas the game joins buildings through power-transmitting buildings
                    // such as conduits and through power connectors.
                    CellRect near = net.transmitters[i].parent.OccupiedRect().ExpandedBy(1);
                    List<CompPower> touching = left.Where(c => near.Overlaps(c.parent.OccupiedRect())).ToList();
                    net.transmitters.AddRange(touching);
                    left.RemoveAll(touching.Contains);
                }
                foreach (CompPower comp in net.transmitters)
                {
                    comp.transNet = net;
                }
            }
        }

        public List<Thing> ThingsMatching(ThingRequest request)
        {
            // Matches on singleDef alone; a request by thing group, which the game's ThingRequest
            // also allows, has no counterpart here.
            return things.Where(t => t.def == request.singleDef).ToList();
        }

        public IEnumerable<Building> AllBuildingsColonistOfDef(ThingDef def)
        {
            return AllBuildingsColonistOfClass<Building>().Where(b => b.def == def);
        }

        public IEnumerable<T> AllBuildingsColonistOfClass<T>() where T : Building
        {
            return things.OfType<T>().Where(b => b.Faction == Faction.OfPlayer);
        }

        public void RemoveGroup(SlotGroup group)
        {
            slotGroups.Remove(group);
        }

        public MapCondition GetActiveCondition(MapConditionDef def)
        {
            return conditions.FirstOrDefault(c => c.def == def);
        }

        public void RegisterCondition(MapCondition condition)
        {
            conditions.Add(condition);
        }

        /// <summary>
        /// Runs game ticks: things that tick every tick, rare tickers every 250 ticks, active map
        /// conditions, each pawn's hediff givers every 60 ticks and the pawns' jobs.
        /// </summary>
        public void DoTicks(int count)
        {
            for (int i = 0; i < count; i++)
            {
                TicksGame++;
                foreach (Thing thing in things.ToList().Where(t => t.Spawned))
                {
                    if (thing.def.tickerType == TickerType.Normal)
                    {
                        thing.Tick();
                    }
                    else if (thing.def.tickerType == TickerType.Rare && TicksGame % 250 == 0)
                    {
                        thing.TickRare();
                    }
                }
                foreach (MapCondition condition in conditions.ToList())
                {
                    condition.MapConditionTick();
                }
                foreach (Pawn pawn in AllPawnsSpawned)
                {
                    if (TicksGame % 60 == 0)
                    {
                        foreach (Hediff hediff in pawn.health.hediffSet.hediffs.ToList())
                        {
                            foreach (HediffGiver giver in hediff.def.hediffGivers)
                            {
                                giver.CheckGiveEverySecond(pawn);
                            }
                        }
                    }
                    pawn.jobs.JobTrackerTick();
                }
            }
        }
    }

    public static class Find
    {
        public static Map Map = new Map();

        public static Map TickManager
        {
            get
            {
                return Map;
            }
        }

        public static Map ListerThings
        {
            get
            {
                return Map;
            }
        }

        public static Map ListerBuildings
        {
            get
            {
                return Map;
            }
        }

        public static Map MapPawns
        {
            get
            {
                return Map;
            }
        }

        public static Map SlotGroupManager
        {
            get
            {
                return Map;
            }
        }

        public static Map MapConditionManager
        {
            get
            {
                return Map;
            }
        }
    }

    public struct ThingRequest
    {
        public ThingDef singleDef;

        public static ThingRequest ForDef(ThingDef singleDef)
        {
            return new ThingRequest { singleDef = singleDef };
        }
    }
}
