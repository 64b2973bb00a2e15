using System;
using System.Linq;
using CalvaNo.Host;
using Xamarin.Forms;
using Xunit;

namespace CalvaNo.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsSetupWithoutTheAppleButton()
        {
            var app = TestPhone.Start();

            var screen = Screen.Read(app);

            Assert.Equal("page: Setup", screen[0]);
            Assert.Contains("Continue with Facebook", screen);
            Assert.Contains("Continue with Google", screen);
            Assert.Contains("Continue with Email", screen);
            Assert.DoesNotContain("Continue with Apple", screen);
        }

        [Fact]
        public void EveryPageOfTheAppIsBuilt()
        {
            TestPhone.Start();
            var pages = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace == "CalvaNo.Views")
                .ToList();

            foreach (var type in pages)
            {
                var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                var args = ctor.GetParameters().Select(p =>
                    p.ParameterType == typeof(string) ? "1" : Activator.CreateInstance(p.ParameterType)).ToArray();
                var page = (Page)ctor.Invoke(args);
                Assert.NotNull(page);
            }
            Assert.True(pages.Count >= 30, $"only {pages.Count} pages");
        }
    }
}
