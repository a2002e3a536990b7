/*
 * Checks the helpers the online game relies on: short ids and logins, float parsing of saved
 * strings, the level and experience curve, fence health and damage, gun condition colours and
 * trader prices. Only the id test sets anything up, by waking a Loader on a fresh data folder; the
 * other tests call the helpers directly.
 */
using System.Globalization;
using System.Linq;
using Xunit;

public class OnlineHelpersTests
{
    [Fact]
    public void ShortIdsAreNeverEmptyAndLongEnoughForAPassword()
    {
        Play.Component<Loader>();
        // Each of 200 ids must have at least six characters, and no two may repeat.
        var ids = Enumerable.Range(0, 200).Select(i => OnlineHelpers.GenerateShortID()).ToList();
        Assert.All(ids, id => Assert.True(id.Length >= 6));
        Assert.Equal(ids.Count, ids.Distinct().Count());
        // A generated login holds only lower-case letters and digits.
        Assert.Matches("^[a-z0-9]+$", Names.GenerateLogin());
    }

    [Fact]
    public void MakeFloatReadsWhatTheSavesWrite()
    {
        // Under German culture the decimal mark is a comma, yet MakeFloat must still read the
        // invariant strings the saves write, such as 5.700.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Assert.Equal(5.7f, OnlineHelpers.MakeFloat(5.7f.ToString("F3", CultureInfo.InvariantCulture)));
        Assert.Equal(-3.8f, OnlineHelpers.MakeFloat("-3.800"));
        // An empty string reads as 0 instead of failing.
        Assert.Equal(0f, OnlineHelpers.MakeFloat(""));
        // The culture is put back because the tests share the process and run one after another.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    [Fact]
    public void LevelAndExperienceAgree()
    {
        Assert.Equal(0f, OnlineHelpers.GetExp(0));
        Assert.Equal(1, OnlineHelpers.GetLevel(0f));
        for (int level = 1; level < 30; level++)
        {
            // For every level up to 29, the experience needed grows strictly.
            Assert.True(OnlineHelpers.GetExp(level) > OnlineHelpers.GetExp(level - 1));
            // Level n runs from GetExp(n - 1) up to GetExp(n), as OnlineHome's bar shows it.
            Assert.Equal(level, OnlineHelpers.GetLevel(OnlineHelpers.GetExp(level - 1)));
            // Just 0.01 below the next threshold is still the same level; for example, level 1
            // covers GetExp(0) = 0 up to just under GetExp(1).
            Assert.Equal(level, OnlineHelpers.GetLevel(OnlineHelpers.GetExp(level) - 0.01f));
        }
    }

    [Fact]
    public void EveryFenceTypeHasHealthAndTheTrapsDoDamage()
    {
        // Every value of the enum, including any added later, must have positive health.
        foreach (OnlineJSON.FenceType t in System.Enum.GetValues(typeof(OnlineJSON.FenceType)))
            Assert.True(OnlineHelpers.GetMaxHealth(t) > 0f, t.ToString());
        Assert.Equal(0f, OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.WoodWall));
        // A mine deals more damage than its own health, while a wooden wall deals none.
        Assert.True(OnlineHelpers.GetFenceDamage(OnlineJSON.FenceType.Mina) > OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.Mina));
        Assert.True(OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.ZhbWall) > OnlineHelpers.GetMaxHealth(OnlineJSON.FenceType.WoodWall));
    }

    [Fact]
    public void GunColourFollowsCondition()
    {
        // Condition -1 has its own colour, apart from the low, middle and full readings at 10, 50
        // and 100.
        Assert.Equal("#323232", OnlineHelpers.GunHPColor(-1));
        Assert.Equal("#aa0000", OnlineHelpers.GunHPColor(10));
        Assert.Equal("#c88c00", OnlineHelpers.GunHPColor(50));
        Assert.Equal("#006400", OnlineHelpers.GunHPColor(100));
    }

    [Fact]
    public void TraderGoodsCostMoreAndWornGunsLess()
    {
        Assert.True(OnlineHelpers.Price("Food", true, 100) > OnlineHelpers.Price("Food", false, 100));
        Assert.True(OnlineHelpers.Price("Details", false, 100) > OnlineHelpers.Price("Bullets", false, 100));
        string ak = Helpers.GetGunName(GunsData.GunType.AK47);
        // A gun's price scales with condition: at 50 it costs exactly half its price at 100.
        Assert.Equal(OnlineHelpers.Price(ak, false, 100) / 2f, OnlineHelpers.Price(ak, false, 50));
        // A condition of -1 is priced the same as 10.
        Assert.Equal(OnlineHelpers.Price(ak, false, 10), OnlineHelpers.Price(ak, false, -1));
    }
}
