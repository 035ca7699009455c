using Clients.ObneDex.Models;
using Plugin.ObneDex.App.Extensions;
using System.IO;
using System.Reflection;

namespace Plugin.ObneDex.App.Helpers
{
    /// <summary>
    /// Модуль конфигурации плагина OBMENO
    /// </summary>
    internal static class ObmenoConfigHelper
    {
        /// <summary>
        /// Наименование файла с настройкой
        /// </summary>
        private const string BaseConfigFileName = "base.obnedex_config.xml";
        /// <summary>
        /// The working copy in the host configs directory. Load and Save both use this path.
        /// </summary>
        private const string ObmenoConfigFileName = "obmeno_config.xml";

        /// <summary>
        /// Загрузка конфигурации
        /// </summary>
        /// <returns>Конфигурационный файл</returns>
        public static ObmenoConfig Load()
        {
            var configFilePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ObmenoConfigFileName);
            // Если в папке бд iiko существует файл с конфигурацией для obmeno, то используем его
            // В противном случае пытаемся взять файл base.obnedex_config.xml из той папки, где лежит плагин
            // Взятый файл копируем в папку iiko
            // Если файла base конфигурации не существует, то создаем файл в папке iiko, использую дефолтные конфиги
            var config = ObmenoConfig.Default;
            // Once this file exists, later loads always return from here, so edits to the base
            // file no longer apply.
            if (File.Exists(configFilePath))
            {
                // A malformed file throws from FromXml. Nothing here catches it.
                return File.ReadAllText(configFilePath).FromXml<ObmenoConfig>();
            }
            configFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);
            if (File.Exists(configFilePath))
            {
                config = File.ReadAllText(configFilePath).FromXml<ObmenoConfig>();
                // Copies the base file into the configs directory, so the next load takes the
                // first branch.
                Save(config);
                return config;
            }
            // With no file anywhere, the defaults are written out and returned.
            Save(config);
            return config;
        }

        /// <summary>
        /// Сохранение конфигурации
        /// </summary>
        /// <param name="config">Конфигурация</param>
        public static void Save(ObmenoConfig config)
        {
            // Overwrites any existing file as a whole.
            File.WriteAllText(Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ObmenoConfigFileName), config.ToXml());
        }
    }
}
