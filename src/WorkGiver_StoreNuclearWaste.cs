/*
 * Work giver that scans SpentFuelRods and offers a HaulToCask job that takes the whole stack to
 * the nearest reachable dry cask that accepts it. The work giver is skipped entirely when no
 * SpentFuelRods exist on the map. A job is refused when the thing is not a RadioactiveSubstance,
 * when the pawn cannot haul it automatically, or when no cask qualifies.
 */
using System;
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace Rimushima
{
    public class WorkGiver_StoreNuclearWaste : WorkGiver_Scanner
    {
        public override ThingRequest PotentialWorkThingRequest
        {
            get
            {
                return ThingRequest.ForDef(ThingDef.Named("SpentFuelRods"));
            }
        }

        public override PathEndMode PathEndMode
        {
            get
            {
                return PathEndMode.ClosestTouch;
            }
        }

        public override bool ShouldSkip(Pawn pawn)
        {
            return Find.ListerThings.ThingsMatching(ThingRequest.ForDef(ThingDef.Named("SpentFuelRods"))).Count == 0;
        }

        public override Job JobOnThing(Pawn pawn, Thing t)
        {
            RadioactiveSubstance waste = t as RadioactiveSubstance;
            if (waste == null)
                return null;
            if (!HaulAIUtility.PawnCanAutomaticallyHaul(pawn, t))
                return null;
            Building_DryCask cask = this.FindBestCask(pawn, t);
            // maxNumToCarry is the full stack count, so one trip moves the whole stack.
            if (cask != null)
                return new Job(DefDatabase<JobDef>.GetNamed("HaulToCask"), t, cask)
                {
                    maxNumToCarry = t.stackCount
                };
            // The reason is shown whenever no cask passed the filter, even when casks exist but
            // are forbidden or reserved.
            JobFailReason.Is("No Empty dry cask");
            return null;
        }

        private Building_DryCask FindBestCask(Pawn p, Thing th)
        {
            // A cask qualifies only if it is not forbidden to this pawn, the pawn can reserve it,
            // and its Accepts returns true for this thing.
            Predicate<Thing> predicate = m => !m.IsForbidden(p) && p.CanReserve(m, 1) && ((Building_DryCask)m).Accepts(th);
            // Each candidate's storage priority is passed to the closest-thing search as its
            // priority getter.
            Func<Thing, float> func = t => (float)((IStoreSettingsParent)t).GetStoreSettings().Priority;
            // The search starts at the waste's position, allows Deadly danger, passes doors and
            // uses a 9999 distance limit.
            return (Building_DryCask)GenClosest.ClosestThing_Global_Reachable(th.Position, Find.ListerThings.ThingsMatching(ThingRequest.ForDef(ThingDef.Named("DryCask"))), PathEndMode.ClosestTouch, TraverseParms.For(p, Danger.Deadly, TraverseMode.PassDoors, false), 9999f, predicate, func);
        }
    }
}
