/*
 * Constant plug-in settings, registered as a single instance by AddGeneralConstantsService;
 * AddIiko authenticates with IikoUserPin the first time ICredentials is resolved.
 */
namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// The plug-in's fixed settings.
    /// </summary>
    public interface IGeneralConstantsService
    {
        int PluginLicenseModuleId { get; }

        string IikoUserPin { get; }

        string ReleaseVersion { get; }

        string SentryDsn { get; }

        string ElkUrl { get; }

        string ProjectName { get; }

        string ReleaseType { get; }

        string AppMetricaToken { get; }
    }
}
