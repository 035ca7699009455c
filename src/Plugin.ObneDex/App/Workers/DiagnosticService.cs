/*
 * Runs five status checks on the plugin settings and the server connection, and keeps one
 * DiagnosticDto per check in a SourceList that views read through Connect. Each check builds a
 * result with a fixed Id from 1 to 5 and passes it to AddInformation, which replaces the entry
 * with that Id or adds it, on the UI dispatcher. The checks run on every non-null config the
 * configuration service pushes and, after Start, in a loop every ten minutes until Stop cancels
 * it. When any entry is an error, ShowInformation opens the diagnostic window unless a flag says
 * it is already showing.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Clients.ObneDex.Interfaces;
using DynamicData;
using Plugin.Extension;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Wpf.Model;
using Plugin.ObneDex.App.Wpf.View;
using Serilog;

namespace Plugin.ObneDex.App.Workers
{
    public class DiagnosticService : IDiagnosticService, IDisposable
    {
        private readonly IConfigurationService _configurationService;
        private readonly IPremiumClient _premiumClient;

        /// <summary>
        /// Holds the latest result per check Id. It is changed only inside the dispatcher, so bound
        /// views see changes on the UI thread.
        /// </summary>
        private readonly SourceList<DiagnosticDto> _diagnosticsInfo = new SourceList<DiagnosticDto>();

        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private bool disposedValue;
        /// <summary>
        /// True while the diagnostic window is open, so that ShowInformation skips opening another.
        /// </summary>
        private bool IsShowWindowDiagnostic;

        /// <summary>
        /// Replaced by every non-null config the configuration service pushes, so later checks read
        /// the newest settings.
        /// </summary>
        private IObmenoConfig _obmenoConfig;

        public DiagnosticService(IConfigurationService configurationService, IPremiumClient premiumClient)
        {
            _configurationService = configurationService;
            _premiumClient = premiumClient;

            // Read once here so that checks have settings before any save is pushed.
            _obmenoConfig = _configurationService.GetObmenoConfig();
            _configurationService.ObmenoConfigObserver.Where(q => q != null).Subscribe(conf =>
            {
                _obmenoConfig = conf;
                // The check methods contain no await, so calling them without awaiting still runs
                // each one to completion, in order, before the error test below.
                Task.Run(() =>
                {
                    CheckAccessTokenObneDex();
                    CheckSettingPaymentType();
                    CheckSettingDiscount();
                    CheckSettingAccount();
                    CheckAccessObneDex();
                    if (_diagnosticsInfo.Items
                        .Any(q => q.IsError))
                        Task.Run(() => ShowInformation());
                });
            });
        }

        /// <summary>
        /// Repeats all five checks and then sleeps ten minutes. Cancellation is tested only at the
        /// top of the loop, so Stop ends it only after the current sleep.
        /// </summary>
        private async Task DiagnosticInformationCheck(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                await CheckAccessTokenObneDex();

                await CheckSettingPaymentType();

                await CheckSettingDiscount();

                await CheckSettingAccount();

                await CheckAccessObneDex();

                if (_diagnosticsInfo.Items
                    .Any(q => q.IsError))
                    Task.Run(() => ShowInformation());
                Thread.Sleep(TimeSpan.FromMinutes(10));
            }
        }


        /// <summary>
        /// Error when AuthorizationToken is null or empty; on success the description is empty.
        /// </summary>
        private async Task CheckAccessTokenObneDex()
        {
            var status = new DiagnosticDto
            {
                Id = 1,
                Name = "Доступность токена ObneDex",
                IsError = string.IsNullOrEmpty(_obmenoConfig.AuthorizationToken),
                Description = string.IsNullOrEmpty(_obmenoConfig.AuthorizationToken)
                    ? "Недоступен токен ObneDex. Проверьте настройки плагина"
                    : string.Empty
            };
            AddInformation(status);
        }

        /// <summary>
        /// Reports success without inspecting any setting.
        /// </summary>
        private async Task CheckSettingPaymentType()
        {
            var status = new DiagnosticDto
            {
                Id = 2,
                Name = "Настройка типов оплаты",
                IsError = false
            };
            AddInformation(status);
        }

        private async Task CheckSettingDiscount()
        {
            var discountTypes = PluginContext.Operations.GetDiscountTypes()
                .Where(q => q.IsActive)
                .ToList();

            // Collects each configured discount name that has no active discount type with the
            // same name, compared case-insensitively.
            var errorDiscountsName = Consts.NameDiscounts.Select(s => s.Value)
                .Where(q => !discountTypes.Select(s => s.Name.ToLower()).Contains(q.ToLower())).ToArray();
            // IsError is set only when every configured name is missing. With three names and one
            // active, two are missing, so IsError stays false (2 is not 3) yet Description lists
            // both. Only with all three missing does IsError become true.
            var status = new DiagnosticDto
            {
                Id = 3,
                Name = "Настройки акций в iikoOffice",
                IsError = errorDiscountsName.Length == Consts.NameDiscounts.Count,
                Description = errorDiscountsName.Any()
                    ? $"Скидки: {string.Join(",", errorDiscountsName)}, не найдены или не активны"
                    : string.Empty
            };
            AddInformation(status);
        }

        private async Task CheckSettingAccount()
        {
            var status = new DiagnosticDto
            {
                Id = 4,
                Name = "Настройки Id локации для плагина",
                IsError = string.IsNullOrEmpty(_obmenoConfig.LocationId),
                Description = string.IsNullOrEmpty(_obmenoConfig.LocationId)
                    ? "Недоступен Id локации ObneDex. Проверьте настройки плагина"
                    : string.Empty
            };
            AddInformation(status);
        }

        /// <summary>
        /// Any exception from the request or from reading Data.Address, a null Data included,
        /// becomes an error entry stamped with the local time.
        /// </summary>
        private async Task CheckAccessObneDex()
        {
            DiagnosticDto status;
            try
            {
                var data = _premiumClient.GetLocationData(_obmenoConfig.LocationId);
                var address = data.Data.Address;
                status = new DiagnosticDto
                {
                    Id = 5,
                    Name = "Доступность хоста ObneDex",
                    IsError = false,
                    Description = string.Empty
                };
            }
            catch (Exception e)
            {
                Log.Error(e, "При попытке получить данные от ObneDex произошел сбой: {0}", e.Message);
                status = new DiagnosticDto
                {
                    Id = 5,
                    Name = "Доступность хоста ObneDex",
                    IsError = true,
                    Description =
                        $"[{DateTime.Now}] Хост ObneDex не доступен, либо не корректные настройки доступа"
                };
            }

            AddInformation(status);
        }

        /// <summary>
        /// Replacing by Id keeps one entry per check in place instead of appending a duplicate on
        /// every run.
        /// </summary>
        private void AddInformation(DiagnosticDto data)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var diag = _diagnosticsInfo.Items.FirstOrDefault(q => q.Id == data.Id);
                if (diag != null)
                {
                    _diagnosticsInfo.Replace(diag, data);
                    return;
                }

                _diagnosticsInfo.Add(data);
            });
        }


        public IObservable<IChangeSet<DiagnosticDto>> Connect()
        {
            return _diagnosticsInfo.Connect();
        }

        public void Start()
        {
            // Runs the ten-minute loop on a pool thread with the token that Stop cancels.
            Task.Run(() => { DiagnosticInformationCheck(cancellationTokenSource.Token); }, cancellationTokenSource.Token);
        }

        public void Stop()
        {
            cancellationTokenSource.Cancel();
            // Clearing empties bound views at once, while the loop ends only after its current
            // sleep.
            _diagnosticsInfo.Clear();
        }

        /// <summary>
        /// The flag turns true before the modal dialog opens and false after it closes, so a call
        /// made while it is open sees true and does nothing.
        /// </summary>
        public async Task ShowInformation()
        {
            if (!IsShowWindowDiagnostic)
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var view = new DiagnosticView();
                    IsShowWindowDiagnostic = !IsShowWindowDiagnostic;
                    view.ShowDialog();
                    IsShowWindowDiagnostic = !IsShowWindowDiagnostic;
                });
        }

        /// <summary>
        /// disposedValue makes Stop run only once, whether reached from Dispose or from the
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                Stop();
                disposedValue = true;
            }
        }

        ~DiagnosticService()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
