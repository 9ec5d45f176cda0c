/*
 * Radioactive filth that emits radiation around its cell every tick and vanishes once more than
 * DryOutTime ticks have passed since it spawned or was last thickened.
 */
using RimWorld;
using Verse;
using UnityEngine;

namespace Rimushima
{
    public class Filth_RadioactiveFilth : Filth
    {
        private int spawnTick;
        private const int DryOutTime = 1500;//60,000 is a day on default latitude

        public override void ExposeData()
        {
            base.ExposeData();
            // The spawn tick is saved so the dry-out timer carries across save and load. If no
            // value was saved, it loads as 0.
            Scribe_Values.LookValue<int>(ref this.spawnTick, "spawnTick", 0, false);
        }

        public override void SpawnSetup()
        {
            base.SpawnSetup();
            this.spawnTick = Find.TickManager.TicksGame;
        }

        public void Refill()
        {
            this.spawnTick = Find.TickManager.TicksGame;
        }

        public override void Tick()
        {
            // Dries out DryOutTime ticks after it spawned or last thickened.
            if (Find.TickManager.TicksGame - this.spawnTick > DryOutTime)
            {
                this.Destroy(DestroyMode.Vanish);
                return;
            }
            dubUtils.emitRadiation(base.Position, 0.5f, 5f);
        }

        public override void ThickenFilth()
        {
            base.ThickenFilth();
            this.Refill();
        }
    }
}
