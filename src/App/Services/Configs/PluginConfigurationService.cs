/*
 * Supplies the plugin's configuration to the shared base service by giving it the two XML file
 * names and a fallback object.
 */
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services.Configs
{
    public sealed class PluginConfigurationService : BaseConfigurationService<PluginConfig>
    {
        public PluginConfigurationService(
            IPluginIntegrationService integrationService,
            IAppCache appCache,
            ILogger logger)
            : base(integrationService, appCache, logger)
        {
        }

        protected override string BaseConfigFileName => "base.brinetix_testing_config.xml";

        protected override string ConfigFileName => "brinetix_testing_config.xml";

        /// <summary>
        /// Each call builds a new instance, so no two callers share one default object.
        /// </summary>
        protected override PluginConfig GetDefaultConfig()
        {
            return new PluginConfig();
        }
    }
}
