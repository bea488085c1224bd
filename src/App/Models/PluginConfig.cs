/*
 * An empty settings model that the configuration service returns as its default.
 */
namespace Plugin.App.Models
{
    public class PluginConfig
    {
        public PluginConfig()
        {
        }
    }
}
