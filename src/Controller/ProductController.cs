/*
 * Reads and writes product catalogue data through Entity Framework contexts. A product definition
 * (name, code, price, stock, tax, validity) is paired with Product rows that carry barcode and
 * stock, and it is linked to departments through ProductDefinitionDepartment rows and to images
 * through ProductDefinitionImage rows. The add and update methods write the definition first, then
 * its Product, then pass a '-'-separated department id string to UpdateProductDepartment, which is
 * the same format GetProductDepartmentId returns. Several methods catch every exception, log it
 * with a method tag, and return normally or with a default value; changes saved before the failure
 * stay saved, because each step calls SaveChanges separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Model;
using E_CommerceLib.Helper;

namespace E_CommerceLib.Controller
{
    /// <summary>
    /// Derives from MainProductDefinitionModel, so GetProductDefinition can return a
    /// ProductController filled with the inherited definition fields plus the nested
    /// MainProductModel.
    /// </summary>
    public class ProductController : MainProductDefinitionModel
    {
        public int Quantity { get; set; }
        public ProductController()
        {
            // Must be set before GetProductDefinition runs, because that method queries through
            // this instance's MainProductModel and fills the new instance's MainProductModel.
            MainProductModel = new MainProductModel();
        }

        /// <summary>
        /// Builds a new model from the definition with the given id. Any exception inside the try,
        /// for example when the definition or its Product is missing, is logged, and the partly
        /// filled model is still returned.
        /// </summary>
        public ProductController GetProductDefinition(int Id)
        {
            // This lookup sits outside the try, so an exception thrown here reaches the caller
            // instead of being logged.
            ProductDefinition product = GetProductDefinitionById(Id);
            ProductController productModel = new ProductController();
            try
            {
                productModel.ProductDefinitionId = product.Id;
                productModel.ProductDefinitionName = product.Name;
                productModel.ProductDefinitionCode = product.Code;
                productModel.ProductDefinitionImagePath = product.ValidProductMainPath;
                productModel.ProductDefinitionExplanation = product.Explanation;
                productModel.ProductDefinitionPrice = product.Price;
                // A null OldPrice becomes 0, so the model always holds a number.
                productModel.ProductDefinitionExPrice = product.OldPrice ?? 0;
                productModel.ProductDefinitionStock = product.Amount;

                if (MainProductModel.GetProductsByProductDefinitonId(product.Id).Count() > 1)
                {
                    IQueryable<Product> products = MainProductModel.GetProductsByProductDefinitonId(product.Id);

                    foreach (Product prod in products)
                    {

                    }
                }
                else
                {
                    // With one or no Product rows, FirstOrDefault picks the first one. If there is
                    // none, Product is null, the next line throws, and the catch logs it; the
                    // definition fields set above stay filled.
                    Product Product = MainProductModel.GetProductsByProductDefinitonId(product.Id).FirstOrDefault();
                    productModel.MainProductModel.ProductId = Product.Id;
                    productModel.MainProductModel.ProductPrice = Product.Price;
                    productModel.MainProductModel.ProductOldPrice = Product.OldPrice ?? 0;
                    productModel.MainProductModel.ProductBarcode = Product.Barcode;
                }
            }
            catch (Exception ez)
            {
                ez.Log("GetProduct-ProductController");
            }
            return productModel;
        }

        /// <summary>
        /// Makes the department links of a definition match departmentIds, for example "3-7". If
        /// the definition is linked to 3 and 5, link 5 is deleted and link 7 is added, and 3 is
        /// left as it is.
        /// </summary>
        public static void UpdateProductDepartment(string departmentIds, int productDefinitionId)
        {
            try
            {
                string[] sDepartmentIds = departmentIds.Split('-');
                int depId = 0;
                //remove not used catogeory from product
                foreach (var pdItem in Repository.dbConnection.ProductDefinitionDepartment.Where(c => c.ProductDefinitionId == productDefinitionId))
                {
                    // The stored id is compared as a string against the split parts, so a part
                    // must match DepartmentId.ToString() exactly to keep its link.
                    if (!sDepartmentIds.Contains(pdItem.DepartmentId.ToString()))
                    {
                        var dbConnection = Repository.dbConnection;
                        dbConnection.DeleteObject(dbConnection.ProductDefinitionDepartment.Where(d => d.Id == pdItem.Id).FirstOrDefault());
                        // Each deletion is saved on its own. A later failure, such as a
                        // non-numeric part, leaves the earlier deletions in place.
                        dbConnection.SaveChanges();
                    }
                }

                // Deletions run before additions. A repeated id such as "7-7" is added only once,
                // because each addition is saved before the next Any check.
                for (int index = 0; index < sDepartmentIds.Length; index++)
                {
                    // Convert.ToInt32 throws on an empty or non-numeric part. The exception ends
                    // the loop and is logged by the catch.
                    depId = Convert.ToInt32(sDepartmentIds[index]);
                    if (!Repository.dbConnection.ProductDefinitionDepartment.Any(pd => pd.ProductDefinitionId == productDefinitionId && pd.DepartmentId == depId))
                    {
                        var dbConnection = Repository.dbConnection;
                        var productDepartment = new ProductDefinitionDepartment();
                        productDepartment.DepartmentId = depId;
                        productDepartment.ProductDefinitionId = productDefinitionId;
                        dbConnection.ProductDefinitionDepartment.AddObject(productDepartment);
                        dbConnection.SaveChanges();
                    }
                }
            }
            catch (Exception ez)
            {
                ez.Log("UpdateProductDepartment");
            }
        }
        /// <summary>
        /// Overwrites the definition with the given id, then the first Product of that definition,
        /// from the model's values. A missing row leads to an exception that is logged, and the
        /// method returns normally.
        /// </summary>
        public static void UpdateProductById(MainProductDefinitionModel productModel, string departmentIds)
        {
            try
            {
                var dbConnection = Repository.dbConnection;
                var product = dbConnection.ProductDefinition.Where(v => v.Id == productModel.ProductDefinitionId).FirstOrDefault();
                product.Price = productModel.ProductDefinitionPrice;
                product.OldPrice = productModel.ProductDefinitionExPrice;
                product.Name = productModel.ProductDefinitionName;
                product.Code = productModel.ProductDefinitionCode;
                product.Amount = productModel.ProductDefinitionStock;
                product.Isvalid = productModel.ProductDefinitionIsValid;
                product.TaxRate = productModel.ProductDefinitionTaxRate;
                // The definition is saved before the Product is touched, so a failure on the
                // Product side leaves the definition changes stored.
                dbConnection.SaveChanges();

                dbConnection = Repository.dbConnection;
                var productP = dbConnection.Product.Where(v => v.ProductDefinitoinId == productModel.ProductDefinitionId).FirstOrDefault();
                productP.Barcode = productModel.MainProductModel.ProductBarcode;
                // The Product takes the definition's price, old price, stock and validity, so the
                // two rows agree after an update.
                productP.Price = productModel.ProductDefinitionPrice;
                productP.OldPrice = productModel.ProductDefinitionExPrice;
                productP.Stock = productModel.ProductDefinitionStock;
                productP.IsValid = productModel.ProductDefinitionIsValid;
                dbConnection.SaveChanges();

                // An empty string or exactly "0" leaves the current department links unchanged.
                if (!String.IsNullOrEmpty(departmentIds) && departmentIds != "0")
                    UpdateProductDepartment(departmentIds, product.Id);
            }
            catch (Exception ex)
            {
                ex.Log("UpdateProductById");
            }

        }
        /// <summary>
        /// Inserts a definition and one Product for it, then links the departments, using the same
        /// field mapping as UpdateProductById.
        /// </summary>
        public static void AddProductById(MainProductDefinitionModel productModel, string departmentIds)
        {
            try
            {
                var dbConnection = Repository.dbConnection;

                ProductDefinition product = new ProductDefinition();
                product.Price = productModel.ProductDefinitionPrice;
                product.OldPrice = productModel.ProductDefinitionExPrice;
                product.Name = productModel.ProductDefinitionName;
                product.Code = productModel.ProductDefinitionCode;
                product.Amount = productModel.ProductDefinitionStock;
                product.Isvalid = productModel.ProductDefinitionIsValid;
                product.TaxRate = productModel.ProductDefinitionTaxRate;
                dbConnection.ProductDefinition.AddObject(product);
                // SaveChanges fills in the generated product.Id, which the Product row and the
                // department links below need as their foreign key.
                dbConnection.SaveChanges();

                dbConnection = Repository.dbConnection;
                var productP = new Product();
                productP.ProductDefinitoinId = product.Id;
                productP.Barcode = productModel.MainProductModel.ProductBarcode;
                productP.Price = productModel.ProductDefinitionPrice;
                productP.OldPrice = productModel.ProductDefinitionExPrice;
                productP.Stock = productModel.ProductDefinitionStock;
                productP.IsValid = productModel.ProductDefinitionIsValid;
                dbConnection.Product.AddObject(productP);
                dbConnection.SaveChanges();

                if (!String.IsNullOrEmpty(departmentIds) && departmentIds != "0")
                    UpdateProductDepartment(departmentIds, product.Id);
            }
            catch (Exception ex)
            {
                ex.Log("AddProductById");
            }

        }

        /// <summary>
        /// For every valid department, inserts 50 to 99 random definitions (Random.Next has an
        /// exclusive upper bound), each with one Product of stock 100 and one link to that
        /// department.
        /// </summary>
        public static void CreateRandomProduct()
        {
            List<Department> departments = Repository.dbConnection.Department.Where(d => d.IsValid).ToList();
            foreach (Department department in departments)
            {
                Random rnd = new Random();
                // This Random is created once per department and drives count, prices, code and
                // barcode for that department's products.
                int count = rnd.Next(50, 100);
                for (int index = 0; index < count; index++)
                {
                    // Each entity in the inner loop is saved through a fresh context, and the
                    // definition is saved first so its Id exists for the two rows that reference
                    // it.
                    var dbConnection = new E_Commerce_Data_Entities();

                    ProductDefinition product = new ProductDefinition();
                    // OldPrice falls between 100 and 199, and Price is 10 more, so OldPrice 150
                    // gives Price 160. Code and barcode are 7-digit numbers.
                    product.OldPrice = rnd.Next(100, 200);
                    product.Price = product.OldPrice.Value + 10;
                    product.Name = department.Name + "-" + Extension.ToStringRandom("6");
                    product.Code = rnd.Next(1000000, 9999999).ToString();
                    product.Amount = 100;
                    product.TaxRate = 8;
                    product.Isvalid = true;
                    dbConnection.ProductDefinition.AddObject(product);
                    dbConnection.SaveChanges();

                    dbConnection = new E_Commerce_Data_Entities();
                    Product productP = new Product();
                    productP.ProductDefinitoinId = product.Id;
                    productP.Barcode = rnd.Next(1000000, 9999999).ToString();
                    productP.Stock = 100;
                    productP.IsValid = true;
                    dbConnection.Product.AddObject(productP);
                    dbConnection.SaveChanges();

                    dbConnection = new E_Commerce_Data_Entities();
                    ProductDefinitionDepartment productDepartment = new ProductDefinitionDepartment();
                    productDepartment.DepartmentId = department.Id;
                    productDepartment.ProductDefinitionId = product.Id;
                    dbConnection.ProductDefinitionDepartment.AddObject(productDepartment);
                    dbConnection.SaveChanges();
                }
            }

        }


        /// <summary>
        /// Copies each definition's Price onto every Product in one context and saves them with a
        /// single SaveChanges. The Product rows made by CreateRandomProduct get no price of their
        /// own, so this fills it in.
        /// </summary>
        public static void FixedPrice()
        {
            var dbConnection = new E_Commerce_Data_Entities();
            List<Product> products = dbConnection.Product.ToList();
            foreach (Product product in products)
            {
                product.Price = product.ProductDefinition.Price;
            }
            dbConnection.SaveChanges();
        }

        /// <summary>
        /// Projects every definition into a flat listing row. Barcode comes from its first Product,
        /// and a null OldPrice or TaxRate becomes 0.
        /// </summary>
        public static List<ProductListingData> GetProductList()
        {
            MainProductDefinitionModel productDefinitionModel = new MainProductDefinitionModel();

            return productDefinitionModel.GetProductDefinition().Select(p => new ProductListingData
            {
                ProductDefinitionId = p.Id,
                ProductDefinitionName = p.Name,
                ProductDefinitionCode = p.Code,
                Barcode = p.Product.FirstOrDefault().Barcode,
                ProductDefinitionPrice = p.Price,
                ProductDefinitionExPrice = p.OldPrice ?? 0,
                ProductDefinitionStock = p.Amount,
                ProductDefinitionTaxRate = p.TaxRate ?? 0,
                ProductDefinitionIsValid = p.Isvalid
            }).ToList();
        }


        /// <summary>
        /// Get Product Department Id separate by '-' char
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public static string GetProductDepartmentId(int productId)
        {
            // Returns the linked department ids joined by '-', for example "3-7", in the format
            // UpdateProductDepartment accepts, or "" when there are no links.
            if (Repository.dbConnection.ProductDefinitionDepartment.Any(pd => pd.ProductDefinitionId == productId))
                return string.Join("-",
                        Repository.dbConnection.ProductDefinitionDepartment.Where(
                            pd => pd.ProductDefinitionId == productId).Select(pd => pd.DepartmentId).ToList());
            else
                return "";
        }

        /// <summary>
        /// Get Product Department Name separate by '-' char
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public static string GetProductDepartmentName(int productId)
        {
            // Same as GetProductDepartmentId, but joins the department names instead of the ids.
            if (Repository.dbConnection.ProductDefinitionDepartment.Any(pd => pd.ProductDefinitionId == productId))
                return string.Join("-",
                        Repository.dbConnection.ProductDefinitionDepartment.Where(
                            pd => pd.ProductDefinitionId == productId).Select(pd => pd.Department.Name).ToList());
            else
                return "";
        }

        /// <summary>
        /// Records one image for the definition behind the barcode at the given order number,
        /// replacing any image already stored at that number. Returns the definition name, or ""
        /// when the barcode is unknown or saving fails.
        /// </summary>
        public static String SaveProductImage(String barcode, int orderNumber)
        {
            Product product = getProductByBarcode(barcode);
            if (product != null)
            {
                try
                {
                    if (Repository.dbConnection.ProductDefinitionImage.Any(v => v.ProductDefinitionId == product.ProductDefinition.Id && v.OrderNumber == orderNumber))
                    {
                        var dbConnectiond = Repository.dbConnection;
                        List<ProductDefinitionImage> pImages = dbConnectiond.ProductDefinitionImage.Where(v => v.ProductDefinitionId == product.ProductDefinition.Id && v.OrderNumber == orderNumber).ToList();
                        foreach (ProductDefinitionImage pItem in pImages)
                        {
                            dbConnectiond.DeleteObject(pItem);
                        }
                        dbConnectiond.SaveChanges();
                    }
                    var dbConnection = Repository.dbConnection;
                    ProductDefinitionImage pImage = new ProductDefinitionImage();
                    pImage.ProductDefinitionId = product.ProductDefinition.Id;
                    // The stored path is built from the SafeText form of the definition name with
                    // a ".jpg" suffix, so two definitions whose names give the same text share the
                    // same path value.
                    pImage.Path = product.ProductDefinition.Name.SafeText() + ".jpg";
                    pImage.OrderNumber = orderNumber;
                    dbConnection.ProductDefinitionImage.AddObject(pImage);
                    dbConnection.SaveChanges();

                    return product.ProductDefinition.Name;
                }
                catch (Exception ez)
                {
                    ez.Log("SaveProductImage");
                }
            }
            return "";
        }
        /// <summary>
        /// Replaces every image of the definition with one row at order number 1 that points to the
        /// given path. Deleting and then adding are saved separately.
        /// </summary>
        public static void SaveProductImagePath(int pDefinitonId, String path)
        {
            try
            {
                if (Repository.dbConnection.ProductDefinitionImage.Any(v => v.ProductDefinitionId == pDefinitonId))
                {
                    var dbConnectiond = Repository.dbConnection;
                    List<ProductDefinitionImage> pImages = dbConnectiond.ProductDefinitionImage.Where(v => v.ProductDefinitionId == pDefinitonId).ToList();
                    foreach (ProductDefinitionImage pItem in pImages)
                    {
                        dbConnectiond.DeleteObject(pItem);
                    }
                    dbConnectiond.SaveChanges();
                }
                var dbConnection = Repository.dbConnection;
                ProductDefinitionImage pImage = new ProductDefinitionImage();
                pImage.ProductDefinitionId = pDefinitonId;
                pImage.Path = path;
                pImage.OrderNumber = 1;
                dbConnection.ProductDefinitionImage.AddObject(pImage);
                dbConnection.SaveChanges();
            }
            catch (Exception ez)
            {
                ez.Log("SaveProductImagePath");
            }
        }

        /// <summary>
        /// Returns the first Product with this barcode, or null when none matches. The Any check
        /// and the fetch are two separate queries.
        /// </summary>
        public static Product getProductByBarcode(String barcode)
        {
            if (Repository.dbConnection.Product.Any(v => v.Barcode == barcode))
                return Repository.dbConnection.Product.Where(v => v.Barcode == barcode).FirstOrDefault();
            else return null;
        }

        /// <summary>
        /// Returns the definition name for the barcode, or "" when no Product matches. The lookup
        /// is run once for the test and again to read the name.
        /// </summary>
        public static String getProductNameByBarcode(String barcode)
        {
            return getProductByBarcode(barcode) != null ? getProductByBarcode(barcode).ProductDefinition.Name : "";
        }
    }
}
