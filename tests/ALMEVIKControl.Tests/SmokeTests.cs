using AlneTia.ALMEVIKControl;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void Registers()
    {
        Assert.InRange(ALMEVIKUtils.almevikGenericMessage, 0xC000, 0xFFFF);
        Assert.Equal(ALMEVIKUtils.almevikGenericMessage, ALMEVIKUtils.RegisterWindowMessage("ALMEVIKGenricCommand"));
    }
}
