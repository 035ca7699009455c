/*
 * Registers a second payment system with the front API, keyed "obnedex_gift" and built like the
 * discount processor. Register creates one instance, hands it to RegisterPaymentSystem and returns
 * the registration handle, or null on any failure. Its handlers do no work. The one difference in
 * behaviour from the discount processor is that preliminary payment editing returns true instead
 * of false. Silent payment is again reported as possible while PaySilently is empty.
 */
using System;
using PaymentSystemException = Resto.Front.Api.Exceptions.PaymentSystemException;
using LicenseRestrictionException = Resto.Front.Api.Exceptions.LicenseRestrictionException;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.ObneDex.App.Processors
{
    /// <summary>
    /// Unlike the discount processor, this class does not override InitializeLifetimeService, so a
    /// remoting proxy to it gets the default lease.
    /// </summary>
    internal class ObneDexGiftPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        #region static API

        /// <summary>
        /// The caller owns the returned handle and must handle null, since both catch blocks
        /// swallow their exception.
        /// </summary>
        public static IDisposable Register()
        {
            try
            {
                // The handle is returned from inside the try block, so reaching the final return
                // means registration threw.
                var paymentProcessor = PluginContext.Operations.RegisterPaymentSystem(new ObneDexGiftPaymentProcessor(), false);
                Log.Information("{ProcessorName} was registered.", nameof(ObneDexGiftPaymentProcessor));
                return paymentProcessor;
            }
            catch (Resto.Front.Api.Exceptions.LicenseRestrictionException ex)
            {
                // A license refusal is logged with the processor name.
                Log.Error(ex, "{ProcessorName} was not registered.", nameof(ObneDexGiftPaymentProcessor));
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its message as the template.
                Log.Error(ex, ex.Message);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// This key is distinct from the discount processor's "obnedex_discount".
        /// </summary>
        public string PaymentSystemKey => "obnedex_gift";

        public string PaymentSystemName => "obnedex gift";

        /// <summary>
        /// Leaves the payment data context untouched.
        /// </summary>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Метод нажатия кнопки оплаты
        /// </summary>

        public void Pay(decimal sum,
            IOrder order,
            IPaymentItem paymentItem,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IOperationService operationService,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {

        }

        /// <summary>
        /// The emergency cancel, return and payment-added handlers are empty: no sum, order or
        /// transaction is checked, and nothing is reversed or recorded.
        /// </summary>
        public void EmergencyCancelPayment(decimal sum,
            Guid? orderId,
            Guid paymentTypeId,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
        }

        public void ReturnPayment(decimal sum,
            Guid? orderId,
            Guid paymentTypeId,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
        }

        public void OnPaymentAdded(IOrder order,
            IPaymentItem paymentItem,
            IUser cashier,
            IOperationService operationService,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
        }

        public bool OnPreliminaryPaymentEditing(
            IOrder order,
            IPaymentItem paymentItem,
            IUser cashier,
            IOperationService operationService,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context
            )
        {
            // Always returns true without inspecting the order or the payment; the discount
            // processor returns false here.
            return true;
        }

        /// <summary>
        /// Возврат оплаты без заказа не поддерживается.
        /// </summary>
        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
        }

        /// <summary>
        /// Тихая оплата ничего не выполняет.
        /// </summary>
        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Аварийная отмена оплаты не поддерживается.
        /// </summary>
        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Происходит для проверки возможности осуществления тихой оплаты (PaySilently).
        /// </summary>
        /// <returns>Тихая оплата поддерживается.</returns>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            // Silent payment is reported as possible for any sum and any order id, including null,
            // while PaySilently itself is empty.
            return true;
        }
    }
}
