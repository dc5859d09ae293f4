/*
 * Checks the language repository and the localization dictionary that the program's start wires
 * together. Each test builds an Autofac container from the common and languages modules and
 * resolves the repository from it. The tests change process-wide culture state: the thread
 * cultures, the default thread cultures and the dictionary's culture. The fields capture the
 * starting cultures when the class is constructed, and Dispose puts them back, so a culture one
 * test switches to does not leak into the next test.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Xml.Linq;
using Autofac;
using Valsanix.Report.Common;
using Valsanix.Report.Languages;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace Valsanix.Report.Tests.Languages
{
    public class LanguageRepositoryTests : IDisposable
    {
        /// <summary>
        /// Captured at construction, before any test switches language, so that Dispose can restore
        /// the thread and dictionary cultures.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly CultureInfo _dictionaryCulture = LocalizeDictionary.Instance.Culture;
        private readonly IContainer _container;
        private readonly ILanguageRepository _repository;

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own container and its
        /// own repository.
        /// </summary>
        public LanguageRepositoryTests()
        {
            // As the program's start sets them.
            LocalizeDictionary.Instance.DefaultAssembly = "Valsanix.Report.Languages";
            LocalizeDictionary.Instance.DefaultDictionary = "Language";
            var builder = new ContainerBuilder();
            builder.RegisterModule<CommomIocModule>();
            builder.RegisterModule<LanguagesIocModule>();
            _container = builder.Build();
            _repository = _container.Resolve<ILanguageRepository>();
        }

        /// <summary>
        /// Runs after each test and undoes what SetCulture may have changed. The default thread
        /// cultures go back to null rather than to saved values.
        /// </summary>
        public void Dispose()
        {
            _container.Dispose();
            LocalizeDictionary.Instance.Culture = _dictionaryCulture;
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.DefaultThreadCurrentUICulture = null;
        }

        [Fact]
        public void Lists_the_neutral_and_satellite_languages_each_with_its_flag()
        {
            var cultures = _repository.GetCultures();

            // Name uses a hyphen and DisplayName an underscore; the neutral en-GB set comes first
            // and the en-US satellite second.
            Assert.Equal(new[] { "en-GB", "en-US" }, cultures.Select(c => c.Name));
            Assert.Equal(new[] { "en_GB", "en_US" }, cultures.Select(c => c.DisplayName));
            Assert.Equal("/Valsanix.Report.Languages;component/Resources/Flags/en-US.jpg", cultures[1].Flag);

            // Each flag the list names is a WPF resource of the assembly.
            var assembly = typeof(LanguagesIocModule).Assembly;
            using (var stream = assembly.GetManifestResourceStream("Valsanix.Report.Languages.g.resources"))
            {
                var entries = new ResourceReader(stream).Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                foreach (var culture in cultures)
                {
                    // Splitting the pack path on "component/" keeps the part after it. For
                    // example, "/Valsanix.Report.Languages;component/Resources/Flags/en-US.jpg"
                    // becomes "resources/flags/en-us.jpg". It is lowercased because WPF stores the
                    // keys of its g.resources in lower case.
                    Assert.Contains(culture.Flag.Split(new[] { "component/" }, StringSplitOptions.None)[1].ToLowerInvariant(), entries);
                }
            }
        }

        [Fact]
        public void Finds_a_language_by_name_and_falls_back_to_en_GB()
        {
            Assert.Equal("en-US", _repository.GetCultureByName("en-US").Name);
            // An unknown culture such as fr-FR falls back to en-GB rather than returning null.
            Assert.Equal("en-GB", _repository.GetCultureByName("fr-FR").Name);
        }

        [Fact]
        public void Switching_language_sets_the_culture_and_gives_the_Stimulsoft_localization()
        {
            // A whitespace name returns no stream and leaves the UI culture as it was.
            Assert.Null(_repository.SetCulture(" "));
            Assert.Equal(_uiCulture, Thread.CurrentThread.CurrentUICulture);

            using (var stream = _repository.SetCulture("en-US"))
            {
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.Equal("en-US", LocalizeDictionary.Instance.Culture.Name);
                // The returned stream is the Stimulsoft localization XML. Its root carries the
                // neutral culture name "en", not "en-US".
                Assert.Equal("en", XDocument.Load(stream).Root.Attribute("cultureName").Value);
            }

            // The satellite holds its own entries; the others fall back to the neutral set.
            Assert.Equal("English (United States)", "Language_en_US".GetLocalizedValue<string>());
            Assert.Equal("All", "General_All".GetLocalizedValue<string>());
        }

        [Fact]
        public void Reads_a_localized_text_and_null_for_an_unknown_key()
        {
            Assert.Equal("All", "General_All".GetLocalizedValue<string>());
            // A key the dictionary lacks yields null rather than the key text or an exception.
            Assert.Null("No_Such_Key".GetLocalizedValue<string>());
        }
    }
}
