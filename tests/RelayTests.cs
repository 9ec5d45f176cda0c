using RimWorld;
using Verse;
using Xunit;

namespace Rimushima.Tests
{
    public class RelayTests
    {
        [Fact]
        public void BoxesTakeTheOutputOfTheLastBoxNetOfTheirChannel()
        {
            Host.NewMap();
            reactorCore core = Host.Core(2, 2);
            core.controlRodTo = 1f;
            Find.TickManager.DoTicks(500);
            magicBox alone = Host.Spawn<magicBox>("magicBox", 30, 30);
            magicBox byCore = Host.Spawn<magicBox>("magicBox", 7, 10);
            magicBox otherChannel = Host.Spawn<magicBox>("magicBox", 40, 40);
            otherChannel.conduitNet = magicBox.ConduitNet.Red;
            Assert.NotSame(alone.GetComp<CompPowerTrader>().PowerNet, byCore.GetComp<CompPowerTrader>().PowerNet);

            // Each box runs over the boxes of its channel in order, the last match winning: the
            // lone box ends on the core's net, and the box by the core reads the lone box's net,
            // then its own net, which holds the core and its own new output.
            Find.TickManager.DoTicks(1);
            float coreOutput = core.GetComp<CompPowerPlant>().PowerOutput;
            Assert.True(coreOutput > 0f);
            Assert.Equal(coreOutput, alone.GetComp<CompPowerTrader>().PowerOutput);
            Assert.Equal(2f * coreOutput, byCore.GetComp<CompPowerTrader>().PowerOutput);
            Assert.Equal(0f, otherChannel.GetComp<CompPowerTrader>().PowerOutput);
        }
    }
}
