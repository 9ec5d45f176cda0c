/*
 * Declares a shared list of reactor subnets that hold turbine buildings, and the FuelRod thing. A
 * FuelRod burns fuel only while a ReactorCore stands on its cell, draining 1 per normal tick or
 * 250 per rare tick, and it becomes SpentFuelRods once its fuel reaches zero. crackFuel swaps it
 * for FuelRodsCracked and meltFuel simply removes it. While inserted, it draws with one of the
 * GraphicsLoader textures chosen at random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RimWorld;
using Verse;
using UnityEngine;

namespace Rimushima
{
    [StaticConstructorOnStartup]
    public static class reactorNet
    {
        public static List<ReactorSubnet> reactorSubnet = new List<ReactorSubnet>();

        public struct ReactorSubnet
        {
            public List<Building> Turbines;
        }
    }


    [StaticConstructorOnStartup]
    public class FuelRod : ThingWithComps
    {

        public int randomGraphic = 0;
        public float randomRot = 0f;

        public void crackFuel()
        {
            Thing item = ThingMaker.MakeThing(ThingDef.Named("FuelRodsCracked"), null);
            // The rod is despawned before the replacement spawns, so the cracked rods take its
            // cell. Position is read afterward for the spawn.
            this.DeSpawn();
            GenSpawn.Spawn(item, base.Position);
            this.Destroy(DestroyMode.Vanish);
        }

        public void consumeFuel(int v)
        {
            // Example: with 300 fuel, a rare tick of 250 leaves 50, and the next rare tick drops
            // it to -200, which turns the rod into SpentFuelRods.
            fuel -= v;
            if(fuel<=0)
            {
                 Thing item = ThingMaker.MakeThing(ThingDef.Named("SpentFuelRods"), null);
                 this.DeSpawn();
                 GenSpawn.Spawn(item, base.Position);
                 this.Destroy(DestroyMode.Vanish);
            }
        }

        public void meltFuel(float v)
        {
            this.DeSpawn();
            this.Destroy(DestroyMode.Vanish);
        }

        public override void SpawnSetup()
        {
            base.SpawnSetup();
            RollGraphic();
        }

        private void RollGraphic()
        {
            randomRot = UnityEngine.Random.Range(-3f, 3f);
            // Integer Random.Range excludes its upper bound, so this picks index 0 or 1.
            randomGraphic = UnityEngine.Random.Range(0, 2);
        }



        public override void ExposeData()
        {
            base.ExposeData();
            // When no fuel was saved, it defaults to ticksTillSpent, which is a full rod. The
            // texture roll is not saved, so it is rerolled on every save and load.
            Scribe_Values.LookValue<int>(ref this.fuel, "fuel", ticksTillSpent, false);
            RollGraphic();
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


        public int ticksTillSpent = 7200000; //4 months of power at 60,000 ticks per day
        public int fuel = 7200000;
        public bool isInserted = false;


        private void DoTickerWork(int tickerAmount)
        {
            // The rod counts as inserted only when a ReactorCore is on its own cell. Graphic reads
            // this flag to choose the inserted texture.
            Thing core = Position.GetFirstThing(ThingDef.Named("ReactorCore"));
            if (core != null)
            {
                isInserted = true;

                consumeFuel(tickerAmount);
            }
            else
            {
                isInserted = false;
            }
               
           
        }

        public override Graphic Graphic
        {
            get
            {
                if (!isInserted)
                    return base.Graphic;

                // Falls back to the def's graphic until the loader's array holds textures.
                if (GraphicsLoader.graphic == null || GraphicsLoader.graphic[0] == null)
                    return base.Graphic;

                if (GraphicsLoader.graphic[randomGraphic] != null)
                {
                    GraphicsLoader.graphic[randomGraphic].drawSize.RotatedBy(randomRot);
                    return GraphicsLoader.graphic[randomGraphic];
                }
                else
                    return base.Graphic;
            }
        }

        public override string GetInspectString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(base.GetInspectString());
            // Shows fuel as a share of a full rod. For example, 3,600,000 of 7,200,000 reads as
            // 50%.
            stringBuilder.Append("Fuel remaining " + (fuel / (float)ticksTillSpent).ToStringPercent());
            return stringBuilder.ToString();
        }

    }
}
