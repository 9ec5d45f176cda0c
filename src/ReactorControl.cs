/*
 * Control terminal building that links itself to one reactor core on its own power net and then
 * edits that core's control rod target and target temperature through its gizmos. Linking runs at
 * spawn and again on each rare tick while no core is held. It walks the net's transmitters in
 * order and takes the first core whose terminalConnect hands back that same core. The link is
 * recorded on both sides, with the core's reactorControl pointing back. Despawning asks the core
 * to disconnect and then clears the terminal's side.
 */
using System;
using System.Collections.Generic;
using RimWorld;
using Verse;
using UnityEngine;

namespace Rimushima
{
    /// <summary>
    /// Control terminal. It links to the first reactor core on its power net that accepts it, and
    /// its gizmos move that core's control rod and target temperature.
    /// </summary>
    public class ReactorControl : Building
    {
        public reactorCore linkedCore;

        public override void SpawnSetup()
        {
            base.SpawnSetup();
            TryLink();
        }

        public override void TickRare()
        {
            base.TickRare();
            // Retried while unlinked, so a core that joins the net later is found.
            if (linkedCore == null)
            {
                TryLink();
            }
        }

        private void TryLink()
        {
            foreach (CompPower trans in GetComp<CompPower>().PowerNet.transmitters)
            {
                reactorCore core = trans.parent as reactorCore;
                // A core that answers with anything other than itself has refused, and the search
                // moves on to the next transmitter.
                if (core != null && core.terminalConnect(this) == core)
                {
                    linkedCore = core;
                    core.reactorControl = this;
                    return;
                }
            }
        }

        public override void DeSpawn()
        {
            if (linkedCore != null)
            {
                // The core is told before base.DeSpawn runs, while the terminal is still spawned.
                linkedCore.terminalDisconnect(this);
                linkedCore = null;
            }
            base.DeSpawn();
        }

        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (Gizmo gizmo in base.GetGizmos())
            {
                yield return gizmo;
            }
            if (linkedCore == null)
            {
                yield break;
            }
            yield return MakeCommand("Rods -0.1", "Lower the control rod target by 0.1", "UI/lessRods", delegate
            {
                // Clamped to 0..1, so a raise from 0.95 gives 1, and lowering from 0.05 gives 0.
                linkedCore.controlRodTo = Mathf.Clamp(linkedCore.controlRodTo - 0.1f, 0f, 1f);
            });
            yield return MakeCommand("Rods +0.1", "Raise the control rod target by 0.1", "UI/moreRods", delegate
            {
                linkedCore.controlRodTo = Mathf.Clamp(linkedCore.controlRodTo + 0.1f, 0f, 1f);
            });
            yield return MakeCommand("Temp -50", "Lower the target temperature by 50", "UI/lessRods", delegate
            {
                // Floored at 0, while the raise below has no ceiling, so six presses of Temp +50
                // lift the target by 300 however high it already is.
                linkedCore.targetTemp = Mathf.Max(linkedCore.targetTemp - 50f, 0f);
            });
            yield return MakeCommand("Temp +50", "Raise the target temperature by 50", "UI/moreRods", delegate
            {
                linkedCore.targetTemp = linkedCore.targetTemp + 50f;
            });
        }

        private Command_Action MakeCommand(string label, string desc, string iconPath, Action action)
        {
            return new Command_Action
            {
                action = action,
                defaultLabel = label,
                defaultDesc = desc,
                icon = ContentFinder<Texture2D>.Get(iconPath)
            };
        }
    }
}
