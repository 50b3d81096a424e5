/*
 * Covers the department tree and the pages built on it: admin edits through CategoryController,
 * breadcrumbs, the main and left menus of DepartmentMenuItem, and the product listing and search
 * of ProductDepartmentProvider with paging and sorting. Departments are created valid through
 * Host.AddDepartment, and MakeFake flags one directly in the database because fake departments
 * must stay out of the menus. Listing and search tests turn rows invalid in the database to check
 * the filtering, and they use zero-padded names so that name order matches number order.
 */
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Model;
using E_CommerceLib.Provider;
using Xunit;
using ListingType = E_CommerceLib.Enum.Enum.ListingType;

namespace E_CommerceLib.Tests
{
    public class DepartmentTests : Host
    {
        /// <summary>
        /// Sets IsFake straight on the stored row and saves it.
        /// </summary>
        private static void MakeFake(int departmentId)
        {
            var db = Repository.dbConnection;
            db.Department.Single(d => d.Id == departmentId).IsFake = true;
            db.SaveChanges();
        }

        [Fact]
        public void DepartmentAdminAddsUpdatesAndMovesDepartments()
        {
            int main = AddDepartment("Giyim");
            int sub = AddDepartment("Kadın", main);
            int other = AddDepartment("Ayakkabı");

            // A successful update returns the department id.
            Assert.Equal(sub, CategoryController.UpdateDepartment(new DepartmentMenuItem { DepartmentId = sub, DepartmentName = "Kadın Giyim", IsValid = true, ParentDepartmentId = main }));
            CategoryController.UpdateDepartment(new DepartmentMenuItem { DepartmentId = other, DepartmentName = "Ayakkabı", IsValid = false });
            Assert.Equal("Kadın Giyim", CategoryController.GetDepartmetById(sub).Name);
            Assert.Equal(main, CategoryController.GetParentDepartmetById(CategoryController.GetDepartmetById(sub).ParentDepartmentId.Value).Id);
            // An invalid department is not returned by id, so only 2 of the 3 count as valid.
            Assert.Null(CategoryController.GetDepartmetById(other));
            Assert.Equal(2, CategoryController.GetValidDepartment().Count());
            Assert.Equal(3, CategoryController.GetDepartments().Count());

            // Makes main a child of other.
            CategoryController.changeDepartmentHierarchy(main, other);
            Assert.Equal(other, Repository.dbConnection.Department.Single(d => d.Id == main).ParentDepartmentId);
            // Leaving ParentDepartmentId unset makes the stored parent null.
            CategoryController.UpdateDepartment(new DepartmentMenuItem { DepartmentId = sub, DepartmentName = "Kadın", IsValid = true });
            Assert.Null(CategoryController.GetDepartmetById(sub).ParentDepartmentId);
            // An unknown id gives 0 and writes the single log entry checked below.
            Assert.Equal(0, CategoryController.UpdateDepartment(new DepartmentMenuItem { DepartmentId = 999, DepartmentName = "Yok" }));
            Assert.Equal(1, LogCount());
        }

        [Fact]
        public void BreadcrumbWalksUpThreeLevels()
        {
            int main = AddDepartment("Ana");
            int sub = AddDepartment("Alt", main);
            int leaf = AddDepartment("Yaprak", sub);

            // The path runs from the root down, joined with "-->". A main department gives just
            // its own name.
            Assert.Equal("Ana-->Alt-->Yaprak", CategoryController.GetDeparmentNameHierarchy(leaf, "Yaprak"));
            Assert.Equal("Ana", CategoryController.GetDeparmentNameHierarchy(main, "Ana"));
            int old = CategoryController.AddDepartment(new DepartmentMenuItem { DepartmentName = "Eski", IsValid = false, ParentDepartmentId = sub });
            // For an invalid department only the given name comes back.
            Assert.Equal("Eski", CategoryController.GetDeparmentNameHierarchy(old, "Eski"));
        }

        [Fact]
        public void MainMenuListsMainDepartmentsWithTheirSubsButNoFakeOnes()
        {
            int main = AddDepartment("Spor");
            AddDepartment("Koşu", main);
            AddDepartment("Bisiklet", main);
            MakeFake(AddDepartment("Kampanya"));

            var menu = new DepartmentMenuItem().GetMainDepartmentMenu();

            // The keys hold groups of main departments, and here there is one group with one main
            // department. The fake department is missing.
            Assert.Equal("Spor", menu.Keys.Single().Single().DepartmentName);
            // Sub-departments come back sorted by name, so Bisiklet comes before Koşu.
            Assert.Equal(new[] { "Bisiklet", "Koşu" }, menu.Values.Single().Select(d => d.DepartmentName));
            Assert.Equal(0, LogCount());
        }

        [Fact]
        public void LeftMenuMarksTheActiveBranch()
        {
            int main = AddDepartment("Ev");
            int sub = AddDepartment("Mutfak", main);
            int leaf = AddDepartment("Tencere", sub);
            AddDepartment("Banyo", main);
            int other = AddDepartment("Bahçe");
            MakeFake(AddDepartment("Fırsat"));

            // The top level lists the non-fake main departments by name: Bahçe, then Ev. Each
            // department on the path to the leaf (Ev, Mutfak, Tencere) is marked active, and its
            // siblings are not.
            var menu = new DepartmentMenuItem().GetLeftMenuDepartment(leaf);

            Assert.Equal(new[] { "Bahçe", "Ev" }, menu.Select(d => d.DepartmentName));
            Assert.False(menu[0].IsActive);
            Assert.True(menu[1].IsActive && menu[1].IsMain);
            var kitchen = menu[1].MenuDepartmenList.Single(d => d.DepartmentId == sub);
            Assert.True(kitchen.IsActive);
            Assert.False(menu[1].MenuDepartmenList.Single(d => d.DepartmentName == "Banyo").IsActive);
            Assert.True(kitchen.MenuDepartmenList.Single().IsActive);
            Assert.Equal(other, menu[0].DepartmentId);
        }

        [Fact]
        public void MainDepartmentModelQueries()
        {
            int main = AddDepartment("Market");
            int sub = AddDepartment("Meyve", main);
            var model = new DepartmentMenuItem();

            Assert.Equal(main, model.GetValidMainDepartmentList().Single().Id);
            Assert.Equal(sub, model.GetSubDepartmentByMainDepartmentList(main).Single().Id);
            Assert.Equal(main, model.GetMainDepartmentById(sub).Id);
            Assert.Equal(main, model.GetMainDepartmentById(main).Id);
            Assert.Equal("Meyve", MainDepartmentModel.GetDepartmentNameById(sub));
        }

        /// <summary>
        /// The prices are Kiraz 20, Elma 10 and Armut 30, so Price order gives Elma, Kiraz, Armut.
        /// The invalid Çürük at 5 must not appear in any ordering.
        /// </summary>
        [Theory]
        [InlineData(ListingType.Name, "Armut,Elma,Kiraz")]
        [InlineData(ListingType.NameDesc, "Kiraz,Elma,Armut")]
        [InlineData(ListingType.Price, "Elma,Kiraz,Armut")]
        [InlineData(ListingType.PriceDesc, "Armut,Kiraz,Elma")]
        public void DepartmentPageSortsValidProductsByListingType(ListingType listing, string expected)
        {
            int dep = AddDepartment("Meyve");
            AddProduct("Kiraz", "1", 20m, 1, dep.ToString());
            AddProduct("Elma", "2", 10m, 1, dep.ToString());
            AddProduct("Armut", "3", 30m, 1, dep.ToString());
            AddProduct("Çürük", "4", 5m, 1, dep.ToString());
            var db = Repository.dbConnection;
            db.ProductDefinition.Single(p => p.Name == "Çürük").Isvalid = false;
            db.SaveChanges();

            // The request object is passed to a new provider, and the returned page carries the
            // list, the department name and the page count.
            var page = new ProductDepartmentProvider().ProductDeparmentList(new ProductDepartmentProvider { DepartmentId = dep, Page = 1, ListingType = listing });

            Assert.Equal(expected, string.Join(",", page.ProductDefinitionList.Select(p => p.Name)));
            Assert.Equal("Meyve", page.DepartmentName);
            Assert.Equal(1, page.PageCount);
        }

        [Fact]
        public void DepartmentPageShows18APage()
        {
            int dep = AddDepartment("Kitap");
            // Price i and zero-padded names: 19 products at 18 per page make 2 pages, and page 2
            // holds only "Kitap 19".
            for (int i = 1; i <= 19; i++)
                AddProduct("Kitap " + i.ToString("00"), "K" + i, i, 1, dep.ToString());
            var request = new ProductDepartmentProvider { DepartmentId = dep, Page = 2, ListingType = ListingType.Name };

            var page = new ProductDepartmentProvider().ProductDeparmentList(request);
            Assert.Equal(2, page.PageCount);
            Assert.Equal("Kitap 19", page.ProductDefinitionList.Single().Name);

            var db = Repository.dbConnection;
            db.ProductDefinition.Single(p => p.Name == "Kitap 19").Isvalid = false;
            db.SaveChanges();
            // With "Kitap 19" invalid, 18 products fill exactly one page.
            request.Page = 1;
            page = new ProductDepartmentProvider().ProductDeparmentList(request);
            Assert.Equal(1, page.PageCount);
            Assert.Equal(18, page.ProductDefinitionList.Count());
        }

        [Fact]
        public void FakeDepartmentGivesItsProducts()
        {
            int fake = AddDepartment("İndirim");
            MakeFake(fake);
            AddProduct("Şemsiye", "5", 15m, 1, fake.ToString());
            AddProduct("Yağmurluk", "6", 25m, 1, AddDepartment("Giyim").ToString());

            // Only products in fake departments are returned, so the product in "Giyim" is left
            // out.
            Assert.Equal("Şemsiye", ProductDepartmentProvider.GetFakeDepartment().Single().Name);
        }

        [Fact]
        public void SearchMatchesNameCodeOrBarcodeOfValidProducts()
        {
            AddProduct("Mavi Kazak", "100", 40m, 1, "0");
            AddProduct("Atkı", "200", 20m, 1, "0");
            AddProduct("Bere", "300mavi", 10m, 1, "0");
            AddProduct("Mavi Gömlek", "400", 30m, 1, "0");
            var db = Repository.dbConnection;
            db.Product.Single(p => p.Barcode == "400").IsValid = false;
            db.SaveChanges();

            // Matching ignores case. "Bere" matches through its barcode "300mavi", and the invalid
            // "Mavi Gömlek" is left out. Price order gives Bere (10) and then Mavi Kazak (40).
            var result = new ProductDepartmentProvider().ProductSearchList(new ProductDepartmentProvider { SearchKeyWord = "Mavi", Page = 1, ListingType = ListingType.Price });
            Assert.Equal(new[] { "Bere", "Mavi Kazak" }, result.ProductDefinitionList.Select(p => p.Name));

            result = new ProductDepartmentProvider().ProductSearchList(new ProductDepartmentProvider { SearchKeyWord = "mavi", Page = 1, ListingType = ListingType.NameDesc });
            Assert.Equal(new[] { "Mavi Kazak", "Bere" }, result.ProductDefinitionList.Select(p => p.Name));

            // Codes are searched too: AddProduct gave Atkı the code "C-Atkı". The keyword is
            // echoed back on the result.
            result = new ProductDepartmentProvider().ProductSearchList(new ProductDepartmentProvider { SearchKeyWord = "C-At", Page = 1, ListingType = ListingType.Name });
            Assert.Equal(new[] { "Atkı" }, result.ProductDefinitionList.Select(p => p.Name));
            Assert.Equal("C-At", result.SearchKeyWord);
        }

        [Fact]
        public void SearchShows20APage()
        {
            // At 20 per page, 21 products make 2 pages. Descending price puts the cheapest,
            // "Oyuncak 01", alone on page 2.
            for (int i = 1; i <= 21; i++)
                AddProduct("Oyuncak " + i.ToString("00"), "O" + i, i, 1, "0");
            var request = new ProductDepartmentProvider { SearchKeyWord = "Oyuncak", Page = 2, ListingType = ListingType.PriceDesc };

            var page = new ProductDepartmentProvider().ProductSearchList(request);
            Assert.Equal(2, page.PageCount);
            Assert.Equal("Oyuncak 01", page.ProductDefinitionList.Single().Name);

            var db = Repository.dbConnection;
            // Invalidating one product leaves 20, which is exactly one page.
            db.Product.Single(p => p.Barcode == "O21").IsValid = false;
            db.SaveChanges();
            request.Page = 1;
            page = new ProductDepartmentProvider().ProductSearchList(request);
            Assert.Equal(1, page.PageCount);
            Assert.Equal(20, page.ProductDefinitionList.Count());
        }
    }
}
