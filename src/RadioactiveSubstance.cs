/*
 * Makes spawned radioactive items emit radiation, with the strength chosen by the item's def name.
 * Normal and rare ticks both call one worker and pass the number of ticks elapsed, 1 or 250, so
 * the timers advance at the same rate whichever tick the def uses. Slag also throws sparks, heat
 * glow and smoke on randomized timers and keeps a radioactive fallout map condition active. The
 * glower component is cached after spawning and again after loading.
 */
#region

using System;
using RimWorld;
using UnityEngine;
using Verse;
using Random = UnityEngine.Random;

#endregion

namespace Rimushima
{
    internal class RadioactiveSubstance : ThingWithComps
    {
        /// <summary>
        /// Each counter accumulates ticks and, once past its threshold, resets to a random value
        /// well below it, which staggers the next effect.
        /// </summary>
        private int glowTicker = 0;


        private int smokeTicker = 0;


        private int sparkTicker = 0;

        private CompGlower glowerComp;

        public override void SpawnSetup()
        {
            base.SpawnSetup();
            SetGlowerComp();
        }

        private void SetGlowerComp()
        {
            glowerComp = GetComp<CompGlower>();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            SetGlowerComp();
        }

        public override void TickRare()
        {
            base.TickRare();
            DoTickerWork(250);
        }

        public override void Tick()
        {
            base.Tick();
            DoTickerWork(1);
        }

        private void DoTickerWork(int tickerAmount)
        {
            // Defs are matched by exact name, so a renamed def drops to the final fallback branch.
            if (def.defName == "SpentFuelRods")
            {
                dubUtils.emitRadiation(Position, 4f, 5f);
            }
            else if (def.defName == "FuelRodsCracked")
            {
                dubUtils.emitRadiation(Position, 2f, 6.9f);
            }
            else if (def.defName == "ChunkRadioactiveSlag")
            {
                sparkTicker += tickerAmount;
                glowTicker += tickerAmount;
                smokeTicker += tickerAmount;
                // Traced with rare ticks of 250, sparks and smoke fire on every call, while glow
                // starts from 0 to 80, reaches only 250 to 330, and so fires every second call.
                if (sparkTicker > 70)
                {
                    sparkTicker = Random.Range(0, 20);
                    MoteMaker.ThrowMicroSparks(DrawPos);
                }
                if (glowTicker > 400)
                {
                    glowTicker = Random.Range(0, 80);
                    MoteMaker.ThrowHeatGlow(Position, 1f);
                }
                if (smokeTicker > 120)
                {
                    smokeTicker = Random.Range(0, 40);
                    MoteMaker.ThrowSmoke(Gen.TrueCenter(this), 1f);
                }
                dubUtils.emitRadiation(Position, 1f, 8f);
                // The fallout condition is looked up on every slag tick, so each chunk of slag
                // checks it independently.
                MapCondition fallout = Find.MapConditionManager.GetActiveCondition(MapConditionDef.Named("RadioactiveFallout"));

                // If the incident isn't active then we can go ahead and activate it. 
                if (fallout == null)
                {
                    // The condition is created with a huge duration; when it already exists, its
                    // ending flag is set back to false on every slag tick instead.
                    MapCondition item = MapConditionMaker.MakeCondition(MapConditionDef.Named("RadioactiveFallout"), 999999999, 0);
                    Find.MapConditionManager.RegisterCondition(item);
                }
                else
                {
                    ((MapCondition_RadioactiveFallout)fallout).ending = false;
                }
            }
            else
            {
                // Any other def gets the same strength as spent fuel rods.
                dubUtils.emitRadiation(Position, 4f, 5f);
            }
        }
    }
}
