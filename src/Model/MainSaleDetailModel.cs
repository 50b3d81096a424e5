/*
 * Holds one sale line: a product and its quantity, with a done flag and a cancel flag for each of
 * stock, bill and cargo, plus an overall validity flag.
 */
using E_Commerce.Data;

namespace E_CommerceLib.Model
{
    public class MainSaleDetailModel
    {
        #region Public
        public virtual int SaleDetailId { get; set; }
        public virtual int Quantity { get; set; }
        public virtual MainProductModel Product { get; set; }
        public virtual bool StockOk { get; set; }
        public virtual bool BillOk { get; set; }
        public virtual bool CargoOk { get; set; }
        public virtual bool CargoCancel { get; set; }
        public virtual bool BillCancel { get; set; }
        public virtual bool StockCancel { get; set; }
        public virtual bool IsValid { get; set; }
        #endregion
    }
}
