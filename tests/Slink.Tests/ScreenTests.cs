using Xunit;

namespace Slink.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void BootScreenGoesToTheMenuOnAClick()
        {
            GameSession.Play(s =>
            {
                Assert.Equal("BOOT", s.State);
                s.Click(512, 384);
                s.Until(() => s.State == "MENU", "the menu");
            });
        }

        [Fact]
        public void BootScreenGoesToTheMenuAfterItsTime()
        {
            GameSession.Play(s =>
            {
                s.Until(() => s.State == "MENU", "the menu", 30);
            });
        }
    }
}
