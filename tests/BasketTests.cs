/*
 * Checks that basket operations keep the session list and the single Basket row in step.
 * AddToBasket builds a basket item from a product that Host.AddProduct stored, and passes it to
 * BasketController.AddBasket. Rows renders the stored basket as one compact string, so a single
 * assertion covers the amount, the validity flag and every detail line. The Host constructor
 * empties the database and opens a new request before each test, so product ids start at 1 and the
 * session starts empty.
 */
using System.Linq;
using System.Web;
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Model;
using Xunit;

namespace E_CommerceLib.Tests
{
    public class BasketTests : Host
    {
        /// <summary>
        /// Public and static so that CustomerTests can reuse it. The item's Amount is price times
        /// quantity, so 2 units at 30 give 60.
        /// </summary>
        public static void AddToBasket(string barcode, int quantity)
        {
            var product = ProductController.getProductByBarcode(barcode);
            new BasketController().AddBasket(new BasketController
            {
                Product = new MainProductModel { ProductId = product.Id, ProductBarcode = barcode, ProductPrice = product.Price },
                ProductDefinition = new MainProductDefinitionModel { ProductDefinitionId = product.ProductDefinitoinId, ProductDefinitionName = product.ProductDefinition.Name },
                Quantity = quantity,
                Amount = product.Price * quantity
            });
        }

        /// <summary>
        /// Single() expects exactly one Basket row. The format is "amount valid:id x qty,..." with
        /// details ordered by ProductId, so "200 valid:1x5,2x1" means a total of 200, a valid
        /// basket, 5 of product 1 and 1 of product 2.
        /// </summary>
        private static string Rows()
        {
            var basket = Repository.dbConnection.Basket.Single();
            return basket.Amount.ToString("0", System.Globalization.CultureInfo.InvariantCulture) + (basket.IsValid ? " valid:" : " invalid:")
                + string.Join(",", basket.BasketDetail.OrderBy(d => d.ProductId).Select(d => d.ProductId + "x" + d.Quantity));
        }

        [Fact]
        public void AddBasketKeepsTheItemInTheSessionAndTheDatabase()
        {
            AddProduct("Çay", "10", 30m, 5, "0");
            CustomerTests.Register("ali@example.com");
            // Logging in first is what lets the basket row carry a ContactId.
            Login("ali@example.com", "Gizli1");

            AddToBasket("10", 2);

            var basket = new BasketController();
            var item = basket.getBasketList().Single();
            Assert.Equal(new object[] { "10", 2, 60m }, new object[] { item.Product.ProductBarcode, item.Quantity, item.Amount });
            // 2 × 30 = 60, and the product id is 1 because identities restart for each test.
            Assert.Equal("60 valid:1x2", Rows());
            Assert.Equal(basket.getBasketId(), Repository.dbConnection.Basket.Single().Id);
            Assert.Equal(MainUserModel.GetContactIdByEmail("ali@example.com"), Repository.dbConnection.Basket.Single().ContactId);
            Assert.Equal(HttpContext.Current.Session.SessionID, Repository.dbConnection.Basket.Single().SessionGuid);
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void AddBasketMergesTheSameBarcodeWhileStockAllows()
        {
            AddProduct("Çay", "10", 30m, 5, "0");
            AddProduct("Kahve", "20", 50m, 5, "0");

            AddToBasket("10", 2);
            AddToBasket("20", 1);
            // The same barcode merges into one line: 2 + 3 = 5 of product 1. The total is 5 × 30 +
            // 1 × 50 = 200.
            AddToBasket("10", 3);
            Assert.Equal("200 valid:1x5,2x1", Rows());
            // No one is logged in, so the basket has no contact.
            Assert.Null(Repository.dbConnection.Basket.Single().ContactId);

            // A sixth unit would exceed the stock of 5, so the line stays at 5 (150) and nothing
            // is logged.
            AddToBasket("10", 1);
            var item = new BasketController().getBasketList().Single(b => b.Product.ProductBarcode == "10");
            Assert.Equal(5, item.Quantity);
            Assert.Equal(150m, item.Amount);
            Assert.Equal("200 valid:1x5,2x1", Rows());
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void ChangingTheBasketMovesItsRows()
        {
            AddProduct("Çay", "10", 30m, 5, "0");
            AddProduct("Kahve", "20", 50m, 5, "0");
            AddToBasket("10", 1);
            AddToBasket("20", 1);
            var basket = new BasketController();

            // 4 × 30 + 50 = 170. Asking for 6 next exceeds the stock of 5, so the quantity stays
            // at 4.
            basket.UpdateBasketItem("10", 4);
            Assert.Equal("170 valid:1x4,2x1", Rows());
            basket.UpdateBasketItem("10", 6);
            Assert.Equal(4, basket.getBasketList().Single(b => b.Product.ProductBarcode == "10").Quantity);
            Assert.Equal("170 valid:1x4,2x1", Rows());

            basket.RemoveBasketItem("20", true);
            Assert.Equal("120 valid:1x4", Rows());
            // Removing the last item keeps the row but marks it invalid. The row keeps the old
            // amount of 120 and has no details, and the basket id read from the session becomes 0.
            basket.RemoveBasketItem("10", true);
            Assert.Equal("120 invalid:", Rows());
            Assert.Equal(0, basket.getBasketId());
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void KillBasketEmptiesTheSession()
        {
            AddProduct("Çay", "10", 30m, 5, "0");
            AddToBasket("10", 1);

            new BasketController().KillBasket();

            Assert.Empty(new BasketController().getBasketList());
            Assert.Equal(0, new BasketController().getBasketId());
            // the session expired: the barcode is no longer in the basket
            new BasketController().UpdateBasketItem("10", 1);
            Assert.Empty(new BasketController().getBasketList());
        }
    }
}
