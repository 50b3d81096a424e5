/*
 * Runs the shop library end to end outside a web server. It first builds a fake ASP.NET request,
 * session and anonymous user and publishes them as HttpContext.Current, before any controller
 * call. It then seeds a city and town directly through the data context and drives the static
 * controllers to create departments, products, a registered user, a basket and an order, printing
 * what each step returns. After login, the forms cookie that LoginUser wrote to the fake response
 * is turned back into the current user before the basket and order steps run.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using E_Commerce.Data;
using E_CommerceLib;
using E_CommerceLib.Controller;
using E_CommerceLib.Model;
using E_CommerceLib.Provider;

namespace Example
{
    public class Program
    {
        public static void Main()
        {
            // the web host's part: what ASP.NET does for a site
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // Builds a request for the site root with an empty file name and query string; the
            // response writes into a StringWriter, so nothing written to it reaches the console.
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            // Attaches a new in-process, cookie-mode, writable session with a 20-minute timeout to
            // this context.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("example", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // Starts the context with an anonymous user, meaning an empty name and no roles.
            context.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            // From here on, code on this thread sees this context as the current request.
            HttpContext.Current = context;

            // reference data of the shop: one city with one town
            var db = Repository.dbConnection;
            var city = new City { Name = "İstanbul" };
            db.City.AddObject(city);
            // SaveChanges fills city.Id from the database, and the town needs that value, so the
            // two saves must run in this order.
            db.SaveChanges();
            var town = new Town { CityId = city.Id, Name = "Kadıköy" };
            db.Town.AddObject(town);
            db.SaveChanges();

            // AddDepartment returns the new department's id, and the second call uses it as
            // ParentDepartmentId to build a two-level tree.
            int mainId = CategoryController.AddDepartment(new DepartmentMenuItem { DepartmentName = "Elektronik", IsValid = true });
            int subId = CategoryController.AddDepartment(new DepartmentMenuItem { DepartmentName = "Telefon", IsValid = true, ParentDepartmentId = mainId });
            Console.WriteLine("Departments: " + CategoryController.GetDeparmentNameHierarchy(subId, "Telefon"));
            foreach (var menu in new DepartmentMenuItem().GetMainDepartmentMenu())
                Console.WriteLine("  menu " + menu.Key[0].DepartmentName + ": " + string.Join(", ", menu.Value.Select(d => d.DepartmentName)));

            // departmentIds is a dash-joined id list. With mainId 1 and subId 2 this passes "1-2",
            // naming both departments for the phone, while the case passes only "2".
            AddProduct("Akıllı Telefon", "AT-1", "8690000000011", 1000m, mainId + "-" + subId);
            AddProduct("Telefon Kılıfı", "TK-1", "8690000000012", 50m, subId.ToString());
            foreach (var listing in ProductController.GetProductList())
                Console.WriteLine("Product " + listing.ProductDefinitionId + ": " + listing.ProductDefinitionName + " " + listing.Barcode + " " + listing.ProductDefinitionPrice
                    + " in " + ProductController.GetProductDepartmentName(listing.ProductDefinitionId));

            // One ProductDepartmentProvider carries the query (department, page 1, listing type
            // Price) and is handed to another instance's ProductDeparmentList, which returns the
            // page's department name, page count and products.
            var page = new ProductDepartmentProvider().ProductDeparmentList(new ProductDepartmentProvider { DepartmentId = subId, Page = 1, ListingType = E_CommerceLib.Enum.Enum.ListingType.Price });
            Console.WriteLine("Department page " + page.DepartmentName + " (" + page.PageCount + " page): " + string.Join(", ", page.ProductDefinitionList.Select(p => p.Name + " " + p.Price)));
            // Keyword search uses the same pattern, with listing type Name.
            var search = new ProductDepartmentProvider().ProductSearchList(new ProductDepartmentProvider { SearchKeyWord = "Kılıf", Page = 1, ListingType = E_CommerceLib.Enum.Enum.ListingType.Name });
            Console.WriteLine("Search 'Kılıf': " + string.Join(", ", search.ProductDefinitionList.Select(p => p.Name)));

            string email = "ayse@example.com";
            UserController.RegisterUser(new UserController { Name = "Ayşe", Surname = "Yılmaz", Email = email, Password = "gizli", Sex = 'K' });
            bool login = UserController.LoginUser(email, "gizli", false);
            // LoginUser ran against HttpContext.Current, so the forms cookie it set is read from
            // this context's response.
            var cookie = context.Response.Cookies[FormsAuthentication.FormsCookieName];
            // No request pipeline runs here to turn the cookie into a user, so its decrypted
            // ticket is wrapped in a FormsIdentity and set as context.User by hand.
            context.User = new GenericPrincipal(new FormsIdentity(FormsAuthentication.Decrypt(cookie.Value)), new string[0]);
            Console.WriteLine("Registered and logged in: " + login + ", " + UserController.GetLoginUserName());

            foreach (var barcode in new[] { "8690000000011", "8690000000012" })
            {
                // Goes from barcode to Product row, then through its ProductDefinitoinId to the
                // full definition model, whose MainProductModel supplies the price.
                var product = new ProductController().GetProductDefinition(ProductController.getProductByBarcode(barcode).ProductDefinitoinId);
                // Amount is computed here as price times quantity; for example, a ProductPrice of
                // 50 gives an Amount of 100.
                new BasketController().AddBasket(new BasketController
                {
                    Product = product.MainProductModel,
                    ProductDefinition = product,
                    Quantity = 2,
                    Amount = product.MainProductModel.ProductPrice * 2
                });
            }
            // A fresh BasketController reads the basket back, and its id and lines are fetched
            // again below for the sale.
            var basket = new BasketController();
            Console.WriteLine("Basket " + basket.getBasketId() + ": " + string.Join(", ", basket.getBasketList().Select(b => b.Quantity + " x " + b.ProductDefinition.ProductDefinitionName + " = " + b.Amount)));

            // The sale takes the logged-in user's Id, the basket's id and lines, a delivery
            // address pointing at the seeded city and town, and card data.
            var sale = new MainSaleModel();
            sale.Contact.UserId = UserController.GetUserInfo().Id;
            sale.Basket.BasketId = basket.getBasketId();
            sale.BasketList = basket.getBasketList();
            sale.PaymetType = 'K';
            sale.SaleDeliveryAddress.AddressName = "Ev";
            sale.SaleDeliveryAddress.Address = "Moda Caddesi 1";
            sale.SaleDeliveryAddress.CityID = city.Id;
            sale.SaleDeliveryAddress.TownID = town.Id;
            sale.SaleDeliveryAddress.PostCode = "34710";
            sale.PaymentModel.CardOwnerName = "Ayşe Yılmaz";
            sale.PaymentModel.CreditCardNo = "4111111111111111";
            sale.PaymentModel.ExpireDate = "12/29";
            sale.PaymentModel.Cvv = "123";
            SaleController.SaveOrder(sale);
            // KillBasket runs only after SaveOrder has taken the basket lines.
            basket.KillBasket();
            Console.WriteLine("Order placed: " + sale.SaleId);

            // Lists orders for status value 1, which this program labels as waiting for stock.
            foreach (var order in SaleController.GetOrderList(1))
                Console.WriteLine("  waiting for stock: " + order.SaleId + " " + order.ContactName + " " + order.Amount + " paid " + order.PaymentAmount + " by " + order.PaymentType);

            var detail = new SaleController();
            // GetOrderInformation fills OrderInformation on the same instance, which is read on
            // the next line.
            detail.GetOrderInformation(sale.SaleId);
            var info = detail.OrderInformation;
            Console.WriteLine("Order " + info.SaleId + " of " + info.Contact.Name + " " + info.Contact.Surname + ": " + info.Amount + ", paid " + info.PaymentModel.Amount
                + ", remaining " + info.RemainingAmount + ", " + info.PerOrderStatus);
            Console.WriteLine("  delivery " + info.SaleDeliveryAddress.Address + ", " + info.SaleDeliveryAddress.TownName + "/" + info.SaleDeliveryAddress.CityName
                + "; invoice " + info.SaleInvoiceAddress.Address);
            foreach (var item in info.ProductList)
                Console.WriteLine("  " + item.ProductDefinitionName + " " + item.MainProductModel.ProductBarcode + " " + item.MainProductModel.ProductPrice);
        }

        /// <summary>
        /// Builds a valid definition with a fixed stock of 10 and a tax rate of 18, puts the
        /// barcode on its MainProductModel, and passes departmentIds through unchanged.
        /// </summary>
        private static void AddProduct(string name, string code, string barcode, decimal price, string departmentIds)
        {
            var model = new MainProductDefinitionModel
            {
                ProductDefinitionName = name,
                ProductDefinitionCode = code,
                ProductDefinitionPrice = price,
                ProductDefinitionStock = 10,
                ProductDefinitionTaxRate = 18,
                ProductDefinitionIsValid = true
            };
            model.MainProductModel.ProductBarcode = barcode;
            ProductController.AddProductById(model, departmentIds);
        }
    }
}
