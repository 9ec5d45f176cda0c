using RimWorld;
using Verse;
using Xunit;

namespace Rimushima.Tests
{
    public class RelayTests
    {
        [Fact]
        public void BoxesTakeTheOutputOfTheOtherNetsOfTheirChannel()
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

            // The lone box takes the core's net less the box there, and the box by the core takes
            // the lone box's net less the lone box: neither takes its own output back.
            Find.TickManager.DoTicks(10);
            float coreOutput = core.GetComp<CompPowerPlant>().PowerOutput;
            Assert.True(coreOutput > 0f);
            Assert.Equal(coreOutput, alone.GetComp<CompPowerTrader>().PowerOutput);
            Assert.Equal(0f, byCore.GetComp<CompPowerTrader>().PowerOutput);
            Assert.Equal(0f, otherChannel.GetComp<CompPowerTrader>().PowerOutput);
        }
    }
}
