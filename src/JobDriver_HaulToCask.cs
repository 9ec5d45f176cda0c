using System;
using System.Collections.Generic;
using Verse;
using RimWorld;
using Verse.AI;

namespace Rimushima
{
    public class JobDriver_HaulToCask : JobDriver
    {
        private const TargetIndex CorpseIndex = TargetIndex.A;

        private const TargetIndex GraveIndex = TargetIndex.B;

        private RadioactiveSubstance waste
        {
            get
            {
                return (RadioactiveSubstance)((Thing)base.CurJob.GetTarget(TargetIndex.A));
            }
        }

        private Building_DryCask cask
        {
            get
            {
                return (Building_DryCask)((Thing)base.CurJob.GetTarget(TargetIndex.B));
            }
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            // The first two toils only attach fail conditions, so the job ends if the waste or
            // cask becomes destroyed, null or forbidden.
            Toil failIfTargetIsDestroyedInvalidOrForbidden1 = new Toil();
            failIfTargetIsDestroyedInvalidOrForbidden1.FailOnDestroyedNullOrForbidden(TargetIndex.A);
            Toil toil2 = failIfTargetIsDestroyedInvalidOrForbidden1;
            yield return toil2;
            Toil failIfTargetIsDestroyedInvalidOrForbidden2 = new Toil();
            failIfTargetIsDestroyedInvalidOrForbidden2.FailOnDestroyedNullOrForbidden(TargetIndex.B);
            Toil toil3 = failIfTargetIsDestroyedInvalidOrForbidden2;
            yield return toil3;
            // Both targets are reserved before walking, so no other pawn takes the same waste or
            // cask mid-job.
            yield return Toils_Reserve.Reserve(TargetIndex.A, 1);
            yield return Toils_Reserve.Reserve(TargetIndex.B, 1);
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch).FailOnSomeonePhysicallyInteracting(TargetIndex.A);
            yield return Toils_Haul.StartCarryThing(TargetIndex.A);
            yield return Toils_Haul.CarryHauledThingToContainer();
            Toil worktoil = new Toil();
            worktoil.defaultCompleteMode = ToilCompleteMode.Delay;
            // 250 ticks of work at the cask, with a progress bar drawn over it.
            worktoil.defaultDuration = 250;
            worktoil.WithProgressBarToilDelay(TargetIndex.B, false, -0.5f);
            yield return worktoil;
            Toil sowToil = new Toil();
            sowToil.initAction = new Action(this.sowToil_initAction);
            yield return sowToil;

            yield break;
        }

        private void sowToil_initAction()
        {
             
            if (pawn.carrier.CarriedThing == null)
            {
                Log.Error(this.pawn + " tried to place hauled rods in cask but is not hauling anything.");
                return;
            }
            // The waste leaves the carrier's container only if the cask accepted it; otherwise the
            // pawn keeps holding it.
            if (cask.TryAcceptThing(waste, true))
                pawn.carrier.container.Remove(waste);
        }
    }
}
