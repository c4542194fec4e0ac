/*
 * Checks that a fresh boot shows the start menu and its version text.
 */
using Xunit;

public class TitleTests
{
    [Fact]
    public void StartShowsTheStartMenuWithItsVersion()
    {
        Harness.Boot();
        Assert.Contains("[Panel_StartMenu]", Harness.Show());
        Assert.Contains("Version 1.0.0", Harness.Show());
    }
}
