/*
 * Window that lists diagnostic results live. It binds the diagnostic service's change stream to a
 * read-only collection shown in Checks, and disposes that binding when the window closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using DynamicData;
using Ninject;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Wpf.Model;

namespace Plugin.ObneDex.App.Wpf.View
{
    /// <summary>
    /// Результаты проверок диагностики подключения
    /// </summary>
    public partial class DiagnosticView : Window
    {
        public DiagnosticView()
        {
            InitializeComponent();
            var subscription = PluginContext.Kernel.Get<IDiagnosticService>().Connect()
                .Bind(out ReadOnlyObservableCollection<DiagnosticDto> checks)
                .Subscribe();
            Checks.ItemsSource = checks;
            // Without this, the subscription would keep updating the collection after the window
            // has closed.
            Closed += (sender, e) => subscription.Dispose();
        }

        private void Close_Click(object sender, RoutedEventArgs e) => Close();
    }
}
