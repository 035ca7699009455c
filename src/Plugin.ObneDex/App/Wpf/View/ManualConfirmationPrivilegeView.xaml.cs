/*
 * Window where the cashier enters a guest's bonus link or card number. Ok turns the entry into
 * guest data for the open order and passes it to IObneDexHelper, which applies the preference.
 */
using System.Linq;
using System.Windows;
using Clients.ObneDex.Helpers;
using Ninject;
using Plugin.ObneDex.App.Interfaces;
using Plugin.ObneDex.App.Models;
using Plugin.ObneDex.App.Validators;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.ObneDex.App.Wpf.View
{
    /// <summary>
    /// Ввод бонусной ссылки или кода карты гостя
    /// </summary>
    public partial class ManualConfirmationPrivilegeView : Window
    {
        private readonly IOrder _order;
        private readonly IOperationService _operationService;

        public ManualConfirmationPrivilegeView(IOrder order, IOperationService operationService)
        {
            InitializeComponent();
            _order = order;
            _operationService = operationService;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            var entry = Entry.Text.Trim();
            var information = new AddedDiscountInformation { Order = _order, OperationService = _operationService };
            // A valid bonus link takes priority. Otherwise an entry made only of digits is taken
            // as a card number: "0042" becomes UserNumber "0042", while "ab12" or an empty entry
            // fails both tests and shows the link validator's errors.
            var validation = new BonusLinkValidator().Validate(entry);
            if (validation.IsValid)
            {
                // The link is lower-cased before its guid is extracted.
                information.UserId = BonusLinkHelper.GetGuidFromLink(entry.ToLower());
            }
            else if (entry.Length > 0 && entry.All(char.IsDigit))
            {
                information.UserNumber = entry;
            }
            else
            {
                // The window stays open so the cashier can correct the entry.
                Error.Text = validation.ToString();
                return;
            }

            PluginContext.Kernel.Get<IObneDexHelper>().AddPreference(information);
            Close();
        }
    }
}
