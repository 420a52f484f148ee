using Snakes;
using Xunit;

/// <summary>CommonTools.positiveMod, which Weapon.nextWeapon uses to wrap a step through a list.</summary>
public class CommonToolsTests
{
    [Fact]
    public void PositiveModWrapsNegativeValuesIntoTheRangeFromZeroToTheDivisor()
    {
        Assert.Equal(4, CommonTools.positiveMod(-1, 5));
        Assert.Equal(0, CommonTools.positiveMod(-5, 5));
    }
}
