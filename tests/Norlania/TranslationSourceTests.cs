using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using NORLANIA.GUI.Resources;
using NORLANIA.Util;
using Xunit;

namespace Tests.Norlania
{
    // The language switch is global: these tests run alone, so no other test reads its texts in German.
    [CollectionDefinition("Language", DisableParallelization = true)]
    public class LanguageCollection { }

    // The program's texts come from TranslationSource, by key, in the chosen language.
    [Collection("Language")]
    public class TranslationSourceTests
    {
        // The language commands live in TitlebarViewModel, which cannot run without WPF; they set
        // TranslationSource.CurrentCulture, as this test does.
        [Fact]
        public void LanguageChangeSwitchesCultureAndRefreshesBoundTexts()
        {
            TranslationSource source = TranslationSource.Instance;
            List<string> changed = new List<string>();
            PropertyChangedEventHandler handler = (sender, e) => changed.Add(e.PropertyName);
            source.PropertyChanged += handler;
            try
            {
                source.CurrentCulture = new CultureInfo("de");

                Assert.Equal("de", source.CurrentCulture.Name);
                Assert.Equal(new[] { string.Empty }, changed);
                Assert.Equal("Fehler", source["xg070_error"]);
                // Each language of the menu holds its own text of every key of the English file (no fallback).
                IEnumerable<string> keys = Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false)
                    .Cast<DictionaryEntry>().Select(entry => (string)entry.Key);
                Assert.Equal(649, keys.Count());
                foreach (string language in new[] { "de", "fr", "it" })
                {
                    ResourceSet texts = Resources.ResourceManager.GetResourceSet(new CultureInfo(language), true, false);
                    Assert.All(keys, key => Assert.NotNull(texts.GetString(key)));
                }
            }
            finally
            {
                source.PropertyChanged -= handler;
                source.CurrentCulture = null;
            }
        }

        [Fact]
        public void EveryKeyTheCodeReadsHasAText()
        {
            IEnumerable<string> keys = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).Select(p => p.Name)
                .Append("xg073_failed_update_check");

            Assert.Equal(649, keys.Count());
            Assert.All(keys, key => Assert.NotNull(TranslationSource.Instance[key]));
        }

        [Fact]
        public void UnknownKeyGivesNoText()
        {
            Assert.Null(TranslationSource.Instance["xz999_no_such_key"]);
        }
    }
}
