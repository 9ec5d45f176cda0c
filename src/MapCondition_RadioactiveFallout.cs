/*
 * Map condition that irradiates every spawned flesh pawn standing on an outdoor-temperature cell.
 * It does so at an interval, ticksPerRad, that eases from 12500 down toward 42 ticks while the
 * condition is active and climbs back up once ending is set. When the interval is back at the
 * maximum while ending, the condition ends itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;

namespace Rimushima
{
    public class MapCondition_RadioactiveFallout : MapCondition
    {

        public bool ending = false;

        public int ticksPerRad = 12500;

        public int maxTicksPerRad = 12500;

        public int minTicksPerRad = 42;

        public override void MapConditionTick()
        {
            if (ticksPerRad == maxTicksPerRad && ending)
            {
                End();
                return;
            }
            if (ending)
            {
                // The rising step (1.1e-6) is far smaller than the falling step (3.3e-5), so the
                // fallout fades much more slowly than it builds.
                ticksPerRad = (int)dubUtils.FInterpTo(ticksPerRad, maxTicksPerRad, 1f, 0.0000011111111f);
            }
            else
            {
                ticksPerRad = (int)dubUtils.FInterpTo(ticksPerRad, minTicksPerRad, 1f, 3.3333334E-05f);
            }


            // A ±10% jitter is applied before clamping, which keeps the interval within 42..12500.
            ticksPerRad = (int)(ticksPerRad * UnityEngine.Random.Range(0.9f, 1.1f));
            ticksPerRad = Mathf.Clamp(ticksPerRad, minTicksPerRad, maxTicksPerRad);
            // Exposure happens on game ticks that are a multiple of the current interval. Because
            // the interval changes, the gap between hits varies.
            if (Find.TickManager.TicksGame % ticksPerRad == 0)
            {
                 Log.Warning("ticksPerRad  "+ ticksPerRad );
                List<Pawn> outdoorPawns = Find.MapPawns.AllPawnsSpawned.Where(p => p.Position.UsesOutdoorTemperature() && p.def.race.IsFlesh).ToList();
                for (int i = 0; i < outdoorPawns.Count; i++)
                {
                        dubUtils.applyRads(outdoorPawns[i]);
                }
            }
        }
    }
}
