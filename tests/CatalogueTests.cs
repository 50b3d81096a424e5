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
            int id = AddProduct("Kalem", "111", 12.5m, 7, "0");

            var product = new ProductController().GetProductDefinition(id);

            Assert.Equal("Kalem", product.ProductDefinitionName);
            Assert.Equal(12.5m, product.ProductDefinitionPrice);
            Assert.Equal(7, product.ProductDefinitionStock);
            Assert.Equal("111", product.MainProductModel.ProductBarcode);
            Assert.Equal(12.5m, product.MainProductModel.ProductPrice);
            Assert.Equal(0, LogCount());
        }
    }
}
