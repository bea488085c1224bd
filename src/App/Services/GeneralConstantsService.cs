/*
 * Gives the SDK fixed plugin identity, release and telemetry settings through
 * IGeneralConstantsService, as compile-time constants and literal strings.
 */
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        /// <summary>
        /// EntryPoint's license attribute repeats this number as its own literal, so changing one
        /// does not change the other.
        /// </summary>
        public const int PluginLicense = 21016318;
        public const string Version = "0.1.1.13";
        public int PluginLicenseModuleId => PluginLicense;
        public string IikoUserPin => "IIKO_USER_PIN";
        public string ReleaseVersion => Version;
        public string SentryDsn => "https://SENTRY_PUBLIC_KEY@sentry.braleria.example/106";
        public string ElkUrl => "https://crm4rest.elk.braleria.example";
        public string ProjectName => "iiko-braleria-brinetix-testing-platform-v8";
        public string ReleaseType => "dev";
        public string AppMetricaToken => string.Empty;
    }
}
