/*
 * Simulates a reactor building that stores fuel rods in fixed cells of its footprint and feeds
 * power into its power net. Each tick or rare tick runs DoTickerWork, which every 100 game ticks
 * recounts working turbines, cooling towers and stored rods. It then eases the control rods, core
 * temperature and power output toward values derived from those counts, and wears down core
 * stability while the core runs hot. Past 2500 degrees a latched meltdown drains a chain of stage
 * countdowns, and each stage fires its effect once. Public fault methods spawn spills or schedule
 * explosions when the rod count allows it, some only after a roll plus coreStability falls under a
 * threshold.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using Verse.Sound; // Needed when you do something with the Sound
using Verse.AI;    // Needed when you do something with the AI
using RimWorld.Planet;
using UnityEngine;

namespace Rimushima
{
    /// <summary>
    /// Acts as both building and storage parent: slotGroup and cachedSlotCells cover only the cells
    /// open to storage, while AllStorageCells covers all twelve rod cells.
    /// </summary>
    public class reactorCore : Building, IStoreSettingsParent, ISlotGroupParent
    {

        /// <summary>
        /// A stage advances only when its countdown in meltdownS is spent while this field names
        /// that stage, so stages fire strictly in enum order.
        /// </summary>
        public MeltdownStage meltdownStage = MeltdownStage.steamBurst_bomb;
        /// <summary>
        /// Countdowns in ticks for each meltdown stage, drained one stage at a time by
        /// DoTickerWork.
        /// </summary>
        public struct meltdownSequence
        {
            /// <summary>
            /// The bool only gives this struct a constructor to call, since it cannot declare a
            /// parameterless one; the first stage lasts 250 ticks and the rest 500 each.
            /// </summary>
            public meltdownSequence(bool ignored)
            {
                steamBurst_bomb = 250;
                fuelDisintigrates = 500;
                radiationLeak = 500;
                graphiteFire = 500;
                hydrogenExplosion_fire = 500;
                radioactiveFallout = 500;
            }
            public int steamBurst_bomb; 
            public int fuelDisintigrates; 
            public int radiationLeak; 
            public int graphiteFire; 
            public int hydrogenExplosion_fire;
            public int radioactiveFallout;
        }
        private meltdownSequence meltdownS = new meltdownSequence(true);
        public enum MeltdownStage
        {
            steamBurst_bomb,
            fuelDisintigrates,
            radiationLeak,
            graphiteFire,
            hydrogenExplosion_fire,
            radioactiveFallout,
            finished
        }
        public ReactorControl reactorControl;
        public CompPowerPlant powerComp;
        /// <summary>
        /// Peak power with two or more turbines; a single turbine halves it to 37500.
        /// </summary>
        public float fullPower = 75000f;
        /// <summary>
        /// Besides naming the meltdown value, it scales the raw temperature curve, which runs from
        /// 0 to meltdownTemp * 12 = 33960.
        /// </summary>
        public float meltdownTemp = 2830f;
        /// <summary>
        /// Used only as the divisor in the core stability loss.
        /// </summary>
        public float maxSafeTemp = 600f;
        Sustainer wickSustainer;
        /// <summary>
        /// All twelve rod cells regardless of fuelRodLimit, used to count, crack and melt rods.
        /// </summary>
        private List<IntVec3> AllStorageCells;
        public int turbineCount = 0;
        public int coolerCount = 0;
        /// <summary>
        /// Explosion countdown, lowered once per DoTickerWork call; zero or below means none is
        /// pending.
        /// </summary>
        private int ticksToExplode = -9999;
        public bool meltdownTempReached = false;
        public bool forceMeltdown = false;
        /// <summary>
        /// Never cleared in this class; once set it adds heat speed and sets the control rod
        /// interpolation speed to zero on every call.
        /// </summary>
        public bool crackedCore = false;
        /// <summary>
        /// Cleared by every DoTickerWork call right after it raises heat speed, so it lasts one
        /// call unless set again.
        /// </summary>
        public bool crackedRod = false;
        public float meltdownTicker = 0f;
        public float plutonium = 0f;
        /// <summary>
        /// Starts at 1 and only falls here; fault rolls add it to a 0..1 roll, so faults with
        /// thresholds below 1 cannot happen until it drops.
        /// </summary>
        public float coreStability = 1f;
        public float coreTemp = 0f;
        public float controlRod = 0f;
        public float targetTemp = 0f;
        public float lastTickPower = 0f;
        public float controlRodTo = 0f;
        /// <summary>
        /// How far the raw temperature is being pulled down toward targetTemp, capped by the
        /// turbine count.
        /// </summary>
        public float tempOffsetToReachTargetTemp = 0f;
        public float currentTempPct = 0f;
        public int fuelCount = 0;
        public float envtemp = 0f;
        /// <summary>
        /// Starts a per-tick hiss at the building; DoTickerWork maintains it while ticksToExplode
        /// is positive.
        /// </summary>
        private void StartWickSustainer()
        {
            var info = SoundInfo.InWorld(this, MaintenanceType.PerTick);
            wickSustainer = SoundDefOf.HissSmall.TrySpawnSustainer(info);
        }
        public SlotGroup slotGroup;
        public StorageSettings settings;
        private List<IntVec3> cachedSlotCells;

        /// <summary>
        /// The slot cell cache is filled before the SlotGroup is created, so the group sees the
        /// cells for the current limit; the twelve fuel cells and the power comp are looked up here
        /// too.
        /// </summary>
        public override void SpawnSetup()
        {
            base.SpawnSetup();
            cachedSlotCells = this.AllSlotCells().ToList<IntVec3>();
            this.slotGroup = new SlotGroup(this);
            this.AllStorageCells = AllFuelCells().ToList<IntVec3>();
            SetPowerComps();
        }

        
        /// <summary>
        /// Number of rod cells open to storage, kept between 1 and 12 by inc and dec; AllSlotCells
        /// yields this many.
        /// </summary>
        public int fuelRodLimit = 2;

        /// <summary>
        /// Saves simulation and meltdown state; the power comp reference is not saved, so it is
        /// looked up again after each scribe pass.
        /// </summary>
        public override void ExposeData()
        {
            base.ExposeData();
            // Loads with default 0 where a new reactor starts at -9999; both mean no explosion is
            // pending, since only positive values count down.
            Scribe_Values.LookValue(ref ticksToExplode, "ticksToExplode", 0);
            Scribe_Values.LookValue(ref meltdownS, "meltdownS");
            Scribe_Values.LookValue(ref meltdownStage, "meltdownStage", MeltdownStage.steamBurst_bomb);
            Scribe_Values.LookValue(ref meltdownTicker, "meltdownTicker", 0);
            Scribe_Values.LookValue(ref meltdownTempReached, "meltdownTempReached", false);
            Scribe_Values.LookValue(ref forceMeltdown, "forceMeltdown", false);
            Scribe_Values.LookValue(ref crackedCore, "crackedCore", false);
            Scribe_Values.LookValue(ref crackedRod, "crackedRod", false);
            Scribe_Values.LookValue(ref plutonium, "plutonium", 0);
            Scribe_Values.LookValue(ref coreStability, "coreStability", 1);
            Scribe_Values.LookValue(ref controlRod, "controlRod", 0);
            Scribe_Values.LookValue(ref controlRodTo, "controlRodTo", 0);
            Scribe_Values.LookValue(ref coreTemp, "coreTemp", 0);
            Scribe_Values.LookValue(ref targetTemp, "targetTemp", 0);
            Scribe_Values.LookValue(ref tempOffsetToReachTargetTemp, "tempOffsetToReachTargetTemp", 0);
            Scribe_Values.LookValue(ref lastTickPower, "lastTickPower", 0);
            Scribe_Values.LookValue(ref fuelCount, "fuelCount", 0);
            Scribe_Values.LookValue(ref turbineCount, "turbineCount", 0);
            Scribe_Values.LookValue(ref coolerCount, "coolerCount", 0);
            Scribe_Values.LookValue(ref currentTempPct, "currentTempPct", 0);
            Scribe_Values.LookValue(ref fuelRodLimit, "fuelRodLimit", 2);
            Scribe_Deep.LookDeep(ref settings, "settings", new object[]
			{
				this
			});
            SetPowerComps();
        }
        public void SetPowerComps()
        {
            powerComp = this.GetComp<CompPowerPlant>();
        }
        /// <summary>
        /// The argument is the number of ticks the call stands for; it scales elapsed seconds and
        /// meltdown countdowns, but not the explosion countdown or stability loss.
        /// </summary>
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

        /// <summary>
        /// Returns null when the terminal is the already linked reactorControl, otherwise this
        /// reactor. A term that is not a ReactorControl becomes null through the as cast, so it
        /// also gets null while reactorControl is null.
        /// </summary>
        public reactorCore terminalConnect(ThingWithComps term)
        {
            if (term as ReactorControl == reactorControl)
            {
                return null;
            }
            return this;
        }
        public void terminalDisconnect(ThingWithComps term)
        {
        }
        private void DoTickerWork(int tickerAmount)
        {

            // Counts are refreshed only on game ticks divisible by 100 and kept in fields between
            // refreshes.
            if (Find.TickManager.TicksGame % 100 == 0)
            {
                // Only transmitters on this reactor's own power net whose def is Turbine and which
                // are not broken down are counted.
                List<ThingWithComps> turbines = powerComp.PowerNet.transmitters.Where(trans => (trans.parent.def == ThingDef.Named("Turbine")) && (!(trans.parent.GetComp<CompBreakdownable>().BrokenDown))).Select(trans => trans.parent).ToList();
                turbineCount = turbines.Count();

                List<ThingWithComps> coolers = powerComp.PowerNet.transmitters.Where(trans => (trans.parent.def == ThingDef.Named("CoolingTower")) && (!(trans.parent.GetComp<CompBreakdownable>().BrokenDown))).Select(trans => trans.parent).ToList();
                coolerCount = coolers.Count();


                // Checks all twelve rod cells, so rods still sitting in cells beyond the current
                // limit keep counting.
                List<IntVec3> fuel = AllStorageCells.Where(slot => (slot.GetFirstThing(ThingDef.Named("FuelRods")) != null)).ToList<IntVec3>();
                fuelCount = fuel.Count();
                envtemp = Position.GetTemperature();
                float amb = 0;

                // amb starts at 30% of the cell temperature, then each cooler pulls it halfway
                // toward its interaction cell temperature, and the result is added to envtemp.
                // Example: 20 degrees and no cooler give amb 6 and envtemp 26; one cooler at 10
                // gives amb 8 and envtemp 28.
                amb = Mathf.Lerp(amb, envtemp, 0.3f);
                foreach (CoolingTower cool in coolers)
                {
                    // Each cooler mirrors the crackedRod flag as it stands at refresh time.
                    if (crackedRod)
                    {
                        cool.crackedRod = true;
                    }
                    else
                    {
                        cool.crackedRod = false;
                    }


                    amb = Mathf.Lerp(amb, cool.InteractionCell.GetTemperature(), 0.5f);
                }
                envtemp += amb;
            }

            // Counts down one per call whatever tickerAmount is; the explosion fires on the call
            // that reaches zero.
            if (ticksToExplode > 0)
            {
                if (wickSustainer == null)
                {
                    StartWickSustainer();
                }
                else
                {
                    wickSustainer.Maintain();
                }
                ticksToExplode--;
                if (ticksToExplode == 0)
                {
                    IntVec3 pos = this.OccupiedRect().RandomCell;
                    // A bomb explosion of radius 3 to 6 at a random footprint cell.
                    float amount = Rand.Range(0.5f, 1f) * 6f;
                  GenExplosion.DoExplosion(pos, amount, DamageDefOf.Bomb, null);
                }
            }

            // Forcing pins the rods fully in and sets the target 300 above meltdownTemp, 3130; the
            // rods still ease toward controlRodTo afterwards in this same call.
            if (forceMeltdown)
            {
                controlRod = 1f;
                targetTemp = this.meltdownTemp + 300f;
            }
            
            
            // These are interpolation speeds for heat, power output, target offset and control rod
            // movement.
            var CoreHeat = 0.075f;
            var powerSpeed = 0.055f;
            var offsetSpeed = 0.055f;
            var coolingSpeed = 0.1f;
            if (crackedRod)
            {
                CoreHeat += 0.25f;
            }
            // Reset right after use, so a cracked rod speeds heating only for this call unless it
            // is flagged again.
            crackedRod = false;
            if (crackedCore)
            {
                CoreHeat += 0.55f;
                coolingSpeed = 0;
            }



            var deltaSeconds = GenDate.TicksToSeconds(tickerAmount);

            // Mathf.Lerp clamps its fraction, so turbines past two add nothing: none gives 0, one
            // gives 16980, two or more give 33960.
            var maxTemp = meltdownTemp * 12f * Mathf.Lerp(0f, 1, turbineCount * 0.5f);
            controlRod = dubUtils.FInterpTo(controlRod, controlRodTo, deltaSeconds, coolingSpeed);

            // The int rod count is divided by a float, so the share is not truncated; 6 rods at
            // controlRod 0.5 give 0.25.
            float fullLoadShare = fuelCount / 12f * controlRod;
            float rawTemp = dubUtils.InterpEaseIn(0f, meltdownTemp * 12f, fullLoadShare, 1f);
            // The power curve peaks at 0 with no turbine, 37500 with one and 75000 with two or
            // more.
            float rawPower = dubUtils.InterpEaseOut(0f, Mathf.Lerp(0f, this.fullPower, turbineCount * 0.5f), fullLoadShare, 1f);

            // The offset eases toward how far raw temperature exceeds targetTemp, capped at
            // maxTemp; with no turbines the cap is 0, so nothing pulls the core toward its target.
            tempOffsetToReachTargetTemp = dubUtils.FInterpTo(tempOffsetToReachTargetTemp, Mathf.Clamp(rawTemp - targetTemp, 0f, maxTemp), deltaSeconds, offsetSpeed);
            rawTemp = Mathf.Clamp(rawTemp - tempOffsetToReachTargetTemp, 0f, 4000f);
            coreTemp = dubUtils.FInterpTo(coreTemp, rawTemp, deltaSeconds, CoreHeat);
            coreTemp = Mathf.Clamp(coreTemp, 0f, 4000f);
            // Power scales with core temperature over 300: at 600 degrees the curve value doubles,
            // and the result is capped at 350000.
            rawPower = Mathf.Clamp(rawPower * (coreTemp / 300f), 0f, 350000f);

            lastTickPower = dubUtils.FInterpTo(lastTickPower, rawPower, deltaSeconds, powerSpeed);
            powerComp.PowerOutput = lastTickPower;

            // Expresses the current pull-down offset as a fraction of the 33960 raw temperature
            // peak.
            currentTempPct = tempOffsetToReachTargetTemp / (meltdownTemp * 12f);

            if (coreTemp > 350f)
            {
                // Not scaled by tickerAmount, so a rare tick costs the same as a normal one; at
                // 600 degrees each call removes 1/300000 of stability.
                coreStability -= (coreTemp / maxSafeTemp) / 300000f;
            }
            // The flag latches and is never cleared here, and the core is snapped to meltdownTemp.
            if (coreTemp >= 2500f)
            {
                meltdownTempReached = true;
                coreTemp = meltdownTemp;
            }
            // Only the first countdown still above zero drains, by tickerAmount, so stages run one
            // after another; a 250-tick rare call empties the first stage at once.
            if (meltdownTempReached)
            {
                if (meltdownS.steamBurst_bomb > 0)
                {
                    meltdownS.steamBurst_bomb -= tickerAmount;
                }
                else if (meltdownS.fuelDisintigrates > 0)
                {

                    meltdownS.fuelDisintigrates -= tickerAmount;
                }
                else if (meltdownS.radiationLeak > 0)
                {
                    meltdownS.radiationLeak -= tickerAmount;
                }
                else if (meltdownS.graphiteFire > 0)
                {
                    meltdownS.graphiteFire -= tickerAmount;
                }
                else if (meltdownS.hydrogenExplosion_fire > 0)
                {
                    meltdownS.hydrogenExplosion_fire -= tickerAmount;
                }
                else if (meltdownS.radioactiveFallout > 0)
                {
                    meltdownS.radioactiveFallout -= tickerAmount;
                }
    }
            // Transition checks run on every call but can only pass once a countdown is spent;
            // each also requires the matching stage, so each effect fires once.
            if (meltdownS.steamBurst_bomb <= 0 && this.meltdownStage == MeltdownStage.steamBurst_bomb)
            {

                meltdownStage = MeltdownStage.fuelDisintigrates;
                meltdownS.steamBurst_bomb = -999;
                // Schedules the steam burst, carried out by the countdown at the top of later
                // calls.
                ticksToExplode = Rand.Range(150, 300);
                StartWickSustainer();
            }
            if (meltdownS.fuelDisintigrates <= 0 && meltdownStage == MeltdownStage.fuelDisintigrates)
            {
                meltdownStage = MeltdownStage.radiationLeak;
                // Melts up to 12 rods, which covers every rod cell.
                ConsumeAllFuel(12);
            }
            if (meltdownS.radiationLeak <= 0 && meltdownStage == MeltdownStage.radiationLeak)
            {
                meltdownStage = MeltdownStage.graphiteFire;

                // Emits radiation at the building's position once.
                dubUtils.emitRadiation(this.Position, 0.5f, 25f);
            }
            if (meltdownS.graphiteFire <= 0 && meltdownStage == MeltdownStage.graphiteFire)
            {
                meltdownStage = MeltdownStage.hydrogenExplosion_fire;

                // Sets the reactor itself on fire with a fire of size 10.
                FireUtility.TryAttachFire(this, 10f);
            }
            if (meltdownS.hydrogenExplosion_fire <= 0 && meltdownStage == MeltdownStage.hydrogenExplosion_fire)
            {
                meltdownStage = MeltdownStage.radioactiveFallout;
                IntVec3 pos = this.OccupiedRect().RandomCell;

                // The roof over the footprint is dropped before the flame explosion of radius 7 to
                // 12.
                RoofCollapserImmediate.DropRoofInCells(this.OccupiedRect().Cells);
                float amount = Rand.Range(0.7f, 1.2f) * 10f;
             GenExplosion.DoExplosion(pos, amount, DamageDefOf.Flame, null);

                
            }

        }
        /// <summary>
        /// Adds coreStability to a 0..1 roll, so a leak needs stability below 0.35 and more than
        /// four rods; at stability 0.2 the chance is 15%. It spawns coolant filth of thickness 15
        /// on a random edge cell.
        /// </summary>
        public bool coolantLeak()
        {
            float d = Rand.Range(0f, 1f);
            d += coreStability;
            if (fuelCount > 4 && d < 0.35f)
            {
                Log.Warning("coolantLeak");

                Filth coolant = ThingMaker.MakeThing(ThingDef.Named("Coolant"), null) as Filth;
                coolant.thickness = 15;
                GenSpawn.Spawn(coolant, OccupiedRect().EdgeCells.RandomElement<IntVec3>());
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same roll with threshold 0.75: at stability 0.5 the chance is 25%. A random rod from all
        /// twelve cells is cracked.
        /// </summary>
        public bool crackFuelRod()
        {
            float d = Rand.Range(0f, 1f);
            d += coreStability;
            if (fuelCount > 0 && d < 0.75f)
            {
                List<Thing> fuel = AllStorageCells.Select(slot => slot.GetFirstThing(ThingDef.Named("FuelRods"))).Where(item => item != null).ToList<Thing>();
                (fuel.RandomElement<Thing>() as FuelRod).crackFuel();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Can only succeed once stability falls below 0.05, and then sets crackedCore for good.
        /// </summary>
        public bool crackCore()
        {
            float d = Rand.Range(0f, 1f);
            d += coreStability;
            if (fuelCount > 0 && d < 0.05f)
            {
                crackedCore = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// No roll: with more than four rods it always schedules an explosion 70 to 150 calls away
        /// and zeroes lastTickPower, from which the output then eases back up.
        /// </summary>
        public bool burstPipe()
        {
            if (fuelCount > 4)
            {
                Log.Warning("burstPipe");

                ticksToExplode = Rand.Range(70, 150);
                StartWickSustainer();
                lastTickPower = 0;
                return true;
            }
            return false;
        }
        public bool radiationLeak()
        {
            // Needs more than two rods; spawns radioactive coolant filth of thickness 15 on a
            // random edge cell.
            if (fuelCount > 2)
            {
                Log.Warning("radiationLeak");

                Filth radioCoolant = ThingMaker.MakeThing(ThingDef.Named("RadioactiveCoolant"), null) as Filth;
                radioCoolant.thickness = 15;
                GenSpawn.Spawn(radioCoolant, OccupiedRect().EdgeCells.RandomElement<IntVec3>());
                return true;
            }
            return false;
        }
        public bool spreadDust()
        {
            // Needs at least one rod; spawns radioactive dust of thickness 15 on a random edge
            // cell.
            if (fuelCount > 0)
            {
                Log.Warning("spreadDust");
                Filth radioDust = ThingMaker.MakeThing(ThingDef.Named("RadioactiveDust"), null) as Filth;
                radioDust.thickness = 15;
                GenSpawn.Spawn(radioDust, OccupiedRect().EdgeCells.RandomElement<IntVec3>());
                return true;
            }
            return false;
        }
        private void ConsumeAllFuel(int v)
        {
            // Rods are melted in fuel cell order, at most v of them.
            List<Thing> fuel = AllStorageCells.Select(slot => slot.GetFirstThing(ThingDef.Named("FuelRods"))).Where(item => item != null).ToList<Thing>();
            int num = 0;
            // Stops when rods run out or v is reached; a v of 12 or more melts every stored rod,
            // each with meltFuel(1f).
            while (fuel.Count() > 0 && num < v)
            {
                (fuel.ElementAt<Thing>(0) as FuelRod).meltFuel(1f);
                fuel.RemoveAt(0);
                num++;
            }
        }
        /// <summary>
        /// Shows the core temperature to three decimals, a warning line when the core is cracked,
        /// and the current rod limit.
        /// </summary>
        public override string GetInspectString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(base.GetInspectString());
            stringBuilder.Append("Core Temp " + this.coreTemp.ToStringTemperature("0.000"));
            stringBuilder.AppendLine();
            if (crackedCore)
            {
                stringBuilder.Append(" Core is cracked!");
                stringBuilder.AppendLine();
            }
            stringBuilder.Append("Fuel rod limit = " + this.fuelRodLimit);

            return stringBuilder.ToString();
        }
        /// <summary>
        /// Lowers the limit, never below 1, then swaps the slot group: the old group leaves the
        /// manager first, and the cell cache is rebuilt before the new SlotGroup so
        /// AllSlotCellsList returns the shorter list.
        /// </summary>
        void dec()
        {
            this.fuelRodLimit = Mathf.Clamp(this.fuelRodLimit - 1, 1, 12);
            Find.SlotGroupManager.RemoveGroup(this.GetSlotGroup());
            this.cachedSlotCells = this.AllSlotCells().ToList<IntVec3>();
           this.slotGroup = new SlotGroup(this);
            }
        /// <summary>
        /// Same as dec in the other direction, never above 12; the cache is rebuilt before the new
        /// SlotGroup for the same reason.
        /// </summary>
        void inc()
        {
            this.fuelRodLimit = Mathf.Clamp(this.fuelRodLimit + 1, 1, 12);
            Find.SlotGroupManager.RemoveGroup(this.GetSlotGroup());
            this.cachedSlotCells = this.AllSlotCells().ToList<IntVec3>();
            this.slotGroup = new SlotGroup(this);
        }
            /// <summary>
            /// Adds two buttons after the base gizmos, wired to dec and inc for the rod limit.
            /// </summary>
            public override IEnumerable<Gizmo> GetGizmos()
        {

            foreach (Gizmo gizmo in base.GetGizmos())
            {
                yield return gizmo;
            }

            yield return new Command_Action
            {
                action = new Action(this.dec),
                defaultLabel = "-1",
                defaultDesc = "Lower limit by 1",
                hotKey = KeyBindingDefOf.Misc3,
                icon = ContentFinder<Texture2D>.Get("UI/lessRods")
            };
            yield return new Command_Action
            {
                action = new Action(this.inc),
                defaultLabel = "+1",
                defaultDesc = "Raise limit by 1",
                hotKey = KeyBindingDefOf.Misc2,
                icon = ContentFinder<Texture2D>.Get("UI/moreRods")
            };
                yield break;
        }
        /// <summary>
        /// Yields the first fuelRodLimit cells in the same order as AllFuelCells, as offsets from
        /// the bottom-left corner: columns 2 and 3 for rows 1 to 4, then columns 1 and 4 for rows 2
        /// and 3.
        /// </summary>
        public IEnumerable<IntVec3> AllSlotCells()
        {
            IntVec3 c = this.OccupiedRect().BottomLeft;
            // Example: a limit of 5 yields (2,1) through (2,4) and then (3,1).
            if (this.fuelRodLimit > 0)
            {
                IntVec3 intVec = c + new IntVec3(2, 0, 1);
                yield return intVec;
            }
            if (this.fuelRodLimit > 1)
            {
                IntVec3 intVec = c + new IntVec3(2, 0, 2);
                yield return intVec;
            }
            if (this.fuelRodLimit > 2)
            {
                IntVec3 intVec = c + new IntVec3(2, 0, 3);
                yield return intVec;
            }
            if (this.fuelRodLimit > 3)
            {
                IntVec3 intVec = c + new IntVec3(2, 0, 4);
                yield return intVec;
            }
            if (this.fuelRodLimit > 4)
            {
                IntVec3 intVec = c + new IntVec3(3, 0, 1);
                yield return intVec;
            }
            if (this.fuelRodLimit > 5)
            {
                IntVec3 intVec = c + new IntVec3(3, 0, 2);
                yield return intVec;
            }
            if (this.fuelRodLimit > 6)
            {
                IntVec3 intVec = c + new IntVec3(3, 0, 3);
                yield return intVec;
            }
            if (this.fuelRodLimit > 7)
            {
                IntVec3 intVec = c + new IntVec3(3, 0, 4);
                yield return intVec;
            }
            if (this.fuelRodLimit > 8)
            {
                IntVec3 intVec = c + new IntVec3(1, 0, 2);
                yield return intVec;
            }
            if (this.fuelRodLimit > 9)
            {
                IntVec3 intVec = c + new IntVec3(1, 0, 3);
                yield return intVec;
            }
            if (this.fuelRodLimit > 10)
            {
                IntVec3 intVec = c + new IntVec3(4, 0, 2);
                yield return intVec;
            }
            if (this.fuelRodLimit > 11)
            {
                IntVec3 intVec = c + new IntVec3(4, 0, 3);
                yield return intVec;
            }
        }

        /// <summary>
        /// The same twelve cells in the same order, always all of them, ignoring fuelRodLimit.
        /// </summary>
        public IEnumerable<IntVec3> AllFuelCells()
        {
            IntVec3 c = this.OccupiedRect().BottomLeft;

            IntVec3 intVec = c + new IntVec3(2, 0, 1);
            yield return intVec;
            intVec = c + new IntVec3(2, 0, 2);
            yield return intVec;
            intVec = c + new IntVec3(2, 0, 3);
            yield return intVec;
            intVec = c + new IntVec3(2, 0, 4);
            yield return intVec;
            intVec = c + new IntVec3(3, 0, 1);
            yield return intVec;
            intVec = c + new IntVec3(3, 0, 2);
            yield return intVec;
            intVec = c + new IntVec3(3, 0, 3);
            yield return intVec;
            intVec = c + new IntVec3(3, 0, 4);
            yield return intVec;
            intVec = c + new IntVec3(1, 0, 2);
            yield return intVec;
            intVec = c + new IntVec3(1, 0, 3);
            yield return intVec;
            intVec = c + new IntVec3(4, 0, 2);
            yield return intVec;
            intVec = c + new IntVec3(4, 0, 3);
            yield return intVec;

        }

        public bool StorageTabVisible
        {
            get
            {
                return true;
            }
        }

        #region Storage handling

        public SlotGroup GetSlotGroup()
        {
            return this.slotGroup;
        }

        #region ISlotGroupParent interface

        /// <summary>
        /// Offers a lesson only for player-owned reactors receiving items whose def names one.
        /// </summary>
        public virtual void Notify_ReceivedThing(Thing newItem)
        {
            if (this.Faction == Faction.OfPlayer && newItem.def.storedConceptLearnOpportunity != null)
            {

                LessonAutoActivator.TeachOpportunity(newItem.def.storedConceptLearnOpportunity, OpportunityType.GoodToKnow);
            }
        }

        public virtual void Notify_LostThing(Thing newItem)
        {
        }

        /// <summary>
        /// Builds the cache lazily; after that only SpawnSetup, inc and dec refresh it.
        /// </summary>
        public List<IntVec3> AllSlotCellsList()
        {
            if (this.cachedSlotCells == null)
            {
                this.cachedSlotCells = this.AllSlotCells().ToList<IntVec3>();
            }
            return this.cachedSlotCells;
        }

        public StorageSettings GetStoreSettings()
        {
            return this.settings;
        }

        public StorageSettings GetParentStoreSettings()
        {
            // The parent limits come from the def's fixed storage settings, not from another
            // building.
            return this.def.building.fixedStorageSettings;
        }
        #endregion

        public string SlotYielderLabel()
        {
            return this.LabelCap;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Each new reactor gets its own storage settings, seeded from the def's defaults when it
        /// has any.
        /// </summary>
        public override void PostMake()
        {
            base.PostMake();
            this.settings = new StorageSettings(this);
            if (this.def.building.defaultStorageSettings != null)
            {
                this.settings.CopyFrom(this.def.building.defaultStorageSettings);
            }
        }

        public override void DeSpawn()
        {
            // The slot group is told first, while the building is still spawned.
            if (this.slotGroup != null)
            {
                this.slotGroup.Notify_ParentDestroying();
            }
            base.DeSpawn();
        }
        #endregion
    }
}
