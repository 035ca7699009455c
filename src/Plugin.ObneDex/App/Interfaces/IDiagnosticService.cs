/*
 * Contract for the connection diagnostics: Connect streams DynamicData change sets of check
 * results, which DiagnosticView binds to its list.
 */
using System;
using System.Threading.Tasks;
using DynamicData;
using Plugin.ObneDex.App.Wpf.Model;

namespace Plugin.ObneDex.App.Interfaces
{
    /// <summary>
    /// Сервис диагностики подключения
    /// </summary>
    public interface IDiagnosticService
    {
        IObservable<IChangeSet<DiagnosticDto>> Connect();

        void Start();

        void Stop();

        Task ShowInformation();
    }
}
