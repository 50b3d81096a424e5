/*
 * Tests the order flow of SaleController against a database that the constructor seeds with a
 * city, a town, two products and one registered customer. Each test places orders through the
 * Order helper, which fills a basket with two of barcode "10" and one of barcode "20" and saves
 * it. The tests then read back stored rows, the per-status order lists and the order information.
 * List and Detail wrap the controller's list and detail queries. Status numbers are raw integers,
 * and the asserts fix which list each order lands in.
 */
using System;
using System.Linq;
using System.Web;
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Model;
using Xunit;
using OrderStatus = E_CommerceLib.Enum.Enum.OrderStatus;

namespace E_CommerceLib.Tests
{
    /// <summary>
    /// NewRequest, AddProduct and LogCount are called unqualified and are not declared here, so
    /// they come from the Host base.
    /// </summary>
    public class OrderTests : Host
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the constructor seeds these rows again for
        /// every test.
        /// </summary>
        private readonly City city = new City { Name = "İzmir" };
        private readonly Town town = new Town { Name = "Konak" };

        public OrderTests()
        {
            var db = Repository.dbConnection;
            db.City.AddObject(city);
            // This save has to come first, because city.Id is read on the next line as the town's
            // foreign key.
            db.SaveChanges();
            town.CityId = city.Id;
            db.Town.AddObject(town);
            db.SaveChanges();
            // The stock of 5 is what the first test's stock asserts count down from.
            AddProduct("Çay", "10", 10m, 5, "0");
            AddProduct("Kahve", "20", 5m, 5, "0");
            // Order later looks up this email to get the contact id, so the registration must
            // exist before any order.
            CustomerTests.Register("ali@example.com");
        }

        /// <summary>
        /// Each order totals 2 x 10 + 1 x 5 = 25. The tests pass 'K' for a paid order and 'H' for
        /// an unpaid one.
        /// </summary>
        private MainSaleModel Order(char paymentType, bool invoice = false)
        {
            NewRequest();
            BasketTests.AddToBasket("10", 2);
            BasketTests.AddToBasket("20", 1);
            var basket = new BasketController();
            var sale = new MainSaleModel { PaymetType = paymentType, BasketList = basket.getBasketList() };
            sale.Contact.UserId = MainUserModel.GetContactIdByEmail("ali@example.com");
            // The basket id is read from the same controller that built the list, so both refer to
            // one basket.
            sale.Basket.BasketId = basket.getBasketId();
            sale.SaleDeliveryAddress = new SaleDeliveryAddressModel { AddressName = "Ev", Address = "Alsancak 1", CityID = city.Id, TownID = town.Id, PostCode = "35220" };
            // Without an invoice address, the first test shows the delivery address stored as the
            // invoice address.
            if (invoice)
                sale.SaleInvoiceAddress = new SaleInvoiceAddressModel { AddressName = "İş", Address = "Konak 2", CityID = city.Id, TownID = town.Id };
            // The full card number and CVV go in here; the first test checks that only masked
            // forms are stored.
            sale.PaymentModel = new MainPaymentModel { CardOwnerName = "Ali Kaya", CreditCardNo = "4111222233334444", Cvv = "321", ExpireDate = "08/28" };
            SaleController.SaveOrder(sale);
            // Callers read SaleId from the returned model, so SaveOrder must fill it in.
            return sale;
        }

        /// <summary>
        /// Ids come back in the controller's order, so tests that expect two ids sort them first.
        /// </summary>
        private static int[] List(int status)
        {
            return SaleController.GetOrderList(status).Select(o => o.SaleId).ToArray();
        }

        private static SaleController Detail(int saleId)
        {
            // GetOrderInformation fills the controller's OrderInformation property rather than
            // returning a value, so the controller itself is returned.
            var controller = new SaleController();
            controller.GetOrderInformation(saleId);
            return controller;
        }

        [Fact]
        public void SaveOrderStoresTheSaleItsDetailsStockAndMaskedPayment()
        {
            int saleId = Order('K').SaleId;

            var db = Repository.dbConnection;
            var sale = db.Sale.Single(s => s.Id == saleId);
            // The 25 is 2 x 10 + 1 x 5, and a new card order is marked valid.
            Assert.Equal(new object[] { 25m, "K", true }, new object[] { sale.Amount, sale.PaymentType, sale.IsValid });
            Assert.Equal("Alsancak 1", sale.SaleDelivery.Address);
            Assert.Equal("Alsancak 1", sale.SaleInvoiceAddress.Address);
            Assert.Equal("İzmir", sale.SaleInvoiceAddress.City.Name);
            // The amounts are formatted with the invariant culture, so the expected dot separator
            // does not depend on the thread culture.
            Assert.Equal(new[] { "2x10=20.00", "1x5=5.00" }, sale.SaleDetail.OrderBy(d => d.Id).Select(d => d.Quantity + "x" + d.Price.ToString("0") + "=" + d.Amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
            // Stock drops by the ordered quantity: 5 - 2 = 3 and 5 - 1 = 4, in both the product
            // and definition tables.
            Assert.Equal(new[] { 3, 4 }, db.Product.OrderBy(p => p.Id).Select(p => p.Stock));
            Assert.Equal(new[] { 3, 4 }, db.ProductDefinition.OrderBy(p => p.Id).Select(p => p.Amount));
            var payment = sale.SalePayment.Single();
            Assert.Equal(new object[] { 25m, "************4444", "***", "08/28", "Ali Kaya" },
                new object[] { payment.Amount, payment.CreditCardNo, payment.Cvv, payment.ExpireDate, payment.CardOwnerName });
            // A card order leaves no SaleId in the session; the transfer test shows the opposite.
            Assert.Null(HttpContext.Current.Session["SaleId"]);
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void SaveOrderKeepsAGivenInvoiceAddress()
        {
            int saleId = Order('K', true).SaleId;

            Assert.Equal("Konak 2", Repository.dbConnection.Sale.Single(s => s.Id == saleId).SaleInvoiceAddress.Address);
        }

        [Fact]
        public void TransferOrderIsRecordedUnpaid()
        {
            int card = Order('K').SaleId;
            int transfer = Order('H').SaleId;

            // After a card order and then a transfer, the session holds the transfer's id.
            Assert.Equal(transfer, HttpContext.Current.Session["SaleId"]);
            // Nothing is paid on a transfer, so its payment row is 0 while the sale stays at 25.
            Assert.Equal(0m, Repository.dbConnection.SalePayment.Single(p => p.SaleId == transfer).Amount);
            Assert.Equal(new[] { transfer }, List(9));
            Assert.Equal(new[] { card }, List(1));
            var order = SaleController.GetOrderList(9).Single();
            Assert.Equal(new object[] { "Ali Kaya", "ali@example.com", 25m, 0m, "Havale" },
                new object[] { order.ContactName, order.ContactEmail, order.Amount, order.PaymentAmount, order.PaymentType });
        }

        [Fact]
        public void OrderInformationGivesContactAmountsAddressesAndProducts()
        {
            int saleId = Order('H', true).SaleId;
            // Only the coffee line has price 5, so Single finds exactly that detail.
            int cancelled = Repository.dbConnection.SaleDetail.Single(d => d.Price == 5m).Id;
            new SaleController().CancelProductItem(cancelled, saleId);

            var info = Detail(saleId).OrderInformation;

            Assert.Equal(new object[] { "Ali", "Kaya", "ali@example.com" }, new object[] { info.Contact.Name, info.Contact.Surname, info.Contact.Email });
            // Cancelling the 5 line leaves 25 - 5 = 20, and with 0 paid the remaining amount is
            // also 20.
            Assert.Equal(new object[] { 20m, 0m, 20m, 'H' }, new object[] { info.Amount, info.PaymentModel.Amount, info.RemainingAmount, info.PaymetType });
            Assert.Equal(new object[] { "Alsancak 1", "İzmir", "Konak", "35220" },
                new object[] { info.SaleDeliveryAddress.Address, info.SaleDeliveryAddress.CityName, info.SaleDeliveryAddress.TownName, info.SaleDeliveryAddress.PostCode });
            Assert.Equal("Konak 2", info.SaleInvoiceAddress.Address);
            // Only the tea line stays in ProductList; the cancelled coffee line moves to
            // CancelProductList.
            Assert.Equal("Çay 10 10", string.Join(";", info.ProductList.Select(p => p.ProductDefinitionName + " " + p.MainProductModel.ProductBarcode + " " + p.MainProductModel.ProductPrice.ToString("0"))));
            Assert.Equal(cancelled, info.CancelProductList.Single().MainProductModel.SaleDetailId);
            Assert.Equal(OrderStatus.StockPending, info.PerOrderStatus);
            Assert.Equal(OrderStatus.CargoCancelPending, info.PerCancelledOrderStatus);
        }

        [Fact]
        public void PaidOrdersMoveThroughStockBillAndCargo()
        {
            int first = Order('K').SaleId, second = Order('K').SaleId;
            Assert.Equal(new[] { first, second }, List(1).OrderBy(i => i));

            var expected = new[] { OrderStatus.BillPending, OrderStatus.CargoPending, OrderStatus.SaleCompleted };
            for (int step = 1; step <= 3; step++)
            {
                // The ids are joined with "-". Each step moves both orders from list step to list
                // step + 1: 1 to 2 is BillPending, 2 to 3 is CargoPending, 3 to 4 is
                // SaleCompleted.
                new SaleController().UpdateSaleStatus(first + "-" + second, step);
                Assert.Empty(List(step));
                Assert.Equal(new[] { first, second }, List(step + 1).OrderBy(i => i));
                Assert.Equal(expected[step - 1], Detail(first).OrderInformation.PerOrderStatus);
            }
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void CancelledUnpaidOrderMovesThroughCargoBillAndStockCancel()
        {
            int saleId = Order('H').SaleId;
            var controller = new SaleController();
            // Cancelling every line of an unpaid order puts it in list 8.
            foreach (var detail in Repository.dbConnection.SaleDetail.ToList())
                controller.CancelProductItem(detail.Id, saleId);
            Assert.Equal(new[] { saleId }, List(8));

            var expected = new[] { OrderStatus.BillCancelPending, OrderStatus.StockCancelPending, OrderStatus.CancelCompleted };
            // Here the cancel path counts down: 8 to 7 is BillCancelPending, 7 to 6 is
            // StockCancelPending, 6 to 5 is CancelCompleted.
            for (int step = 7; step >= 5; step--)
            {
                controller.UpdateSaleStatus(saleId.ToString(), step);
                Assert.Empty(List(step + 1));
                Assert.Equal(new[] { saleId }, List(step));
                Assert.Equal(expected[7 - step], Detail(saleId).OrderInformation.PerCancelledOrderStatus);
            }
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void CancelProductItemRecomputesTheAmountWithQuantities()
        {
            int saleId = Order('K').SaleId;
            var details = Repository.dbConnection.SaleDetail.OrderBy(d => d.Id).ToList();

            // details[1] is the 1 x 5 coffee line, so the amount falls from 25 to 20 and the sale
            // stays valid, in list 10.
            new SaleController().CancelProductItem(details[1].Id, saleId);
            var sale = Repository.dbConnection.Sale.Single();
            Assert.Equal(20m, sale.Amount);
            Assert.True(sale.IsValid);
            Assert.Equal(new[] { saleId }, List(10));

            // Cancelling the last line brings the amount to 0 and marks the sale invalid.
            new SaleController().CancelProductItem(details[0].Id, saleId);
            sale = Repository.dbConnection.Sale.Single();
            Assert.Equal(0m, sale.Amount);
            Assert.False(sale.IsValid);
            Assert.Equal(0, LogCount());
        }
    }
}
