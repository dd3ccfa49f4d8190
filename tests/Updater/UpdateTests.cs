using updater.Models;
using Xunit;

namespace Tests.Updater
{
    // The updater's job: check for a newer version and decide how to install it.
    // Update decides by comparing its version with the installed one.
    public class UpdateTests
    {
        /// <summary>
        /// Only the version is set, since the comparisons read nothing else.
        /// </summary>
        private static Update Release(string version) => new Update { version = version };

        [Fact]
        public void NewerReleaseIsNewerThanInstalledAndNotOlder()
        {
            Update update = Release("v2.1.0");
            // A leading "v" is ignored on either side.
            Assert.True(update.is_newer_equal_than("2.0.9"));
            Assert.False(update.is_older_equal_than("2.0.9"));
        }

        [Fact]
        public void OlderReleaseIsOlderThanInstalled()
        {
            Update update = Release("1.9.10");
            // Parts compare as numbers, so 1.9.10 is older than 1.10.0 because 9 < 10.
            Assert.True(update.is_older_equal_than("v1.10.0"));
            Assert.False(update.is_newer_equal_than("v1.10.0"));
        }

        [Fact]
        public void EqualVersionsCountAsBothNewerAndOlderEqual()
        {
            // Equal versions satisfy both checks, so the two are not opposites.
            Update update = Release("v3.0.1");
            Assert.True(update.is_newer_equal_than("3.0.1"));
            Assert.True(update.is_older_equal_than("v3.0.1"));
        }

        [Fact]
        public void MissingPartsCountAsZero()
        {
            Assert.True(Release("2.0").is_newer_equal_than("2.0.0"));
            Assert.True(Release("2.0").is_older_equal_than("2.0.0"));
            Assert.False(Release("2.0").is_newer_equal_than("2.0.0.1"));
        }

        [Fact]
        public void PartsCompareAsNumbersNotAsText()
        {
            // As text "1.10" sorts before "1.9", but as numbers 10 > 9.
            Assert.True(Release("1.10").is_newer_equal_than("1.9"));
            Assert.False(Release("1.9").is_newer_equal_than("1.10"));
        }
    }
}
