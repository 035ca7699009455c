/*
 * Registers a payment system with the front API under the key "obnedex_discount" and answers the
 * front's calls on it without doing any work. Register creates one instance and passes it to
 * RegisterPaymentSystem. It returns the disposable registration, or null when that call throws.
 * Once registered, the front calls the interface handlers, and only three of them return values:
 * preliminary editing is refused, silent payment is reported as possible, and PaySilently does
 * nothing. No handler changes the order or contacts an outside service.
 */
using System;
using Resto.Front.Api;
using System.Windows;
using Resto.Front.Api.Data.Orders;

using PaymentSystemException = Resto.Front.Api.Exceptions.PaymentSystemException;
using LicenseRestrictionException = Resto.Front.Api.Exceptions.LicenseRestrictionException;
using Serilog;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;

namespace Plugin.ObneDex.App.Processors
{
    /// <summary>
    /// Derives from MarshalByRefObject so the front works with the object by reference through a
    /// proxy instead of receiving a copy.
    /// </summary>
    internal class ObneDexDiscountPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        #region Implementation of IPaymentSystem

        /// <summary>
        /// This key differs from the gift processor's "obnedex_gift" key, so each payment system
        /// has its own identity.
        /// </summary>
        public string PaymentSystemKey => "obnedex_discount";

        public string PaymentSystemName => "obnedex discount";

        #endregion

        #region Overrides of MarshalByRefObject

        /// <summary>
        /// Returning null gives the remoting lease an infinite lifetime, so the proxy held by the
        /// front does not expire while the plugin is loaded.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion

        #region static API

        /// <summary>
        /// The caller owns the returned handle and must expect null, because both catch blocks log
        /// the exception and swallow it.
        /// </summary>
        public static IDisposable Register()
        {
            // Starts as null, so that either catch branch falls through to returning null.
            IDisposable paymentProcessor = null;
            try
            {
                paymentProcessor = PluginContext.Operations.RegisterPaymentSystem(new ObneDexDiscountPaymentProcessor(), false);
                // Logged only when RegisterPaymentSystem returned without throwing.
                Log.Information("{ProcessorName} was registered.", nameof(ObneDexDiscountPaymentProcessor));
            }
            catch (Resto.Front.Api.Exceptions.LicenseRestrictionException ex)
            {
                // A license restriction is logged with the processor name and does not propagate
                // to the caller.
                Log.Error(ex, "{ProcessorName} was not registered.", nameof(ObneDexDiscountPaymentProcessor));
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its own message used as the template text.
                Log.Error(ex, ex.Message);
            }
            return paymentProcessor;
        }

        #endregion

        /// <summary>
        /// Коллекционирование данных не поддерживается.
        /// </summary>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Оповещения о добавлении оплаты не поддерживается.
        /// </summary>
        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Метод предварительного изменения оплаты.
        /// </summary>
        /// <param name="order">Заказ</param>
        /// <param name="paymentItem">Оплата</param>
        /// <param name="cashier">Кассир</param>
        /// <param name="operationService">Операционный сервис</param>
        /// <param name="printer">Принтер</param>
        /// <param name="viewManager">Менеджер отображения</param>
        /// <param name="context">Контекст</param>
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
            // Always returns false without inspecting the order, the payment item or the cashier;
            // the gift processor returns true from the same hook.
            return false;
        }

        /// <summary>
        /// Аварийная отмена оплаты не поддерживается.
        /// </summary>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Аварийная отмена оплаты не поддерживается.
        /// </summary>
        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Возврат оплаты не поддерживается.
        /// </summary>
        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Происходит для проверки возможности осуществления тихой оплаты (PaySilently).
        /// </summary>
        /// <returns>Тихая оплата поддерживается.</returns>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            // Reports silent payment as possible for any sum, including zero, and any order id,
            // including null; the matching PaySilently below is empty.
            return true;
        }

        #region Методы оплаты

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
        /// Возврат оплаты без заказа не поддерживается.
        /// </summary>
        public void ReturnPaymentWithoutOrder(decimal sum,
            Guid? orderId,
            Guid paymentTypeId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IViewManager viewManager)
        {
        }

        /// <summary>
        /// Тихая оплата ничего не выполняет.
        /// </summary>
        public void PaySilently(decimal sum,
            IOrder order,
            IPaymentItem paymentItem,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IPaymentDataContext context)
        {
        }

        #endregion
    }
}
