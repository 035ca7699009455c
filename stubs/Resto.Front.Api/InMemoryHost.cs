// Plain in-memory iikoFront host (stand-in, see Api.cs) for the host example and the tests: discount types, categories and
// products it is given, orders, buttons and payment systems that register and go away on Dispose, edit sessions applied
// on SubmitChanges, a permission check and a log written to the console. It checks no licence.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public sealed class InMemoryHost : IOperationService, IIntegrationService, INotificationService, ILog, IViewManager, ITerminal, IRestaurant, ICredentials, IUser
    {
        private readonly string _configsDirectory;
        private readonly Subject<EntityChangedEventArgs<IOrder>> _orderChanged = new Subject<EntityChangedEventArgs<IOrder>>();

        public InMemoryHost(string configsDirectory) => _configsDirectory = configsDirectory;

        public List<DiscountType> DiscountTypes { get; } = new List<DiscountType>();
        public List<ProductCategory> Categories { get; } = new List<ProductCategory>();
        public List<Product> Products { get; } = new List<Product>();
        public List<Order> Orders { get; } = new List<Order>();
        public HashSet<string> Permissions { get; } = new HashSet<string>();
        public Dictionary<string, Action<(IViewManager vm, IReceiptPrinter printer)>> PluginsMenuButtons { get; } = new Dictionary<string, Action<(IViewManager, IReceiptPrinter)>>();
        public Dictionary<string, Action<(IOrder order, IOperationService os, IViewManager vm)>> OrderEditButtons { get; } = new Dictionary<string, Action<(IOrder, IOperationService, IViewManager)>>();
        public Dictionary<string, IPaymentProcessor> PaymentSystems { get; } = new Dictionary<string, IPaymentProcessor>();

        public Guid Id { get; } = Guid.NewGuid();
        public string Name => "In-memory iikoFront";
        public string DepartmentCode => "1";

        /// <summary>Makes this host the one the plugin's PluginContext serves.</summary>
        public void Start()
        {
            PluginContext.Operations = this;
            PluginContext.Log = this;
            PluginContext.Integration = this;
            PluginContext.Notifications = this;
        }

        public Order CreateOrder(params Product[] products)
        {
            var order = new Order { Number = Orders.Count + 1 };
            order.GuestList.Add(new Guest());
            order.ItemList.AddRange(products.Select(p => new OrderProductItem { Product = p, Amount = 1 }));
            Orders.Add(order);
            return order;
        }

        public void PrintBill(Order order)
        {
            order.Status = OrderStatus.Bill;
            order.BillTime = DateTime.Now;
            _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
        }

        public void CloseOrder(Order order)
        {
            order.Status = OrderStatus.Closed;
            order.CloseTime = DateTime.Now;
            _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
        }

        public IObservable<EntityChangedEventArgs<IOrder>> OrderChanged => _orderChanged;
        public string GetConfigsDirectoryPath() => _configsDirectory;
        public ITerminal GetHostTerminal() => this;
        public IRestaurant GetHostRestaurant() => this;
        public ICredentials GetCredentials() => this;
        public IReadOnlyList<IDiscountType> GetDiscountTypes() => DiscountTypes;
        public IReadOnlyList<IProductCategory> GetProductCategories() => Categories;
        public IReadOnlyList<IProduct> GetAllProducts() => Products;
        public IOrder GetOrderById(Guid orderId) => Orders.Single(o => o.Id == orderId);
        public string TryGetOrderExternalDataByKey(IOrderStub order, string key) => ((Order)order).ExternalData.TryGetValue(key, out var value) ? value : null;

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback) =>
            Register(PluginsMenuButtons, caption, callback);

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback, string iconGeometry) =>
            Register(OrderEditButtons, caption, callback);

        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentSystem, bool canProcessPaymentsFromFront) =>
            Register(PaymentSystems, paymentSystem.PaymentSystemKey, paymentSystem);

        private static IDisposable Register<T>(Dictionary<string, T> registry, string key, T value)
        {
            registry.Add(key, value);
            return Disposable.Create(() => registry.Remove(key));
        }

        public IEditSession CreateEditSession() => new EditSession();

        public void SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            var session = (EditSession)editSession;
            if (credentials != this)
                throw new UnauthorizedAccessException("Unknown credentials");
            if (session.Orders.Any(o => o.Status == OrderStatus.Closed))
                throw new InvalidOperationException("The order is closed");
            session.Changes.ForEach(change => change());
            foreach (var order in session.Orders)
                _orderChanged.OnNext(new EntityChangedEventArgs<IOrder>(order));
        }

        /// <summary>
        /// Returns this host as the user when the code is in the Permissions set and null
        /// otherwise, and ignores isWriteToLog. No prompt appears, unlike iikoFront, which shows a
        /// popup asking for a user who holds the permission.
        /// </summary>
        public IUser ShowCheckPermissionPopup(string permissionCode, bool isWriteToLog) => Permissions.Contains(permissionCode) ? this : null;
        /// <summary>
        /// Writes the title and message as an INFO console line, unlike iikoFront, which shows a
        /// popup window that waits for OK.
        /// </summary>
        public void ShowOkPopup(string title, string message) => Info($"{title}: {message}");
        public void Debug(string message) => Console.WriteLine($"[DEBUG] {message}");
        public void Info(string message) => Console.WriteLine($"[INFO] {message}");
        public void Warn(string message) => Console.WriteLine($"[WARN] {message}");
        public void Error(string message, Exception exception = null) => Console.WriteLine($"[ERROR] {message} {exception}");

        private sealed class EditSession : IEditSession
        {
            public readonly List<Action> Changes = new List<Action>();
            public readonly HashSet<Order> Orders = new HashSet<Order>();

            private void Change(IOrderStub order, Action<Order> change)
            {
                Orders.Add((Order)order);
                Changes.Add(() => change((Order)order));
            }

            public void AddDiscount(IDiscountType discountType, IOrderStub order) =>
                Change(order, o => o.DiscountList.Add(new DiscountItem { DiscountType = discountType }));

            public void AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest) =>
                Change(order, o => o.ItemList.Add(new OrderProductItem { Product = product, Amount = amount }));

            public void AddOrderExternalData(string key, string value, IOrderStub order) =>
                Change(order, o => o.ExternalData[key] = value);
        }
    }

    public sealed class DiscountType : IDiscountType
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public bool IsActive { get; set; } = true;

        /// <summary>Процент скидки от полной суммы заказа</summary>
        public decimal Percent { get; set; }
    }

    public sealed class ProductCategory : IProductCategory
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    public sealed class Product : IProduct
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public IProductCategory Category { get; set; }
        public decimal Price { get; set; }
    }

    public sealed class Order : IOrder
    {
        public readonly List<IOrderItem> ItemList = new List<IOrderItem>();
        public readonly List<IOrderGuestItem> GuestList = new List<IOrderGuestItem>();
        public readonly List<IDiscountItem> DiscountList = new List<IDiscountItem>();
        public readonly Dictionary<string, string> ExternalData = new Dictionary<string, string>();

        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime? BillTime { get; set; }
        public DateTime? CloseTime { get; set; }
        public IReadOnlyList<IOrderItem> Items => ItemList;
        public IReadOnlyList<IOrderGuestItem> Guests => GuestList;
        public IReadOnlyList<IDiscountItem> Discounts => DiscountList;
        public decimal FullSum => ItemList.OfType<OrderProductItem>().Sum(i => ((Product)i.Product).Price * i.Amount);
        public decimal ResultSum => FullSum - DiscountList.Sum(d => FullSum * ((DiscountType)d.DiscountType).Percent / 100);
    }

    public sealed class OrderProductItem : IOrderProductItem
    {
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
    }

    public sealed class Guest : IOrderGuestItem
    {
    }

    public sealed class DiscountItem : IDiscountItem
    {
        public IDiscountType DiscountType { get; set; }
    }
}
