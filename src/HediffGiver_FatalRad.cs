/*
 * Once per second, gives a pawn FatalRad at severity 0.1 when its Radiation hediff is above 0.8
 * and it has no FatalRad yet. Returns true only when it gave the hediff.
 */
using RimWorld;
using Verse;
using UnityEngine;

namespace Rimushima
{
    public class HediffGiver_FatalRad : HediffGiver
    {
        public override bool CheckGiveEverySecond(Pawn pawn)
        {
            HediffSet hediffSet = pawn.health.hediffSet;
            bool hasRad = hediffSet.HasHediff(HediffDef.Named("Radiation"));
            bool hasFatalRad = hediffSet.HasHediff(HediffDef.Named("FatalRad"));
            if (hasRad)
            {
                // The hasFatalRad check keeps the 0.1 from being added again every second after
                // FatalRad exists.
                if (hediffSet.GetFirstHediffOfDef(HediffDef.Named("Radiation")).Severity > 0.8 && !hasFatalRad){
                    HealthUtility.AdjustSeverity(pawn, HediffDef.Named("FatalRad"), 0.1f);//lvlDelta
                    return true;
                }
                

            }
            return false;
        }
    }
}
