/*
 * A stat part whose transform leaves the value unchanged and whose explanation is null, so it adds
 * nothing to the stat.
 */
#region

using RimWorld;
using UnityEngine;
using Verse;

#endregion

namespace Rimushima
{
    public class StatPart_ReactorCooler : StatPart
    {
        public override void TransformValue(StatRequest req, ref float val)
        {
        }

        public override string ExplanationPart(StatRequest req)
        {
            return null;
        }

        private bool ShouldApply(Thing th)
        {
            return false;
        }
    }
}
