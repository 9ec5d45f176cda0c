// Stand-in for the host game's RimWorld layer: power, storage, incidents, map conditions,
// health, effects (written to the log), sounds and gizmos (which do nothing here).
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace RimWorld
{
    public class Faction
    {
        public static Faction OfPlayer = new Faction();
    }

    public class CompPower : ThingComp
    {
        public PowerNet transNet;

        /// <summary>
        /// Gives only transNet. In the game, a comp that has no net of its own takes its
        /// connector's net.
        /// </summary>
        public PowerNet PowerNet
        {
            get
            {
                return transNet;
            }
        }
    }

    public class CompPowerTrader : CompPower
    {
        public float PowerOutput;
    }

    public class CompPowerPlant : CompPowerTrader
    {
    }

    public class CompBreakdownable : ThingComp
    {
        public bool BrokenDown;
    }

    public class CompGlower : ThingComp
    {
    }

    public class PowerNet
    {
        public List<CompPower> transmitters = new List<CompPower>();

        /// <summary>
        /// Sums every trader's PowerOutput with no check that the trader is on and no per-tick
        /// scaling. The game counts only powered comps and converts watts to energy per tick.
        /// </summary>
        public float CurrentEnergyGainRate()
        {
            return transmitters.OfType<CompPowerTrader>().Sum(c => c.PowerOutput);
        }
    }

    public interface IStoreSettingsParent
    {
        StorageSettings GetStoreSettings();
    }

    public interface ISlotGroupParent : IStoreSettingsParent
    {
        List<IntVec3> AllSlotCellsList();
    }

    public enum StoragePriority
    {
        Low,
        Normal,
        Important
    }

    public class StorageSettings : IExposable
    {
        public IStoreSettingsParent owner;
        public StoragePriority Priority = StoragePriority.Normal;

        public StorageSettings(IStoreSettingsParent owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Copies only Priority. The game also copies the item filter.
        /// </summary>
        public void CopyFrom(StorageSettings other)
        {
            Priority = other.Priority;
        }

        public void ExposeData()
        {
            Scribe_Values.LookValue(ref Priority, "priority", StoragePriority.Normal);
        }
    }

    /// <summary>
    /// The storage cells of a parent, registered with the map while the parent has them.
    /// </summary>
    public class SlotGroup
    {
        public ISlotGroupParent parent;

        public SlotGroup(ISlotGroupParent parent)
        {
            this.parent = parent;
            Find.SlotGroupManager.slotGroups.Add(this);
        }

        public IEnumerable<Thing> HeldThings
        {
            get
            {
                return parent.AllSlotCellsList().SelectMany(c => c.GetThingList().ToList()).Where(t => !(t is Building) && !(t is Pawn));
            }
        }

        public void Notify_ParentDestroying()
        {
            Find.SlotGroupManager.RemoveGroup(this);
        }
    }

    public class ConceptDef : Def
    {
    }

    public enum OpportunityType
    {
        GoodToKnow
    }

    public static class LessonAutoActivator
    {
        public static void TeachOpportunity(ConceptDef conc, OpportunityType opp)
        {
        }
    }

    public class IncidentParms
    {
    }

    public class IncidentDef : Def
    {
        public Type workerClass;
        public string letterLabel;
        public string letterText;
        private IncidentWorker worker;

        public IncidentWorker Worker
        {
            get
            {
                if (worker == null)
                {
                    worker = (IncidentWorker)Activator.CreateInstance(workerClass);
                    worker.def = this;
                }
                return worker;
            }
        }
    }

    public class IncidentWorker
    {
        public IncidentDef def;

        public virtual bool TryExecute(IncidentParms parms)
        {
            return false;
        }

        /// <summary>
        /// Writes "Letter: label: text" to the log instead of placing a letter in the game's letter
        /// stack. The tests match this exact text.
        /// </summary>
        protected void SendStandardLetter()
        {
            Log.Message("Letter: " + def.letterLabel + ": " + def.letterText);
        }
    }

    public class MapConditionDef : Def
    {
        public Type conditionClass = typeof(MapCondition);

        public static MapConditionDef Named(string defName)
        {
            return DefDatabase<MapConditionDef>.GetNamed(defName);
        }
    }

    public class MapCondition
    {
        public MapConditionDef def;

        public virtual void MapConditionTick()
        {
        }

        public void End()
        {
            Find.MapConditionManager.conditions.Remove(this);
        }
    }

    public static class MapConditionMaker
    {
        /// <summary>
        /// duration and ticksToFade are ignored, so the condition gets no length. The game's maker
        /// sets the condition's duration.
        /// </summary>
        public static MapCondition MakeCondition(MapConditionDef def, int duration, int ticksToFade)
        {
            MapCondition condition = (MapCondition)Activator.CreateInstance(def.conditionClass);
            condition.def = def;
            return condition;
        }
    }

    public class HediffDef : Def
    {
        public List<HediffGiver> hediffGivers = new List<HediffGiver>();

        public static HediffDef Named(string defName)
        {
            return DefDatabase<HediffDef>.GetNamed(defName);
        }
    }

    public class Hediff
    {
        public HediffDef def;
        public float Severity;
    }

    public class HediffSet
    {
        public List<Hediff> hediffs = new List<Hediff>();

        public Hediff GetFirstHediffOfDef(HediffDef def)
        {
            return hediffs.FirstOrDefault(h => h.def == def);
        }

        public bool HasHediff(HediffDef def)
        {
            return GetFirstHediffOfDef(def) != null;
        }
    }

    public class Pawn_HealthTracker
    {
        public HediffSet hediffSet = new HediffSet();
    }

    public class HediffGiver
    {
        public virtual bool CheckGiveEverySecond(Pawn pawn)
        {
            return false;
        }
    }

    public static class HealthUtility
    {
        /// <summary>
        /// Raises the hediff's severity by sevOffset, adding the hediff when the pawn lacks it.
        /// </summary>
        public static void AdjustSeverity(Pawn pawn, HediffDef hdDef, float sevOffset)
        {
            Hediff hediff = pawn.health.hediffSet.GetFirstHediffOfDef(hdDef);
            if (hediff == null)
            {
                hediff = new Hediff { def = hdDef };
                pawn.health.hediffSet.hediffs.Add(hediff);
            }
            hediff.Severity += sevOffset;
        }
    }

    public class Filth : Thing
    {
        public int thickness = 1;

        public virtual void ThickenFilth()
        {
            thickness++;
        }
    }

    public static class MoteMaker
    {
        /// <summary>
        /// These three have empty bodies, so no mote appears. The game throws a visual mote at the
        /// location.
        /// </summary>
        public static void ThrowMicroSparks(Vector3 loc)
        {
        }

        public static void ThrowHeatGlow(IntVec3 c, float size)
        {
        }

        public static void ThrowSmoke(Vector3 loc, float size)
        {
        }
    }

    public class DamageDef : Def
    {
    }

    public static class DamageDefOf
    {
        public static DamageDef Bomb = new DamageDef { defName = "Bomb" };
        public static DamageDef Flame = new DamageDef { defName = "Flame" };
    }

    public static class GenExplosion
    {
        /// <summary>
        /// Only logs. No cell or thing takes damage, unlike the game's explosion.
        /// </summary>
        public static void DoExplosion(IntVec3 center, float radius, DamageDef damType, Thing instigator)
        {
            Log.Message("Explosion: " + damType.defName + " at " + center + ", radius " + radius);
        }
    }

    public static class FireUtility
    {
        /// <summary>
        /// Only logs and returns true. No fire is spawned on t.
        /// </summary>
        public static bool TryAttachFire(Thing t, float fireSize)
        {
            Log.Message("Fire: attached to " + t.LabelCap + ", size " + fireSize);
            return true;
        }
    }

    public static class GenDate
    {
        public static float TicksToSeconds(int numTicks)
        {
            return numTicks / 60f;
        }
    }

    public class SoundDef : Def
    {
    }

    public static class SoundDefOf
    {
        public static SoundDef HissSmall = new SoundDef { defName = "HissSmall" };
    }

    public struct StatRequest
    {
    }

    public abstract class StatPart
    {
        public abstract void TransformValue(StatRequest req, ref float val);

        public abstract string ExplanationPart(StatRequest req);
    }

    public class Gizmo
    {
    }

    public class KeyBindingDef : Def
    {
    }

    public static class KeyBindingDefOf
    {
        public static KeyBindingDef Misc2 = new KeyBindingDef { defName = "Misc2" };
        public static KeyBindingDef Misc3 = new KeyBindingDef { defName = "Misc3" };
    }

    /// <summary>
    /// A button; a click runs its action.
    /// </summary>
    public class Command_Action : Gizmo
    {
        public Action action;
        public string defaultLabel;
        public string defaultDesc;
        public KeyBindingDef hotKey;
        public Texture2D icon;
    }

    public class WorkGiverDef : Def
    {
        public Type giverClass;
        private WorkGiver worker;

        public WorkGiver Worker
        {
            get
            {
                if (worker == null)
                {
                    worker = (WorkGiver)Activator.CreateInstance(giverClass);
                    worker.def = this;
                }
                return worker;
            }
        }
    }

    public class WorkGiver
    {
        public WorkGiverDef def;
    }

    public class WorkGiver_Scanner : WorkGiver
    {
        public virtual ThingRequest PotentialWorkThingRequest
        {
            get
            {
                return default(ThingRequest);
            }
        }

        public virtual PathEndMode PathEndMode
        {
            get
            {
                return PathEndMode.Touch;
            }
        }

        public virtual bool ShouldSkip(Pawn pawn)
        {
            return false;
        }

        public virtual Job JobOnThing(Pawn pawn, Thing t)
        {
            return null;
        }
    }
}

namespace RimWorld.Planet
{
    public static class RoofCollapserImmediate
    {
        /// <summary>
        /// Drops the roof over the given cells: the roof is gone and the collapse is logged.
        /// </summary>
        public static void DropRoofInCells(IEnumerable<IntVec3> cells)
        {
            // Counts only cells whose roof was actually removed. Nothing under the roof is
            // damaged, unlike the game's collapse.
            int dropped = cells.Count(c => Find.Map.roofed.Remove(c));
            Log.Message("Roof collapse: " + dropped + " cells");
        }
    }
}

namespace Verse.Sound
{
    public enum MaintenanceType
    {
        PerTick
    }

    public class SoundInfo
    {
        public static SoundInfo InWorld(Thing maker, MaintenanceType maint)
        {
            return new SoundInfo();
        }
    }

    public class Sustainer
    {
        public void Maintain()
        {
        }
    }

    public static class SoundStarter
    {
        public static Sustainer TrySpawnSustainer(this SoundDef soundDef, SoundInfo info)
        {
            return new Sustainer();
        }
    }
}
