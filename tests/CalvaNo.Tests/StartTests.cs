/*
 * Checks the first screen after a fresh start: Setup offers Facebook, Google and e-mail sign-in,
 * but no Apple button.
 */
using CalvaNo.Host;
using Xunit;

namespace CalvaNo.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void FirstStartShowsSetupWithoutTheAppleButton()
        {
            Start();

            var screen = Screen.Read(App);

            Assert.Equal("page: Setup", screen[0]);
            Assert.Contains("Continue with Facebook", screen);
            Assert.Contains("Continue with Google", screen);
            Assert.Contains("Continue with Email", screen);
            Assert.DoesNotContain("Continue with Apple", screen);
        }
    }
}
