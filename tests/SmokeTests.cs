using Xunit;
using SYDATO.Import.Common;

public class SmokeTests
{
    [Fact]
    public void Metaname()
    {
        Assert.Equal("Drawing", ImportHelper.GetMetaname("a.dwg"));
    }
}
