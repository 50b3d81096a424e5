/*
 * Exercises the product catalogue through ProductController and the product models. Products are
 * created with Host.AddProduct, which stores a definition and one product row with ExPrice set to
 * price + 10, Code set to "C-" + name and a tax rate of 18. Department sets travel as ids joined
 * with "-", and "0" adds none. Each test then reads the data back through the controller or
 * straight from the repository, and most end by checking that no exception was logged.
 */
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Model;
using Xunit;

namespace E_CommerceLib.Tests
{
    public class CatalogueTests : Host
    {
        [Fact]
        public void AddedProductReadsBackThroughGetProductDefinition()
        {
            // Ids restart for each test, so the department string here is "1-2".
            int d1 = AddDepartment("Kırtasiye"), d2 = AddDepartment("Okul");
            int id = AddProduct("Kalem", "111", 12.5m, 7, d1 + "-" + d2);

            var product = new ProductController().GetProductDefinition(id);

            Assert.Equal("Kalem", product.ProductDefinitionName);
            Assert.Equal(12.5m, product.ProductDefinitionPrice);
            // AddProduct sets ExPrice to price + 10: 12.5 + 10 = 22.5.
            Assert.Equal(22.5m, product.ProductDefinitionExPrice);
            Assert.Equal(7, product.ProductDefinitionStock);
            Assert.Equal("111", product.MainProductModel.ProductBarcode);
            Assert.Equal(12.5m, product.MainProductModel.ProductPrice);
            // The stock given to the definition is also written to the Product row.
            Assert.Equal(7, Repository.dbConnection.Product.Single().Stock);
            Assert.Equal(d1 + "-" + d2, ProductController.GetProductDepartmentId(id));
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void UpdateProductByIdChangesBothRowsAndTheDepartments()
        {
            int d1 = AddDepartment("A"), d2 = AddDepartment("B"), d3 = AddDepartment("C");
            int id = AddProduct("Defter", "222", 10m, 5, d1 + "-" + d2);
            var model = new MainProductDefinitionModel { ProductDefinitionId = id, ProductDefinitionName = "Çizgili Defter", ProductDefinitionCode = "D-2",
                ProductDefinitionPrice = 15m, ProductDefinitionExPrice = 20m, ProductDefinitionStock = 9, ProductDefinitionIsValid = true };
            // The barcode lives on the nested MainProductModel, not on the definition model.
            model.MainProductModel.ProductBarcode = "333";

            // Replaces the department set {d1, d2} with {d2, d3}, as the sorted id check below
            // shows.
            ProductController.UpdateProductById(model, d2 + "-" + d3);

            var definition = Repository.dbConnection.ProductDefinition.Single();
            var product = Repository.dbConnection.Product.Single();
            Assert.Equal(new object[] { "Çizgili Defter", "D-2", 15m, 9 }, new object[] { definition.Name, definition.Code, definition.Price, definition.Amount });
            // The Product row takes the new barcode, Price from the definition price (15),
            // OldPrice from ExPrice (20) and Stock from the definition stock (9).
            Assert.Equal(new object[] { "333", 15m, 20m, 9 }, new object[] { product.Barcode, product.Price, product.OldPrice, product.Stock });
            Assert.Equal(new[] { d2, d3 }, Repository.dbConnection.ProductDefinitionDepartment.Select(pd => pd.DepartmentId).OrderBy(d => d).ToArray());

            // Passing "0" or an empty string leaves the existing department links as they were,
            // still d2-d3.
            ProductController.UpdateProductById(model, "0");
            ProductController.UpdateProductById(model, "");
            Assert.Equal(d2 + "-" + d3, ProductController.GetProductDepartmentId(id));
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void GetProductListGivesBarcodeAndPricesPerDefinition()
        {
            AddProduct("Silgi", "444", 3m, 1, "0");
            AddProduct("Cetvel", "555", 4m, 2, "0");

            // Ordered by definition id so the expected strings follow insertion order.
            var list = ProductController.GetProductList().OrderBy(p => p.ProductDefinitionId).ToList();

            // Each entry is name, barcode, price, ExPrice and stock. The ExPrice values are 3 + 10
            // = 13 and 4 + 10 = 14.
            Assert.Equal(new[] { "Silgi 444 3.00 13.00 1", "Cetvel 555 4.00 14.00 2" }, list.Select(p => p.ProductDefinitionName + " " + p.Barcode + " "
                + p.ProductDefinitionPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " "
                + p.ProductDefinitionExPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + p.ProductDefinitionStock));
        }

        [Fact]
        public void ProductDetailGivesTheMainImageOfTheLowestOrder()
        {
            int id = AddProduct("Boya Kalemi", "666", 8m, 3, "0");
            // With no image row the path is an empty string, not null.
            Assert.Equal("", new ProductController().GetProductDefinition(id).ProductDefinitionImagePath);

            ProductController.SaveProductImage("666", 2);
            ProductController.SaveProductImage("666", 1);

            var product = new ProductController().GetProductDefinition(id);
            // Images are saved at orders 2 and then 1, and the detail shows the path under
            // productImagePath. The file name comes from the product name with the space turned
            // into a hyphen.
            Assert.Equal(E_CommerceLib.Helper.Helper.productImagePath + "/Boya-Kalemi.jpg", product.ProductDefinitionImagePath);
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void ProductDepartmentsAreJoinedOrEmpty()
        {
            int d1 = AddDepartment("Ev"), d2 = AddDepartment("Bahçe");
            int id = AddProduct("Hortum", "777", 30m, 2, d1 + "-" + d2);
            int none = AddProduct("Kova", "778", 10m, 2, "0");

            Assert.Equal(d1 + "-" + d2, ProductController.GetProductDepartmentId(id));
            Assert.Equal("Ev-Bahçe", ProductController.GetProductDepartmentName(id));
            // A product added with "0" has no departments, so both the id and the name lookups
            // return an empty string.
            Assert.Equal("", ProductController.GetProductDepartmentId(none));
            Assert.Equal("", ProductController.GetProductDepartmentName(none));
        }

        [Fact]
        public void SaveProductImageReplacesTheImageAtThatOrder()
        {
            int id = AddProduct("Bez çanta", "888", 50m, 2, "0");
            ProductController.SaveProductImagePath(id, "eski.jpg");

            // SaveProductImage returns the product name for a known barcode and an empty string
            // for an unknown one.
            Assert.Equal("Bez çanta", ProductController.SaveProductImage("888", 1));
            Assert.Equal("", ProductController.SaveProductImage("999", 1));

            var images = Repository.dbConnection.ProductDefinitionImage.ToList();
            // Saving at order 1 replaces the earlier path: "Bez çanta" becomes "Bez-canta.jpg",
            // with ç mapped to c and the space to a hyphen.
            Assert.Equal("Bez-canta.jpg", images.Single().Path);
            Assert.Equal(1, images.Single().OrderNumber);

            ProductController.SaveProductImage("888", 2);
            ProductController.SaveProductImagePath(id, "yeni.jpg");
            // After saving at order 2 and then setting a path by id, there is still exactly one
            // image row, and it holds the new path.
            Assert.Equal("yeni.jpg", Repository.dbConnection.ProductDefinitionImage.Single().Path);
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void LookUpsFindProductsByBarcodeStockAndValidity()
        {
            int id = AddProduct("Kupa", "123", 20m, 5, "0");
            AddProduct("Tabak", "124", 20m, 5, "0");
            var invalid = Repository.dbConnection;
            // Marks both the definition and the product row of the second item invalid, so the
            // validity-filtered queries below should return only "Kupa".
            invalid.ProductDefinition.Single(p => p.Name == "Tabak").Isvalid = false;
            invalid.Product.Single(p => p.Barcode == "124").IsValid = false;
            invalid.SaveChanges();
            int productId = ProductController.getProductByBarcode("123").Id;

            Assert.Null(ProductController.getProductByBarcode("000"));
            Assert.Equal("Kupa", ProductController.getProductNameByBarcode("123"));
            Assert.Equal("", ProductController.getProductNameByBarcode("000"));
            // Availability holds up to the stock of 5 and fails at 6, whether the product is
            // looked up by id or by barcode.
            Assert.True(MainProductModel.ProductAvailable(productId, 5));
            Assert.False(MainProductModel.ProductAvailable(productId, 6));
            Assert.True(MainProductModel.ProductAvaliableByBarcode("123", 5));
            Assert.False(MainProductModel.ProductAvaliableByBarcode("123", 6));
            Assert.Equal(productId, MainProductModel.GetProductsByProductDefinitonId(id).Single().Id);
            Assert.Equal("Kupa", new MainProductDefinitionModel().GetValidProductDefiniton().Single().Name);
            Assert.Equal("123", new MainProductDefinitionModel().GetValidProduct().Single().Barcode);
        }

        [Fact]
        public void CreateRandomProductFillsValidDepartmentsAndFixedPriceCopiesPrices()
        {
            int valid = AddDepartment("Dolu");
            // Added straight through CategoryController so it can be created invalid.
            int invalid = CategoryController.AddDepartment(new E_CommerceLib.Provider.DepartmentMenuItem { DepartmentName = "Kapalı", IsValid = false });

            ProductController.CreateRandomProduct();
            ProductController.FixedPrice();

            var db = Repository.dbConnection;
            int count = db.ProductDefinitionDepartment.Count(pd => pd.DepartmentId == valid);
            // Random generation is expected to attach between 50 and 99 definitions to each valid
            // department and none to the invalid one, with one Product row per link.
            Assert.InRange(count, 50, 99);
            Assert.Equal(0, db.ProductDefinitionDepartment.Count(pd => pd.DepartmentId == invalid));
            Assert.Equal(count, db.Product.Count());
            Assert.All(db.Product.ToList(), p => Assert.Equal(p.ProductDefinition.Price, p.Price));
            // After FixedPrice, every product price equals its definition price, and every
            // definition price is its OldPrice plus 10.
            Assert.All(db.ProductDefinition.ToList(), d => Assert.Equal(d.OldPrice + 10, d.Price));
        }
    }
}
