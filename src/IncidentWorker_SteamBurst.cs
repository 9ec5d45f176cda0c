/*
 * Incident that picks a random colonist-owned reactorCore and asks it to burst a pipe. It fails
 * when no reactor exists or when burstPipe returns false, and it sends the standard letter only on
 * success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;
using UnityEngine;

namespace Rimushima
{
    public class IncidentWorker_SteamBurst : IncidentWorker
    {
        public override bool TryExecute(IncidentParms parms)
        {
            List<reactorCore> totalcores = Find.ListerBuildings.AllBuildingsColonistOfClass<reactorCore>().ToList<reactorCore>();
            Log.Warning("reactors  " + totalcores.Count());
            if (totalcores.Count() == 0)
                return false;
            // The empty check above ensures RandomElement always has a reactor to pick.
            reactorCore chosenreactor = totalcores.RandomElement<reactorCore>();
            if (!chosenreactor.burstPipe())
                return false;
            base.SendStandardLetter();
            return true;
        }
    }
}
