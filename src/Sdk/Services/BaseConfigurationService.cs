/*
 * Subclasses supply the two file names and a default value. GetConfig caches the result of
 * LoadConfig in the shared IAppCache, so the configs directory is searched only when the cache has
 * no entry. The first file found is deserialized into T with XmlSerializer, and which source was
 * used is logged.
 */
using LazyCache;
using Resto.Front.Api;
using Serilog;
using System.IO;
using System.Xml.Serialization;

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Reads the plug-in's configuration once from the host's config folder for the plug-in: the
    /// config file, else the base file, else the default.
    /// </summary>
    public abstract class BaseConfigurationService<T>
    {
        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        protected BaseConfigurationService(
            IPluginIntegrationService integrationService,
            IAppCache appCache,
            ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract string BaseConfigFileName { get; }

        protected abstract string ConfigFileName { get; }

        protected abstract T GetDefaultConfig();

        public T GetConfig()
        {
            // The key is the runtime subclass's full name, not T, so two subclasses with the same
            // T keep separate entries. LazyCache calls LoadConfig only when the key is missing.
            return _appCache.GetOrAdd(GetType().FullName, LoadConfig);
        }

        private T LoadConfig()
        {
            // ConfigFileName is checked first, so when both files exist the base file is never
            // read.
            foreach (var fileName in new[] { ConfigFileName, BaseConfigFileName })
            {
                var path = Path.Combine(_integrationService.GetConfigsDirectoryPath(), fileName);
                if (File.Exists(path))
                {
                    _logger.Information("Конфигурация загружена из файла {Path}.", path);
                    using (var stream = File.OpenRead(path))
                    {
                        // A file that exists but does not deserialize as T throws here. The loop
                        // does not fall back to the next file or to the default.
                        return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
            }

            _logger.Information("Файл конфигурации не найден, взята конфигурация по умолчанию.");
            return GetDefaultConfig();
        }
    }
}
