/*
 * Resolves the theme repository from the MahApps extensions module and checks its lists of accents
 * and base themes, their localized display names, and how SetTheme switches the current theme and
 * accent.
 */
using System.Linq;
using Autofac;
using Valsanix.Report.Languages;
using Valsanix.Report.MahAppExtentions;
using Xunit;

namespace Valsanix.Report.Tests.ModelWrappers
{
    public class ThemeRepositoryTests
    {
        [Fact]
        public void Theme_repository_lists_named_accents_and_themes_and_switches_the_current_ones()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<MahAppExtentionsIocModule>();
            using (var container = builder.Build())
            {
                var repository = container.Resolve<IThemeRepository>();
                var accents = repository.GetAvailableAccent;
                var themes = repository.GetAvailableTheme;

                // There are 23 accents and two base themes, light and dark.
                Assert.Equal(23, accents.Count);
                Assert.Equal(new[] { "BaseLight", "BaseDark" }, themes.Select(t => t.Name));
                // Every choice has its display name in the Color resources.
                Assert.All(accents.Select(a => a.Name).Concat(themes.Select(t => t.Name)),
                           name => Assert.False(string.IsNullOrEmpty(name.GetLocalizedValueMahAppExtentionsColor<string>()), name));
                Assert.Equal("Light", "BaseLight".GetLocalizedValueMahAppExtentionsColor<string>());

                repository.SetTheme("BaseDark", "Cobalt");
                Assert.Equal("BaseDark", repository.CurrentThemeData.Name);
                Assert.Equal("Cobalt", repository.CurrentAccentData.Name);
                // The current accent carries the same brush as the matching entry in the available
                // list.
                Assert.Equal(accents.Single(a => a.Name == "Cobalt").ColorBrush, repository.CurrentAccentData.ColorBrush);

                // A missing or unknown name keeps the current one.
                repository.SetTheme(null, "Red");
                repository.SetTheme("Unknown", null);
                Assert.Equal("BaseDark", repository.CurrentThemeData.Name);
                Assert.Equal("Red", repository.CurrentAccentData.Name);

                repository.SetTheme("BaseLight", "Cobalt");
                // The brush is an ARGB hex string; for the light theme it is opaque white.
                Assert.Equal("#FFFFFFFF", repository.CurrentThemeData.ColorBrush);
            }
        }
    }
}
