/*
 * Holds the product fields used by callers, and offers static queries over the Product set of
 * Repository.dbConnection to list products by definition id and to check stock.
 */
using System.Linq;
using E_Commerce.Data;

namespace E_CommerceLib.Model
{
    public class MainProductModel
    {
        #region "Definitions"
        public virtual int ProductId { get; set; }
        public virtual string ProductBarcode { get; set; }
        public virtual decimal ProductOldPrice { get; set; }
        public virtual decimal ProductPrice { get; set; }
        public virtual ProductSpeciality ProductSpeciality { get; set; }
        public virtual ProductColor ProductColor { get; set; }
        public virtual int Stock { get; set; }
        public virtual bool IsValid { get; set; }
        public virtual int ProductStatus { get; set; }
        public virtual int SaleDetailId { get; set; }//satışa aktarılmış mı ?
        #endregion
        #region "Methods"
        public static IQueryable<Product> GetProductsByProductDefinitonId(int id)
        {
            // The result is a deferred IQueryable, so the query runs only when the caller
            // enumerates it.
            return  (from p in Repository.dbConnection.Product where p.ProductDefinitoinId == id select p);
        }
        public static bool ProductAvailable(int id, int stock)
        {
            // Returns true when the product exists and its Stock covers the requested amount. With
            // a Stock of 5, asking for 5 returns true and asking for 6 returns false.
            return (from p in Repository.dbConnection.Product where p.Id == id && p.Stock >= stock select p).Any();
        }
        public static bool ProductAvaliableByBarcode(string barcode,int stock)
        {
            // Makes the same stock check keyed by barcode. It is true if any row with that barcode
            // has enough stock.
            return (from p in Repository.dbConnection.Product where p.Barcode == barcode && p.Stock>=stock select p).Any();
        }
        #endregion
    }
}
