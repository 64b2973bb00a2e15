using System;
using System.Linq;
using CalvaNo.Host;
using Xamarin.Forms;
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

        [Fact]
        public void EveryPageOfTheAppIsBuilt()
        {
            Start();
            var pages = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace == "CalvaNo.Views")
                .ToList();

            foreach (var type in pages)
            {
                var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                var args = ctor.GetParameters().Select(p =>
                    p.ParameterType == typeof(string) ? "1" : Activator.CreateInstance(p.ParameterType)).ToArray();
                Assert.NotNull(ctor.Invoke(args));
            }
            Assert.True(pages.Count >= 32, $"only {pages.Count} pages");
        }

        [Fact]
        public async System.Threading.Tasks.Task AfterSignInTheNextStartShowsTheTabs()
        {
            await StartSignedIn();

            var screen = Screen.Read(App);

            Assert.Equal("page: ChurchMenu", screen[0]);
            Assert.Equal("tabs: Church, Notes, Profile", screen[1]);
        }
    }
}
