using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;

namespace Rimushima
{
    /// <summary>
    /// Radiation doses and the interpolation helpers that the reactor runs on.
    /// </summary>
    public static class dubUtils
    {
        /// <summary>
        /// Radiation severity that emitRadiation gives per unit of strength at the centre.
        /// </summary>
        public const float EmitDoseScale = 0.001f;

        /// <summary>
        /// Radiation severity of one dose from applyRads.
        /// </summary>
        public const float RadsPerDose = 0.02f;

        /// <summary>
        /// Doses each spawned flesh pawn within radius of center, falling off linearly to none at
        /// the radius.
        /// </summary>
        public static void emitRadiation(IntVec3 center, float strength, float radius)
        {
            foreach (Pawn pawn in Find.MapPawns.AllPawnsSpawned.Where(p => p.def.race.IsFlesh))
            {
                float distance = (pawn.Position - center).LengthHorizontal;
                if (distance < radius)
                {
                    HealthUtility.AdjustSeverity(pawn, HediffDef.Named("Radiation"), strength * (1f - distance / radius) * EmitDoseScale);
                }
            }
        }

        public static void applyRads(Pawn pawn)
        {
            HealthUtility.AdjustSeverity(pawn, HediffDef.Named("Radiation"), RadsPerDose);
        }

        /// <summary>
        /// Moves current toward target by the share deltaTime * speed, clamped to 0..1; a speed of
        /// 0 leaves it where it is.
        /// </summary>
        public static float FInterpTo(float current, float target, float deltaTime, float speed)
        {
            return current + (target - current) * Mathf.Clamp01(deltaTime * speed);
        }

        public static float InterpEaseIn(float a, float b, float alpha, float exp)
        {
            return Mathf.Lerp(a, b, Mathf.Pow(alpha, exp));
        }

        public static float InterpEaseOut(float a, float b, float alpha, float exp)
        {
            return Mathf.Lerp(a, b, 1f - Mathf.Pow(1f - alpha, exp));
        }
    }
}
