using Plugin.ObneDex.App.Wpf.View;
using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Plugin.ObneDex.App.Handlers.IikoIntegration
{
    /// <summary>
    /// Добавление кнопки на панель менеджера заказов
    /// </summary>
    public class AddButtonToEditOrderScreen : IDisposable
    {
        /// <summary>
        /// Признак высвобождения ресурсов
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Holds the button registration, so Dispose releases it.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public AddButtonToEditOrderScreen()
        {
            // The last argument is SVG path data for the button icon.
            PluginContext.Operations.AddButtonToOrderEditScreen(
                "ObneDex",
                ShowManualConfirmPrivilege,
                "M9.99942 0C7.91228 0 5.43771 2.00667 3.39657 5.38027C1.26914 8.87417 0 13.1995 0 16.9557C0 22.4546 3.08571 28 10 28C16.906 28 20 22.4546 20 16.9557C20 13.1995 18.7314 8.87417 16.6143 5.38027C14.554 2.00667 12.0797 0 9.99942 0Z")
                .DisposeWith(_disposables);
        }

        private void ShowManualConfirmPrivilege((Resto.Front.Api.Data.Orders.IOrder, Resto.Front.Api.IOperationService, Resto.Front.Api.UI.IViewManager) obj)
        {
            // The WPF view must be created on the UI thread. Invoke plus the modal ShowDialog
            // block the calling thread until the dialog closes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ManualConfirmationPrivilegeView confirmationPrivilege = new ManualConfirmationPrivilegeView(obj.Item1, obj.Item2);
                confirmationPrivilege.ShowDialog();
            });
        }

        #region IDisposable Support

        /// <summary>
        /// When called from the finalizer, disposing is false, so the managed _disposables is not
        /// touched. disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _disposables?.Dispose();
                }

                disposedValue = true;
            }
        }

        ~AddButtonToEditOrderScreen()
        {
            // Не изменяйте этот код. Разместите код очистки выше, в методе Dispose(bool disposing).
            Dispose(false);
        }

        // Этот код добавлен для правильной реализации шаблона высвобождаемого класса.
        public void Dispose()
        {
            // Не изменяйте этот код. Разместите код очистки выше, в методе Dispose(bool disposing).
            Dispose(true);
            // Dispose already ran, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
