/*
 * Checks how radiation behaves on a fresh map: spent rods and dust dose nearby flesh pawns, slag
 * keeps a fallout condition going that reaches only unroofed pawns, and FatalRad appears once
 * Radiation passes 0.8. Each test builds its own map, spawns things, advances ticks and reads
 * hediff severities through Severity.
 */
using RimWorld;
using Verse;
using Xunit;

namespace Rimushima.Tests
{
    public class RadiationTests
    {
        private static float Severity(Pawn pawn, string hediff)
        {
            // Reads 0 when the pawn has no such hediff, so a pawn that was never dosed compares as
            // 0 rather than failing on null.
            Hediff found = pawn.health.hediffSet.GetFirstHediffOfDef(HediffDef.Named(hediff));
            return found == null ? 0f : found.Severity;
        }

        [Fact]
        public void WasteDosesFleshPawnsNearItOnly()
        {
            Host.NewMap();
            Host.Spawn<Thing>("SpentFuelRods", 10, 10);
            Pawn near = Host.Spawn<Pawn>("Human", 12, 10);
            Pawn far = Host.Spawn<Pawn>("Human", 15, 10);
            Host.Spawn<Thing>("RadioactiveDust", 30, 30);
            Pawn byFilth = Host.Spawn<Pawn>("Human", 30, 31);
            Find.TickManager.DoTicks(250);
            // The pawn stands 2 cells from the rods: 4 × (1 − 2/5) = 2.4 times EmitDoseScale; the
            // pawn 5 cells away would get 1 − 5/5 = 0 under the same form.
            Assert.Equal(4f * (1f - 2f / 5f) * dubUtils.EmitDoseScale, Severity(near, "Radiation"), 6);
            Assert.Equal(0f, Severity(far, "Radiation"));
            // One cell from the dust over 250 ticks: 250 × 0.5 × (1 − 1/5) = 100 times
            // EmitDoseScale.
            Assert.Equal(250 * 0.5f * (1f - 1f / 5f) * dubUtils.EmitDoseScale, Severity(byFilth, "Radiation"), 4);
        }

        [Fact]
        public void SlagKeepsFalloutThatDosesOutdoorPawnsOnly()
        {
            Host.NewMap();
            Host.Spawn<Thing>("ChunkRadioactiveSlag", 0, 0);
            Pawn outdoors = Host.Spawn<Pawn>("Human", 30, 30);
            Pawn roofed = Host.Spawn<Pawn>("Human", 40, 40);
            Find.Map.roofed.Add(roofed.Position);
            Find.TickManager.DoTicks(250);
            MapCondition_RadioactiveFallout fallout = (MapCondition_RadioactiveFallout)Find.MapConditionManager.GetActiveCondition(MapConditionDef.Named("RadioactiveFallout"));
            // Forces the fastest dose rate and marks the condition as ending; the next 250 ticks
            // must clear ending again and leave it as the map's only condition.
            fallout.ticksPerRad = fallout.minTicksPerRad;
            fallout.ending = true;
            Find.TickManager.DoTicks(250);
            Assert.False(fallout.ending);
            Assert.Same(fallout, Assert.Single(Find.Map.conditions));
            Assert.True(Severity(outdoors, "Radiation") > 0f);
            Assert.Equal(0f, Severity(roofed, "Radiation"));
        }

        [Fact]
        public void FatalRadComesOnceRadiationPassesPointEight()
        {
            Host.NewMap();
            Pawn pawn = Host.Spawn<Pawn>("Human", 5, 5);
            HealthUtility.AdjustSeverity(pawn, HediffDef.Named("Radiation"), 0.75f);
            Find.TickManager.DoTicks(60);
            Assert.Equal(0f, Severity(pawn, "FatalRad"));
            HealthUtility.AdjustSeverity(pawn, HediffDef.Named("Radiation"), 0.1f);
            Find.TickManager.DoTicks(180);
            // 0.75 + 0.1 = 0.85 passes 0.8, while the first 60 ticks at 0.75 gave no FatalRad.
            Assert.Equal(0.1f, Severity(pawn, "FatalRad"));
        }
    }
}
