// Stand-in for the host game's things: cells, things and their comps, making and spawning them,
// and the small helpers that the mod calls on them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI;

namespace Verse
{
    public struct IntVec3
    {
        public int x;
        public int y;
        public int z;

        public IntVec3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float LengthHorizontal
        {
            get
            {
                return (float)Math.Sqrt(x * x + z * z);
            }
        }

        public static IntVec3 operator +(IntVec3 a, IntVec3 b)
        {
            return new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static IntVec3 operator -(IntVec3 a, IntVec3 b)
        {
            return new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static bool operator ==(IntVec3 a, IntVec3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(IntVec3 a, IntVec3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is IntVec3 && this == (IntVec3)obj;
        }

        public override int GetHashCode()
        {
            return x * 7919 + z;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    public struct IntVec2
    {
        public int x;
        public int z;

        public IntVec2(int x, int z)
        {
            this.x = x;
            this.z = z;
        }
    }

    public struct CellRect
    {
        public int minX;
        public int minZ;
        public int maxX;
        public int maxZ;

        public IntVec3 BottomLeft
        {
            get
            {
                return new IntVec3(minX, 0, minZ);
            }
        }

        public IEnumerable<IntVec3> Cells
        {
            get
            {
                for (int z = minZ; z <= maxZ; z++)
                {
                    for (int x = minX; x <= maxX; x++)
                    {
                        yield return new IntVec3(x, 0, z);
                    }
                }
            }
        }

        public IEnumerable<IntVec3> EdgeCells
        {
            get
            {
                CellRect rect = this;
                return Cells.Where(c => c.x == rect.minX || c.x == rect.maxX || c.z == rect.minZ || c.z == rect.maxZ);
            }
        }

        public IntVec3 RandomCell
        {
            get
            {
                return new IntVec3(Rand.Range(minX, maxX + 1), 0, Rand.Range(minZ, maxZ + 1));
            }
        }

        public CellRect ExpandedBy(int dist)
        {
            return new CellRect { minX = minX - dist, minZ = minZ - dist, maxX = maxX + dist, maxZ = maxZ + dist };
        }

        public bool Overlaps(CellRect other)
        {
            return minX <= other.maxX && other.minX <= maxX && minZ <= other.maxZ && other.minZ <= maxZ;
        }
    }

    public enum DestroyMode
    {
        Vanish
    }

    public class Thing : IExposable
    {
        public ThingDef def;
        public int stackCount = 1;
        public Faction Faction;
        public bool forbidden;
        public bool Spawned;
        public bool Destroyed;
        private IntVec3 positionInt;

        /// <summary>
        /// Setting it on a spawned thing moves the thing on the map.
        /// </summary>
        public IntVec3 Position
        {
            get
            {
                return positionInt;
            }
            set
            {
                bool spawned = Spawned;
                if (spawned)
                {
                    Find.Map.Deregister(this);
                }
                positionInt = value;
                if (spawned)
                {
                    Find.Map.Register(this);
                }
            }
        }

        /// <summary>
        /// The cells the thing covers: its size, with Position at the centre (left of and below
        /// it for even sizes).
        /// </summary>
        public CellRect OccupiedRect()
        {
            // Rotation is not taken into account here. The game swaps the x and z sizes for things
            // turned a quarter turn. Example: size 6 at x 10 gives minX 10 - 5/2 = 8 and maxX 13.
            int minX = positionInt.x - (def.size.x - 1) / 2;
            int minZ = positionInt.z - (def.size.z - 1) / 2;
            return new CellRect { minX = minX, minZ = minZ, maxX = minX + def.size.x - 1, maxZ = minZ + def.size.z - 1 };
        }

        public string LabelCap
        {
            get
            {
                // Capitalises def.label only. The game's label also carries details such as the
                // stack count.
                return def.label.Substring(0, 1).ToUpperInvariant() + def.label.Substring(1);
            }
        }

        public Vector3 DrawPos
        {
            get
            {
                return Gen.TrueCenter(this);
            }
        }

        public virtual Graphic Graphic
        {
            get
            {
                return def.graphic;
            }
        }

        public virtual void PostMake()
        {
        }

        public virtual void SpawnSetup()
        {
            Find.Map.Register(this);
        }

        public virtual void DeSpawn()
        {
            Find.Map.Deregister(this);
        }

        public virtual void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            if (Spawned)
            {
                DeSpawn();
            }
            Destroyed = true;
        }

        public virtual void Tick()
        {
        }

        public virtual void TickRare()
        {
        }

        public virtual void ExposeData()
        {
            Scribe_Values.LookValue(ref def, "def");
            Scribe_Values.LookValue(ref positionInt, "position");
            Scribe_Values.LookValue(ref stackCount, "stackCount", 1);
            Scribe_Values.LookValue(ref Faction, "faction");
        }

        public virtual string GetInspectString()
        {
            return "";
        }

        public virtual IEnumerable<Gizmo> GetGizmos()
        {
            yield break;
        }
    }

    public class ThingWithComps : Thing
    {
        public List<ThingComp> comps = new List<ThingComp>();

        public T GetComp<T>() where T : ThingComp
        {
            return comps.OfType<T>().FirstOrDefault();
        }
    }

    public class ThingComp
    {
        public ThingWithComps parent;
    }

    public class CompProperties
    {
        public Type compClass = typeof(ThingComp);
    }

    public class Building : ThingWithComps
    {
        public IntVec3 InteractionCell
        {
            get
            {
                return Position + def.interactionCellOffset;
            }
        }
    }

    public class Pawn : ThingWithComps
    {
        public Pawn_HealthTracker health = new Pawn_HealthTracker();
        public Pawn_CarryTracker carrier = new Pawn_CarryTracker();
        public Pawn_JobTracker jobs;

        public Pawn()
        {
            jobs = new Pawn_JobTracker { pawn = this };
        }
    }

    public static class ThingMaker
    {
        /// <summary>
        /// Makes the def's thingClass with the def's comps, then calls PostMake.
        /// </summary>
        public static Thing MakeThing(ThingDef def, ThingDef stuff = null)
        {
            // stuff is ignored, so the made thing has no stuff. The game records the stuff on the
            // thing.
            Thing thing = (Thing)Activator.CreateInstance(def.thingClass);
            thing.def = def;
            ThingWithComps withComps = thing as ThingWithComps;
            if (withComps != null)
            {
                foreach (CompProperties props in def.comps)
                {
                    ThingComp comp = (ThingComp)Activator.CreateInstance(props.compClass);
                    comp.parent = withComps;
                    withComps.comps.Add(comp);
                }
            }
            thing.PostMake();
            return thing;
        }
    }

    public static class GenSpawn
    {
        public static Thing Spawn(Thing newThing, IntVec3 loc)
        {
            newThing.Position = loc;
            newThing.SpawnSetup();
            return newThing;
        }
    }

    public static class GridsUtility
    {
        public static List<Thing> GetThingList(this IntVec3 c)
        {
            return Find.Map.ThingsAt(c);
        }

        public static Thing GetFirstThing(this IntVec3 c, ThingDef def)
        {
            return c.GetThingList().FirstOrDefault(t => t.def == def);
        }

        public static float GetTemperature(this IntVec3 c)
        {
            // One map-wide value for every cell. The game reads the temperature of the cell's
            // room.
            return Find.Map.temperature;
        }

        public static bool UsesOutdoorTemperature(this IntVec3 c)
        {
            // Any cell not in roofed counts as outdoors. The game decides this by the cell's room.
            return !Find.Map.roofed.Contains(c);
        }
    }

    public static class Gen
    {
        public static Vector3 TrueCenter(Thing t)
        {
            CellRect rect = t.OccupiedRect();
            return new Vector3((rect.minX + rect.maxX + 1) / 2f, 0f, (rect.minZ + rect.maxZ + 1) / 2f);
        }
    }

    public static class GenText
    {
        public static string ToStringTemperature(this float celsius, string format)
        {
            return celsius.ToString(format, CultureInfo.InvariantCulture) + "C";
        }

        public static string ToStringPercent(this float f)
        {
            return (f * 100f).ToString("F0", CultureInfo.InvariantCulture) + "%";
        }
    }

    public static class Vector2Utility
    {
        public static Vector2 RotatedBy(this Vector2 v, float angle)
        {
            double radians = angle * Math.PI / 180.0;
            return new Vector2((float)(v.x * Math.Cos(radians) - v.y * Math.Sin(radians)), (float)(v.x * Math.Sin(radians) + v.y * Math.Cos(radians)));
        }
    }

    /// <summary>
    /// The one seedable generator that Rand and UnityEngine.Random draw from. The int form leaves
    /// out max.
    /// </summary>
    public static class Rand
    {
        private static System.Random random = new System.Random();

        public static int Seed
        {
            set
            {
                random = new System.Random(value);
            }
        }

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class GenCollection
    {
        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            List<T> list = source.ToList();
            return list[Rand.Range(0, list.Count)];
        }
    }
}
