/*
 * Checks where the configuration service takes its settings from. With an empty configs folder it
 * falls back to a default and logs that. With only the base file it reads that file and logs its
 * name. Once the main file exists it wins over the base file, so non-XML text there makes loading
 * throw.
 */
using Plugin.App.Models;
using Plugin.App.Services.Configs;
using System.IO;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Job 7: the configuration file, else the base file, else the default.
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void GetConfig_TakesTheFileElseTheBaseFileElseTheDefault()
        {
            var host = Hosts.New();
            var folder = host.GetConfigsDirectoryPath();
            // Each call builds a new service with its own cache, so every load sees the folder as
            // it is at that moment.
            PluginConfig Load() => new PluginConfigurationService(host, Hosts.Cache(), Hosts.Logger(host)).GetConfig();

            Assert.NotNull(Load());
            Assert.Single(Hosts.Lines(host, "конфигурация по умолчанию"));

            File.WriteAllText(Path.Combine(folder, "base.brinetix_testing_config.xml"), "<PluginConfig />");
            Assert.NotNull(Load());
            Assert.Single(Hosts.Lines(host, "base.brinetix_testing_config.xml"));

            File.WriteAllText(Path.Combine(folder, "brinetix_testing_config.xml"), "not xml");
            Assert.Throws<System.InvalidOperationException>(() => Load());
        }
    }
}
