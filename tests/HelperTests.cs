using LiveUpdate;
using Xunit;

public class HelperTests
{
    [Fact]
    public void HasNewVersionComparesTheFourPartsInOrder()
    {
        Assert.True(Helper.HasNewVersion("1.2.3.4", "2.2.3.4"));
        Assert.True(Helper.HasNewVersion("1.2.3.4", "1.3.3.4"));
        Assert.True(Helper.HasNewVersion("1.2.3.4", "1.2.4.4"));
        Assert.True(Helper.HasNewVersion("1.2.3.4", "1.2.3.5"));
        Assert.False(Helper.HasNewVersion("2.0.0.0", "1.9.9.9"));
        Assert.False(Helper.HasNewVersion("1.2.3.4", "1.2.3.4"));
    }
}
