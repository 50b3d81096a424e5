/*
 * Builds paged product listings for a department or for a search term. Each listing method reads
 * the request (page, sort order, department id or keyword) from a provider passed in and builds a
 * LINQ query over the repository connection. It then returns a new provider holding one page of
 * products, the total page count and the request values. The overridden valid-department query
 * hides departments flagged as fake.
 */
using System;
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Helper;

namespace E_CommerceLib.Provider
{
    /// <summary>
    /// Ürünlerin listelendiği sayfalar için gerekli fonksiyonların bulunduğu provider
    /// </summary>
    public class ProductDepartmentProvider : E_CommerceLib.Model.MainDepartmentModel
    {
        /// <summary>
        /// One-based page number from the request, copied onto the result.
        /// </summary>
        private int _Page;

        public int Page
        {
            get { return _Page; }
            set { _Page = value; }
        }
        /// <summary>
        /// Total pages for the current filter, found by rounding the match count up to whole pages.
        /// </summary>
        private int _PageCount;

        public int PageCount
        {
            get { return _PageCount; }
            set { _PageCount = value; }
        }

        /// <summary>
        /// Department listings show 18 items per page, and the setter discards any value, so reads
        /// always return 18.
        /// </summary>
        public int PageSize
        {
            get { return 18; }
            set { }
        }
        private Enum.Enum.ListingType _ListingType;

        public Enum.Enum.ListingType ListingType
        {
            get { return _ListingType; }
            set { _ListingType = value; }
        }
        private string _SearchKeyWord;

        public string SearchKeyWord
        {
            get { return _SearchKeyWord; }
            set { _SearchKeyWord = value; }
        }

        #region "MainDepartmentModel Methods"
        /// <summary>
        /// FakeOlmayan aktif departmanları dönen method
        /// </summary>
        public override IQueryable<Department> GetValidDepartmentList()
        {
            // The base GetValidMainDepartmentList calls this virtual method, so main departments
            // read through this provider also skip fake ones. The base GetDepartmentById does not
            // call it, so a fake department can still be loaded by id.
            return Repository.dbConnection.Department.Where(v => v.IsValid && !v.IsFake);
        }
        #endregion

        /// <summary>
        /// Ürün listesine göre ProductDepartmentProvider dolduruluyor.
        /// </summary>
        public ProductDepartmentProvider ProductDeparmentList(ProductDepartmentProvider Provider)
        {
            var s_Provider = new ProductDepartmentProvider();
            try
            {
                // Page 3 skips (3-1)*18 = 36 products and starts at the 37th.
                int SkipCount = (Provider.Page - 1) * PageSize;
                // Products are reached through the product-department link table, so only products
                // attached to the requested department are listed, and inactive ones are then
                // dropped.
                var productsEqProvider = Repository.dbConnection.ProductDefinitionDepartment
                            .Where(pd => pd.DepartmentId == Provider.DepartmentId)
                            .Select(pd => pd.ProductDefinition);
                productsEqProvider = productsEqProvider.Where(v => v.Isvalid);
                // Any other ListingType value leaves the query without an explicit order.
                switch (Provider.ListingType)
                {
                    case Enum.Enum.ListingType.Name:
                        productsEqProvider = productsEqProvider.OrderBy(v => v.Name);
                        break;
                    case Enum.Enum.ListingType.NameDesc:
                        productsEqProvider = productsEqProvider.OrderByDescending(v => v.Name);
                        break;
                    case Enum.Enum.ListingType.Price:
                        productsEqProvider = productsEqProvider.OrderBy(v => v.Price);
                        break;
                    case Enum.Enum.ListingType.PriceDesc:
                        productsEqProvider = productsEqProvider.OrderByDescending(v => v.Price);
                        break;
                }

                s_Provider.Page = Provider.Page;
                // Rounds up. 40 matches give 40/18 = 2 full pages with a remainder of 4, so 3
                // pages, while 36 matches give exactly 2.
                if (productsEqProvider.Count() % PageSize == 0)
                    s_Provider.PageCount = productsEqProvider.Count() / PageSize;
                else
                    s_Provider.PageCount = productsEqProvider.Count() / PageSize + 1;
                s_Provider.ProductDefinitionList = productsEqProvider.Skip(SkipCount).Take(PageSize);
                s_Provider.DepartmentId = Provider.DepartmentId;
                // If no valid department has this id, the call returns null and the dereference
                // throws. The exception is logged, and the provider is returned filled so far but
                // without a name.
                s_Provider.DepartmentName = base.GetDepartmentById(Provider.DepartmentId).Name;
            }
            catch (Exception ex)
            {
                Helper.Extension.Log(ex, "ProductDeparmentList-ProductDepartmentProvider");
            }
            return s_Provider;
        }

        /// <summary>
        /// Aranan kelimeye göre ürünlerin listelendiği sayfalar için gerekli fonksiyonların bulunduğu provider
        /// </summary>
        public ProductDepartmentProvider ProductSearchList(ProductDepartmentProvider Provider)
        {
            var s_Provider = new ProductDepartmentProvider();
            try
            {
                PageSize = 20;
                // Search pages hold 20 items, so page 2 skips the first 20 matches.
                int SkipCount = (Provider.Page - 1) * 20;
                var mpdm = new Model.MainProductDefinitionModel();
                var productsEqProvider = mpdm.GetValidProduct();
                if (!string.IsNullOrEmpty(Provider.SearchKeyWord))
                {
                    // A row matches when the keyword appears in the product name, product code or
                    // barcode. With an empty keyword, every valid product is listed.
                    productsEqProvider = productsEqProvider.Where(v => v.ProductDefinition.Name.Contains(Provider.SearchKeyWord) || v.ProductDefinition.Code.Contains(Provider.SearchKeyWord) || v.Barcode.Contains(Provider.SearchKeyWord));
                }
                switch (Provider.ListingType)
                {
                    case Enum.Enum.ListingType.Name:
                        productsEqProvider = productsEqProvider.OrderBy(v => v.ProductDefinition.Name);
                        break;
                    case Enum.Enum.ListingType.NameDesc:
                        productsEqProvider = productsEqProvider.OrderByDescending(v => v.ProductDefinition.Name);
                        break;
                    case Enum.Enum.ListingType.Price:
                        productsEqProvider = productsEqProvider.OrderBy(v => v.ProductDefinition.Price);
                        break;
                    case Enum.Enum.ListingType.PriceDesc:
                        productsEqProvider = productsEqProvider.OrderByDescending(v => v.ProductDefinition.Price);
                        break;
                }

                s_Provider.Page = Provider.Page;
                // 45 matches give 45/20 = 2 with a remainder of 5, so 3 pages.
                if (productsEqProvider.Count() % 20 == 0)
                    s_Provider.PageCount = productsEqProvider.Count() / 20;
                else
                    s_Provider.PageCount = productsEqProvider.Count() / 20 + 1;
                // Ordering and paging run on the product rows before each row is projected to its
                // ProductDefinition.
                s_Provider.ProductDefinitionList = productsEqProvider.Select(v => v.ProductDefinition).Skip(SkipCount).Take(20);
                s_Provider.SearchKeyWord = Provider.SearchKeyWord;
            }
            catch (Exception ex)
            {
                Helper.Extension.Log(ex, "ProductSearchList-ProductDepartmentProvider");
            }
            return s_Provider;
        }


        /// <summary>
        /// Lists products linked to any department flagged as fake, the departments that the
        /// overridden query hides.
        /// </summary>
        public static IQueryable<ProductDefinition> GetFakeDepartment()
        {
            return Repository.dbConnection.ProductDefinitionDepartment.Where(pd => pd.Department.IsFake).Select(pd => pd.ProductDefinition);
        }

    }
}
