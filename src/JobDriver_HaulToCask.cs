/*
 * Job driver that carries radioactive waste (target A) into a dry cask (target B). Its toils run
 * in order: fail checks on both targets, reservation of both, a walk to the waste, pickup,
 * carrying to the cask, a 250-tick wait with a progress bar, and a final step that hands the waste
 * to the cask. WorkGiver_StoreNuclearWaste creates this job with both targets set.
 */
using System;
using System.Collections.Generic;
using Verse;
using RimWorld;
using Verse.AI;

namespace Rimushima
{
    public class JobDriver_HaulToCask : JobDriver
    {
        private const TargetIndex WasteIndex = TargetIndex.A;

        private const TargetIndex CaskIndex = TargetIndex.B;

        private RadioactiveSubstance waste
        {
            get
            {
                return (RadioactiveSubstance)base.CurJob.GetTarget(WasteIndex);
            }
        }

        private Building_DryCask cask
        {
            get
            {
                return (Building_DryCask)base.CurJob.GetTarget(CaskIndex);
            }
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            // These otherwise empty toils exist only to carry fail conditions, so the job ends
            // when they run if either target is destroyed, null or forbidden.
            Toil failIfTargetIsDestroyedInvalidOrForbidden1 = new Toil();
            failIfTargetIsDestroyedInvalidOrForbidden1.FailOnDestroyedNullOrForbidden(WasteIndex);
            yield return failIfTargetIsDestroyedInvalidOrForbidden1;
            Toil failIfTargetIsDestroyedInvalidOrForbidden2 = new Toil();
            failIfTargetIsDestroyedInvalidOrForbidden2.FailOnDestroyedNullOrForbidden(CaskIndex);
            yield return failIfTargetIsDestroyedInvalidOrForbidden2;
            // Both targets are reserved before walking, so other pawns cannot claim the same waste
            // or cask in the meantime.
            yield return Toils_Reserve.Reserve(WasteIndex, 1);
            yield return Toils_Reserve.Reserve(CaskIndex, 1);
            yield return Toils_Goto.GotoThing(WasteIndex, PathEndMode.ClosestTouch).FailOnSomeonePhysicallyInteracting(WasteIndex);
            yield return Toils_Haul.StartCarryThing(WasteIndex);
            yield return Toils_Haul.CarryHauledThingToContainer();
            Toil worktoil = new Toil();
            worktoil.defaultCompleteMode = ToilCompleteMode.Delay;
            worktoil.defaultDuration = 250;
            worktoil.WithProgressBarToilDelay(CaskIndex, false, -0.5f);
            yield return worktoil;
            Toil storeToil = new Toil();
            storeToil.initAction = new Action(this.storeToil_initAction);
            yield return storeToil;

            yield break;
        }

        private void storeToil_initAction()
        {
             
            // Guards against the pawn having lost its load before the final toil, for example
            // during the 250-tick wait.
            if (pawn.carrier.CarriedThing == null)
            {
                Log.Error(this.pawn + " tried to place hauled rods in cask but is not hauling anything.");
                return;
            }
            // The waste is removed from the pawn's container only if the cask accepts it, so a
            // refused stack stays in the pawn's hands.
            if (cask.TryAcceptThing(waste, true))
                pawn.carrier.container.Remove(waste);
        }
    }
}
