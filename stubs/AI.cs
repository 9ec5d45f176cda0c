// Stand-in for the host game's jobs (Verse.AI): job defs and drivers, toils run in order by a
// pawn's job tracker, reservations, carrying, forbidding, and picking the closest thing.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    /// <summary>
    /// Holds things off the map.
    /// </summary>
    public class ThingContainer : IExposable
    {
        public List<Thing> innerList = new List<Thing>();

        public int Count
        {
            get
            {
                return innerList.Count;
            }
        }

        public bool TryAdd(Thing item)
        {
            // Always adds and reports success, whatever is already held; the game's container can
            // refuse a thing when it has no room.
            innerList.Add(item);
            return true;
        }

        public void Remove(Thing item)
        {
            innerList.Remove(item);
        }

        public void ExposeData()
        {
            int count = innerList.Count;
            Scribe_Values.LookValue(ref count, "count");
            for (int i = 0; i < count; i++)
            {
                Thing thing = Scribe.mode == LoadSaveMode.Saving ? innerList[i] : null;
                Scribe_Deep.LookDeep(ref thing, "thing" + i);
                if (Scribe.mode == LoadSaveMode.LoadingVars)
                {
                    innerList.Add(thing);
                }
            }
        }
    }

    public static class ForbidUtility
    {
        public static bool IsForbidden(this Thing t, Pawn pawn)
        {
            // Only the thing's own flag counts and the pawn is ignored, whereas the game also
            // weighs the pawn's faction and allowed area.
            return t.forbidden;
        }
    }
}

namespace Verse.AI
{
    public enum TargetIndex
    {
        None,
        A,
        B
    }

    public enum PathEndMode
    {
        Touch,
        ClosestTouch
    }

    public enum ToilCompleteMode
    {
        Instant,
        Delay
    }

    public enum Danger
    {
        Deadly
    }

    public enum TraverseMode
    {
        PassDoors
    }

    public struct TraverseParms
    {
        public static TraverseParms For(Pawn pawn, Danger maxDanger, TraverseMode mode, bool canBash)
        {
            // Every argument is dropped, so the value carries no pawn, danger or mode; GenClosest
            // below does not read it either.
            return new TraverseParms();
        }
    }

    public struct TargetInfo
    {
        public Thing Thing;

        public static implicit operator TargetInfo(Thing t)
        {
            return new TargetInfo { Thing = t };
        }

        public static explicit operator Thing(TargetInfo info)
        {
            return info.Thing;
        }
    }

    public class JobDef : Def
    {
        public Type driverClass;
    }

    public class Job
    {
        public JobDef def;
        public TargetInfo targetA;
        public TargetInfo targetB;
        public int maxNumToCarry;

        public Job(JobDef def, TargetInfo targetA, TargetInfo targetB)
        {
            this.def = def;
            this.targetA = targetA;
            this.targetB = targetB;
        }

        public TargetInfo GetTarget(TargetIndex ind)
        {
            return ind == TargetIndex.A ? targetA : targetB;
        }
    }

    public class Toil
    {
        public Pawn actor;
        public Action initAction;
        public ToilCompleteMode defaultCompleteMode = ToilCompleteMode.Instant;
        public int defaultDuration;
        public List<Func<bool>> failConditions = new List<Func<bool>>();

        public Thing Target(TargetIndex ind)
        {
            return actor.jobs.curJob.GetTarget(ind).Thing;
        }
    }

    public abstract class JobDriver
    {
        public Pawn pawn;

        public Job CurJob
        {
            get
            {
                return pawn.jobs.curJob;
            }
        }

        protected internal abstract IEnumerable<Toil> MakeNewToils();
    }

    public class Pawn_CarryTracker
    {
        public ThingContainer container = new ThingContainer();

        public Thing CarriedThing
        {
            get
            {
                return container.innerList.FirstOrDefault();
            }
        }
    }

    /// <summary>
    /// Runs a job's toils in order: each toil's fail conditions, then its init action, then it
    /// completes at once or after its delay. A failing condition ends the job.
    /// </summary>
    public class Pawn_JobTracker
    {
        public Pawn pawn;
        public Job curJob;
        public JobDriver curDriver;
        private List<Toil> toils;
        private int toilIndex;
        private int ticksLeft;

        /// <summary>
        /// Scans as the game's work does: unless the giver skips, the first thing of its request,
        /// closest first, that the giver makes a job on; that job is started.
        /// </summary>
        public Job TryTakeWork(WorkGiverDef giverDef)
        {
            WorkGiver_Scanner scanner = (WorkGiver_Scanner)giverDef.Worker;
            if (scanner.ShouldSkip(pawn))
            {
                return null;
            }
            foreach (Thing t in Find.ListerThings.ThingsMatching(scanner.PotentialWorkThingRequest).OrderBy(t => (t.Position - pawn.Position).LengthHorizontal))
            {
                Job job = scanner.JobOnThing(pawn, t);
                if (job != null)
                {
                    StartJob(job);
                    return job;
                }
            }
            return null;
        }

        public void StartJob(Job job)
        {
            curJob = job;
            curDriver = (JobDriver)Activator.CreateInstance(job.def.driverClass);
            curDriver.pawn = pawn;
            toils = curDriver.MakeNewToils().ToList();
            foreach (Toil toil in toils)
            {
                toil.actor = pawn;
            }
            toilIndex = -1;
            NextToil();
        }

        private void NextToil()
        {
            while (curJob != null)
            {
                toilIndex++;
                if (toilIndex >= toils.Count)
                {
                    EndCurrentJob();
                    return;
                }
                Toil toil = toils[toilIndex];
                if (Failed(toil))
                {
                    return;
                }
                if (toil.initAction != null)
                {
                    toil.initAction();
                }
                if (toil.defaultCompleteMode == ToilCompleteMode.Delay)
                {
                    ticksLeft = toil.defaultDuration;
                    return;
                }
            }
        }

        public void JobTrackerTick()
        {
            if (curJob == null || Failed(toils[toilIndex]))
            {
                return;
            }
            ticksLeft--;
            if (ticksLeft <= 0)
            {
                NextToil();
            }
        }

        private bool Failed(Toil toil)
        {
            if (toil.failConditions.Any(condition => condition()))
            {
                EndCurrentJob();
                return true;
            }
            return false;
        }

        public void EndCurrentJob()
        {
            foreach (Thing reserved in Find.Map.reservations.Where(r => r.Value == pawn).Select(r => r.Key).ToList())
            {
                Find.Map.reservations.Remove(reserved);
            }
            curJob = null;
            curDriver = null;
        }
    }

    public static class ToilFailConditions
    {
        public static Toil FailOnDestroyedNullOrForbidden(this Toil toil, TargetIndex ind)
        {
            toil.failConditions.Add(() => toil.Target(ind) == null || toil.Target(ind).Destroyed || toil.Target(ind).IsForbidden(toil.actor));
            return toil;
        }

        public static Toil FailOnSomeonePhysicallyInteracting(this Toil toil, TargetIndex ind)
        {
            toil.failConditions.Add(() => Find.MapPawns.AllPawnsSpawned.Any(p => p != toil.actor && p.jobs.curJob != null && p.Position == toil.Target(ind).Position));
            return toil;
        }
    }

    public static class ToilEffects
    {
        public static Toil WithProgressBarToilDelay(this Toil toil, TargetIndex ind, bool interpolateBetweenActorAndTarget = false, float offsetZ = -0.5f)
        {
            // Adds no progress bar and hands the toil back unchanged, whereas the game attaches a
            // bar drawn over the toil's delay.
            return toil;
        }
    }

    public static class Toils_Reserve
    {
        public static Toil Reserve(TargetIndex ind, int maxPawns = 1)
        {
            Toil toil = new Toil();
            toil.initAction = delegate
            {
                if (toil.actor.CanReserve(toil.Target(ind), maxPawns))
                {
                    Find.Map.reservations[toil.Target(ind)] = toil.actor;
                }
                else
                {
                    toil.actor.jobs.EndCurrentJob();
                }
            };
            return toil;
        }
    }

    public static class Toils_Goto
    {
        /// <summary>
        /// Moves the pawn onto the target's cell at once: there is no path finding here.
        /// </summary>
        public static Toil GotoThing(TargetIndex ind, PathEndMode peMode)
        {
            Toil toil = new Toil();
            toil.initAction = delegate
            {
                toil.actor.Position = toil.Target(ind).Position;
            };
            return toil;
        }
    }

    public static class Toils_Haul
    {
        public static Toil StartCarryThing(TargetIndex haulableInd)
        {
            Toil toil = new Toil();
            toil.initAction = delegate
            {
                Thing thing = toil.Target(haulableInd);
                thing.DeSpawn();
                // The whole thing is picked up and the job's maxNumToCarry is never read, whereas
                // the game splits off only the count to carry.
                toil.actor.carrier.container.TryAdd(thing);
            };
            return toil;
        }

        /// <summary>
        /// Carries the held thing to the job's container, target B.
        /// </summary>
        public static Toil CarryHauledThingToContainer()
        {
            return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.ClosestTouch);
        }
    }

    public static class ReservationUtility
    {
        public static bool CanReserve(this Pawn p, TargetInfo target, int maxPawns = 1)
        {
            Pawn claimant;
            // maxPawns is ignored: a thing holds at most one claimant here, while the game lets up
            // to maxPawns pawns reserve it.
            return !Find.Map.reservations.TryGetValue(target.Thing, out claimant) || claimant == p;
        }
    }

    public static class HaulAIUtility
    {
        public static bool PawnCanAutomaticallyHaul(Pawn p, Thing t)
        {
            return t.Spawned && !t.IsForbidden(p) && p.CanReserve(t);
        }
    }

    public static class JobFailReason
    {
        public static string Reason;

        public static void Is(string reason)
        {
            Reason = reason;
        }
    }

    public static class GenClosest
    {
        /// <summary>
        /// The valid thing within maxDistance with the highest priority, the nearest among equals.
        /// </summary>
        public static Thing ClosestThing_Global_Reachable(IntVec3 center, IEnumerable<Thing> searchSet, PathEndMode peMode, TraverseParms traverseParams, float maxDistance, Predicate<Thing> validator, Func<Thing, float> priorityGetter)
        {
            // peMode and traverseParams are ignored, so nothing is checked for reachability, which
            // the game's search requires; distance is a straight line.
            return searchSet.Where(t => (t.Position - center).LengthHorizontal <= maxDistance && validator(t)).OrderByDescending(priorityGetter).ThenBy(t => (t.Position - center).LengthHorizontal).FirstOrDefault();
        }
    }
}
