/*
 * Picks a random colonist-owned reactor core and asks it to crack a fuel rod, sending the standard
 * letter and returning true only when that crack succeeds.
 */
#region

using System;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;

#endregion

namespace Rimushima
{
    public class IncidentWorker_CrackedFuelrod : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            var list = Find.ListerBuildings.AllBuildingsColonistOfClass<reactorCore>().ToList();
            // With no reactor cores the incident fails before anything else runs.
            if (list.Count() == 0)
            {
                return false;
            }
            var core = list.RandomElement();
            if (core.crackFuelRod())
            {
                SendStandardLetter();
                return true;
            }
            return false;
        }
    }
}
