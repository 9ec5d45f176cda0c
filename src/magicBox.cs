/*
 * Links power nets through boxes set to the same conduit channel. On every tick or rare tick, each
 * box scans all colonist magic boxes. For any box on the same channel but a different, non-null
 * power net, it sets its own power output to that net's energy gain rate minus the other box's
 * output. The channel is saved and loaded, and the power component is cached after spawning and
 * loading.
 */
#region

using System;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Random = UnityEngine.Random;

#endregion

namespace Rimushima
{
    public class magicBox : Building
    {
        /// <summary>
        /// New boxes start on the Black channel, and only boxes sharing a channel affect each
        /// other.
        /// </summary>
        public ConduitNet conduitNet = ConduitNet.Black;

        private CompPowerTrader powerComp;

        public enum ConduitNet
        {
            Red,


            Green,


            Blue,


            Black
        }

        public override void SpawnSetup()
        {
            base.SpawnSetup();
            SetPowerComps();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.LookValue(ref conduitNet, "conduitNet");
            SetPowerComps();
        }

        public void SetPowerComps()
        {
            powerComp = GetComp<CompPowerTrader>();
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
            // The def is looked up by name on each call, and every box repeats the full scan, so
            // the work grows with the square of the box count.
            var list = Find.ListerBuildings.AllBuildingsColonistOfDef(DefDatabase<ThingDef>.GetNamed("magicBox")).ToList();
            foreach (var box in list)
            {
                var magicBoxScript = box as magicBox;
                var comp = magicBoxScript.GetComp<CompPowerTrader>();
                // Skipping boxes on this box's own net stops a box from reading its own net's
                // gain.
                if (magicBoxScript.conduitNet != conduitNet || comp.PowerNet == null || comp.PowerNet == powerComp.PowerNet)
                {
                    continue;
                }
                // Each same-channel box on another net overwrites the output with that net's gain
                // less the box's own output, so the last match in the list wins.
                powerComp.PowerOutput = comp.PowerNet.CurrentEnergyGainRate() - comp.PowerOutput;
                Log.Warning("b.transNet = " + comp.transNet);
            }
        }
    }
}
