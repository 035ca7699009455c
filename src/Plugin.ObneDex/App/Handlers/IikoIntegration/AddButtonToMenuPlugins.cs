using Ninject;
using Plugin.ObneDex.App.Interfaces;
using System;
using System.Reactive.Disposables;

namespace Plugin.ObneDex.App.Handlers.IikoIntegration
{
    /// <summary>
    /// Добавление кнопки к меню плагинов
    /// </summary>
    public class AddButtonToMenuPlugins : IDisposable
    {
        /// <summary>
        /// Признак высвобождения ресурсов
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Cервис диагностики
        /// </summary>
        private readonly IDiagnosticService _diagnosticService;

        /// <summary>
        /// Дисоуновщик
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Конструктор
        /// </summary>
        public AddButtonToMenuPlugins()
        {
            // The diagnostic service is resolved from the Ninject kernel and started as soon as
            // the menu buttons are created.
            _diagnosticService = PluginContext.Kernel.Get<IDiagnosticService>();
            _diagnosticService.Start();

            // Each registration handle goes into _disposables, so Dispose releases both buttons.
            PluginContext.Operations.AddButtonToPluginsMenu("Конфигурация ObneDex",
                ShowConfigurationView
                ).DisposeWith(_disposables);

            PluginContext.Operations.AddButtonToPluginsMenu("Диагностика подключения ObneDex",
                ShowDiagnosticView
                ).DisposeWith(_disposables);
        }

        /// <summary>
        /// Вывод окна диагностики
        /// </summary>
        /// <param name="vm">Менеджер представлений и принтер чеков</param>

        private void ShowDiagnosticView((Resto.Front.Api.UI.IViewManager, Resto.Front.Api.IReceiptPrinter) vm)
        {
            try
            {
                // Only exceptions thrown while opening are caught and logged here. The returned
                // Task is not awaited.
                _diagnosticService.ShowInformation();
            }
            catch (Exception e)
            {
                PluginContext.IikoLogger.Error("При вызове окна диагностики плагина произошел сбой", e);
            }
        }

        /// <summary>
        /// Вывод окна конфигурации
        /// </summary>
        /// <param name="vm">Менеджер представлений и принтер чеков</param>
        private void ShowConfigurationView((Resto.Front.Api.UI.IViewManager, Resto.Front.Api.IReceiptPrinter) vm)
        {
            // A null result means the permission check was not passed, so the configuration window
            // is not opened.
            if (vm.Item1.ShowCheckPermissionPopup("B_ADM", true) is null)
            {
                return;
            }
            try
            {
                PluginContext.Configuration.ShowConfiguration(vm.Item1);
            }
            catch (Exception e)
            {
                // The error is logged to the host log, so the menu callback does not throw into
                // the host.
                PluginContext.IikoLogger.Error("При вызове окна настроек плагина произошел сбой", e);
            }
        }

        /// <summary>
        /// Очистка объектов
        /// </summary>
        /// <param name="disposing">Статус</param>
        private protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes a second call do nothing. The finalizer path skips managed
            // objects.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _disposables?.Dispose();
                }

                disposedValue = true;
            }
        }

        ~AddButtonToMenuPlugins()
        {
            // Не изменяйте этот код. Разместите код очистки выше, в методе Dispose(bool disposing).
            Dispose(false);
        }

        // Этот код добавлен для правильной реализации шаблона высвобождаемого класса.
        public void Dispose()
        {
            // Не изменяйте этот код. Разместите код очистки выше, в методе Dispose(bool disposing).
            Dispose(true);
            // Dispose already ran, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
    }
}
