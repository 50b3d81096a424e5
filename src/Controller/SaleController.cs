/*
 * Records a checkout as a sale, with its delivery and invoice address rows, one detail row per
 * basket item, stock decrements and a payment row. It also lists sales by payment and fulfilment
 * state, loads one sale for display, advances per-item fulfilment or cancellation flags, and
 * cancels single items. SaveOrder must save the addresses first and the sale before the details
 * and payment, because each later row needs an ID generated by an earlier save. UpdateSaleStatus
 * sets the fulfilment flags (StockOk, BillOk, CargoOk) and the cancellation flags (CargoCancel,
 * BillCancel, StockCancel) in sequence, and GetOrderList and setOrderStatus read the same flag
 * combinations to classify sales. Errors go to Extension.Log; some methods then rethrow a generic
 * message and others swallow the error.
 */
using E_Commerce.Data;
using E_CommerceLib.Helper;
using E_CommerceLib.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace E_CommerceLib.Controller
{
    /// <summary>
    /// Inherits MainSaleModel so that setOrderStatus can write IsValid, PerOrderStatus and
    /// PerCancelledOrderStatus on this instance, which GetOrderInformation then copies into
    /// OrderInformation.
    /// </summary>
    public class SaleController : MainSaleModel
    {
        /// <summary>
        /// Filled by GetOrderInformation with a fresh model on each call, so a second call replaces
        /// the previous result.
        /// </summary>
        public MainSaleModel OrderInformation { get; set; }
        /// <summary>
        /// Sipariş Kaydı
        /// </summary>
        public static void SaveOrder(MainSaleModel saleModel)
        {
            try
            {
                E_Commerce_Data_Entities context = Repository.dbConnection;
                // Both address saves run before the sale is built because they write the generated
                // address IDs back into saleModel, and the sale's SaleDeliveryId and SaleInvoiceId
                // read those IDs below.
                SaveSaleDeliveryAddress(saleModel);
                SaveSaleInvoiceAddress(saleModel);
                Sale newSale = new Sale();
                newSale.ContactId = saleModel.Contact.UserId;
                newSale.BasketId = saleModel.Basket.BasketId;
                // The sale amount is the sum of the basket items' Amount values. SaveSalePayment
                // sums the same values for non-transfer payments, so a card order is stored fully
                // paid; for example, items of 40 and 60 give 100 for both the sale and the
                // payment.
                newSale.Amount = saleModel.BasketList.Sum(v => v.Amount);
                // PaymetType is a char (GetOrderInformation fills it with char.Parse), so ToString
                // gives a one-character code such as "H".
                newSale.PaymentType = saleModel.PaymetType.ToString();
                newSale.SaleDeliveryId = saleModel.SaleDeliveryAddress.AddressID;
                newSale.SaleInvoiceId = saleModel.SaleInvoiceAddress.AddressID;
                newSale.CreatedDate = DateTime.Now;
                newSale.IsValid = true;
                context.Sale.AddObject(newSale);
                // Saving here makes the generated sale Id available; SaveSaleDetail and
                // SaveSalePayment need that Id, so they must stay after this call.
                context.SaveChanges();
                saleModel.SaleId = newSale.Id;
                SaveSaleDetail(saleModel);
                SaveSalePayment(saleModel);
                // For payment type "H", the new sale Id is put in the web session under "SaleId".
                // Outside a web request HttpContext.Current is null, so this line throws and the
                // catch below turns that into the generic error.
                if (newSale.PaymentType != null && newSale.PaymentType == "H")
                {
                    HttpContext.Current.Session["SaleId"] = newSale.Id;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one the helper methods have already logged and rethrown,
                // is logged again under this label and replaced by a generic exception, so callers
                // lose the original type and message. Rows saved by earlier steps stay in the
                // database.
                Extension.Log(ex, "SaveTransferOrder");
                throw new Exception("İşlem Sırasında Beklenmedik Bir Hata İle Karşılaşıldı");
            }
        }
        /// <summary>
        ///  Satış Teslimat Adresi Kaydedilir
        /// </summary>
        /// <param name="saleModel"></param>
        public static void SaveSaleDeliveryAddress(MainSaleModel saleModel)
        {
            try
            {
                // Writes one SaleDelivery row from saleModel.SaleDeliveryAddress and stores the
                // generated Id back into that model, where SaveOrder reads it as the sale's
                // SaleDeliveryId.
                E_Commerce_Data_Entities context = Repository.dbConnection;
                SaleDelivery saleDelivery = new SaleDelivery();
                saleDelivery.Name = saleModel.SaleDeliveryAddress.AddressName;
                saleDelivery.Address = saleModel.SaleDeliveryAddress.Address;
                // Country is fixed to Id 1 for every delivery row; only the city, town and post
                // code come from the model.
                saleDelivery.CountryId = 1;
                saleDelivery.CityId = saleModel.SaleDeliveryAddress.CityID;
                saleDelivery.TownId = saleModel.SaleDeliveryAddress.TownID;
                saleDelivery.PostCode = saleModel.SaleDeliveryAddress.PostCode;
                context.SaleDelivery.AddObject(saleDelivery);
                context.SaveChanges();
                saleModel.SaleDeliveryAddress.AddressID = saleDelivery.Id;
            }
            catch (Exception ex)
            {
                // On failure the model's address ID is reset to 0 before the generic exception is
                // thrown.
                saleModel.SaleDeliveryAddress.AddressID = 0;
                Extension.Log(ex, "SaveSaleDeliveryAddress");
                throw new Exception("Teslimat Adresi Kaydı Esnasında Beklenmedik Bir Hata İle Karşılaşıldı");
            }
        }
        /// <summary>
        /// Satış Fatura Adresi Kaydı
        /// </summary>
        /// <param name="saleModel"></param>
        public static void SaveSaleInvoiceAddress(MainSaleModel saleModel)
        {
            try
            {
                // Writes one SaleInvoiceAddress row. It uses a separate invoice address only when
                // one was supplied with non-null Address text; otherwise it copies the delivery
                // address fields.
                E_Commerce_Data_Entities context = Repository.dbConnection;
                SaleInvoiceAddress saleInvoice = new SaleInvoiceAddress();
                if (saleModel.SaleInvoiceAddress != null && saleModel.SaleInvoiceAddress.Address != null)
                {
                    saleInvoice.Name = saleModel.SaleInvoiceAddress.AddressName;
                    saleInvoice.Address = saleModel.SaleInvoiceAddress.Address;
                    saleInvoice.CountryId = 1;
                    saleInvoice.CityId = saleModel.SaleInvoiceAddress.CityID;
                    saleInvoice.TownId = saleModel.SaleInvoiceAddress.TownID;
                    saleInvoice.PostCode = saleModel.SaleInvoiceAddress.PostCode;
                    context.SaleInvoiceAddress.AddObject(saleInvoice);
                    context.SaveChanges();
                    saleModel.SaleInvoiceAddress.AddressID = saleInvoice.Id;
                }
                else
                {
                    // In the fallback the invoice row duplicates the delivery address, so every
                    // sale gets its own invoice row even when the customer gave no invoice
                    // address.
                    saleInvoice.Name = saleModel.SaleDeliveryAddress.AddressName;
                    saleInvoice.Address = saleModel.SaleDeliveryAddress.Address;
                    saleInvoice.CountryId = 1;
                    saleInvoice.CityId = saleModel.SaleDeliveryAddress.CityID;
                    saleInvoice.TownId = saleModel.SaleDeliveryAddress.TownID;
                    saleInvoice.PostCode = saleModel.SaleDeliveryAddress.PostCode;
                    context.SaleInvoiceAddress.AddObject(saleInvoice);
                    context.SaveChanges();
                    // The model's invoice address is replaced with a new object that carries only
                    // the generated ID, since the original may be null; its other fields stay at
                    // their defaults.
                    saleModel.SaleInvoiceAddress = new SaleInvoiceAddressModel();
                    saleModel.SaleInvoiceAddress.AddressID = saleInvoice.Id;
                }
            }
            catch (Exception ex)
            {
                saleModel.SaleInvoiceAddress.AddressID = 0;
                Extension.Log(ex, "SaveSaleInvoiceAddress");
                throw new Exception("Fatura Adresi Kaydı Esnasında Beklenmedik Bir Hata İle Karşılaşıldı");
            }
        }
        /// <summary>
        /// Sipariş Detay Kaydı
        /// </summary>
        /// <param name="saleModel"></param>
        public static void SaveSaleDetail(MainSaleModel saleModel)
        {
            try
            {
                // Adds one SaleDetail per basket item, each starting with every fulfilment and
                // cancellation flag false and IsValid true, which is the state GetOrderList code 1
                // and UpdateSaleStatus code 1 look for. Stock is reduced as each item is added,
                // and SaveChanges is called once after the loop.
                E_Commerce_Data_Entities context = Repository.dbConnection;
                foreach (MainBasketModel item in saleModel.BasketList)
                {
                    SaleDetail newSaleDetail = new SaleDetail();
                    newSaleDetail.ProductId = item.Product.ProductId;
                    // SaleId must already hold the saved sale's Id, so this method only works
                    // after SaveOrder has saved the sale.
                    newSaleDetail.SaleId = saleModel.SaleId;
                    // Price comes from the product model at order time; for example, price 25.50
                    // with quantity 3 gives a line Amount of 76.50. UpdateSaleAmount later sums
                    // these line amounts rather than the basket amounts.
                    newSaleDetail.Price = item.Product.ProductPrice;
                    newSaleDetail.Quantity = item.Quantity;
                    newSaleDetail.Amount = item.Product.ProductPrice * item.Quantity;
                    newSaleDetail.StockOk = false;
                    newSaleDetail.BillOk = false;
                    newSaleDetail.CargoOk = false;
                    newSaleDetail.CargoCancel = false;
                    newSaleDetail.BillCancel = false;
                    newSaleDetail.StockCancel = false;
                    newSaleDetail.IsValid = true;
                    context.SaleDetail.AddObject(newSaleDetail);
                    // SetStock logs its own errors without rethrowing, so a failed stock update
                    // does not stop the order.
                    SetStock(newSaleDetail.ProductId, item.Quantity);
                }
                context.SaveChanges();
            }
            catch (Exception ex)
            {
                Extension.Log(ex, "SaveSaleDetail");
                throw new Exception("Satış Detayları Kaydı Esnasında Bir Hata İle Karşılaşıldı");
            }
        }
        /// <summary>
        /// Subtracts the ordered quantity from both the product's Stock and its ProductDefinition's
        /// Amount, saving each change separately; for example, Stock 10 and amount 3 leave 7.
        /// Neither value is checked against going below zero, and any exception, including one from
        /// a product id with no row, is only logged.
        /// </summary>
        public static void SetStock(int productId, int amount) {
            try
            {
                var context = Repository.dbConnection;
                var product = context.Product.Where(v => v.Id==productId).FirstOrDefault();
                product.Stock = product.Stock - amount;
                context.SaveChanges();

                var context2 = Repository.dbConnection;
                // The definition row is found through the ProductDefinitoinId of the product
                // loaded above, so that lookup must succeed first.
                var productDefinition = context2.ProductDefinition.Where(p => p.Id == product.ProductDefinitoinId).FirstOrDefault();
                productDefinition.Amount = productDefinition.Amount - amount;
                context2.SaveChanges();
            }
            catch (Exception ex)
            {
                Extension.Log(ex, "SetStock");
            }
        }

        /// <summary>
        /// Satış Ödeme Kaydı
        /// </summary>
        /// <param name="saleModel"></param>
        public static void SaveSalePayment(MainSaleModel saleModel)
        {
            try
            {
                // Writes one SalePayment row for the already saved sale.
                E_Commerce_Data_Entities context = Repository.dbConnection;
                SalePayment salePayment = new SalePayment();
                salePayment.SaleId = saleModel.SaleId;
                // Transfer orders ("H") are recorded with a payment of 0, so GetOrderList code 9
                // lists them as underpaid until later payments bring the sum up to the sale
                // amount.
                if (saleModel.PaymetType.ToString() == "H")
                    salePayment.Amount = 0;
                else
                    salePayment.Amount = saleModel.BasketList.Sum(v => v.Amount);
                // Card fields are copied only when a payment model is present; otherwise those
                // columns stay unset.
                if (saleModel.PaymentModel != null)
                {
                    salePayment.CardOwnerName = saleModel.PaymentModel.CardOwnerName;
                    // The card number keeps only its last four characters and the CVV is fully
                    // masked (keepLast 0); see MaskDigits for the results.
                    salePayment.CreditCardNo = MaskDigits(saleModel.PaymentModel.CreditCardNo, 4);
                    salePayment.Cvv = MaskDigits(saleModel.PaymentModel.Cvv, 0);
                    salePayment.ExpireDate = saleModel.PaymentModel.ExpireDate;
                    salePayment.Hostlogkey = saleModel.PaymentModel.HostLogKey;
                    salePayment.AuthCode = saleModel.PaymentModel.AuthCode;
                }
                // Payments written here are never marked as refunds.
                salePayment.IsRefund = false;
                context.SalePayment.AddObject(salePayment);
                context.SaveChanges();
            }
            catch (Exception ex)
            {
                Extension.Log(ex, "SaveSalePayment");
                throw new Exception("Ödeme Kaydı Esnasında Bir Hata İle Karşılaşıldı");
            }
        }
        /// <summary>
        /// Kart Bilgisi Son Haneler Dışında Maskelenir
        /// </summary>
        private static string MaskDigits(string value, int keepLast)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(value))
                return value;
            // When the value is no longer than keepLast, every character is starred; for example,
            // "12" with keepLast 4 gives "**".
            if (value.Length <= keepLast)
                return new string('*', value.Length);
            // Otherwise stars replace all but the last keepLast characters. A 16-digit number with
            // keepLast 4 gives twelve stars followed by its last four digits, and "123" with
            // keepLast 0 gives "***".
            return new string('*', value.Length - keepLast) + value.Substring(value.Length - keepLast);
        }
        /// <summary>
        /// Siparişler Getirilir
        /// </summary>
        /// <param name="orderStatus"></param>
        /// <returns></returns>
        public static List<OrderListingData> GetOrderList(int orderStatus)
        {
            // Returns sales as listing rows filtered by an orderStatus code. Codes 9 and 10
            // compare the sale amount with the sum of its payments. Every other code first keeps
            // only sales whose payments sum exactly to the amount, then filters by detail flags;
            // only codes 1 to 8 add newest-first ordering.
            List<OrderListingData> returnValue = new List<OrderListingData>();
            IQueryable<Sale> q = null;
            if (orderStatus == 9 || orderStatus == 10)
            {
                if (orderStatus == 9)
                {
                    // Code 9 lists sales with no payment yet, or paid less than the amount; for
                    // example, amount 100 with payments of 60 is listed here.
                    q = (from ng in Repository.dbConnection.Sale
                         where (!ng.SalePayment.Any() || ng.Amount > ng.SalePayment.Sum(sp => sp.Amount))
                         select ng);
                }
                else if (orderStatus == 10)
                {
                    // Code 10 lists sales paid more than the amount, such as amount 40 with
                    // payments totalling 100, which happens after CancelProductItem lowers the
                    // amount of a paid sale.
                    q = (from ng in Repository.dbConnection.Sale
                         where (ng.SalePayment.Any() && ng.Amount < ng.SalePayment.Sum(sp => sp.Amount))
                         select ng);
                }
            }
            else
            {
                // This keeps fully paid sales only: at least one payment, with the payments
                // summing exactly to the sale amount. A code other than 1 to 10 returns this whole
                // set unordered.
                q = (from ng in Repository.dbConnection.Sale
                     where ng.SalePayment.Any()
                     select ng);

                q = (from ng in q
                     where (ng.Amount == ng.SalePayment.Sum(sp => sp.Amount))
                     select ng);

                if (orderStatus == 1)
                {
                    // Codes 1 to 4 match valid sales with at least one detail at that fulfilment
                    // stage: 1 has none of stock, bill or cargo done, 2 has stock only, 3 has
                    // stock and bill, and 4 has all three. Because the test uses Any, a sale whose
                    // details sit at several stages appears under several codes.
                    q = (from ng in q
                         where ng.SaleDetail.Any(sd => !sd.StockOk && !sd.BillOk && !sd.CargoOk && ng.IsValid)
                         select ng).OrderByDescending(v => v.CreatedDate);
                }
                else if (orderStatus == 2)
                {
                    q = (from ng in q
                         where ng.SaleDetail.Any(sd => sd.StockOk && !sd.BillOk && !sd.CargoOk && ng.IsValid)
                         select ng).OrderByDescending(v => v.CreatedDate);
                }
                else if (orderStatus == 3)
                {
                    q = (from ng in q
                         where ng.SaleDetail.Any(sd => sd.StockOk && sd.BillOk && !sd.CargoOk && ng.IsValid)
                         select ng).OrderByDescending(v => v.CreatedDate);
                }
                else if (orderStatus == 4)
                {
                    q = (from ng in q
                         where ng.SaleDetail.Any(sd => sd.StockOk && sd.BillOk && sd.CargoOk && ng.IsValid)
                         select ng).OrderByDescending(v => v.CreatedDate);
                }
                else if (orderStatus == 5)
                {
                    // Codes 5 to 8 match invalid sales by the cancellation stage of some detail: 5
                    // has all three cancel flags set, 6 has cargo and bill, 7 has cargo only, and
                    // 8 has none. A sale keeps IsValid true until CancelProductItem cancels its
                    // last valid detail, so partly cancelled sales appear only under codes 1 to 4.
                    q = (from ng in q
                         where ng.SaleDetail.Any(sd => sd.StockCancel && sd.BillCancel && sd.CargoCancel && !ng.IsValid)
                         select ng).OrderByDescending(v => v.CreatedDate);
                }
                else if (orderStatus == 6)
                {
                    q = (from ng in q
                         where ng.SaleDetail.Any(sd => !sd.StockCancel && sd.BillCancel && sd.CargoCancel && !ng.IsValid)
                         select ng).OrderByDescending(v => v.CreatedDate);
                }
                else if (orderStatus == 7)
                {
                    q = (from ng in q
                         where ng.SaleDetail.Any(sd => !sd.StockCancel && !sd.BillCancel && sd.CargoCancel && !ng.IsValid)
                         select ng).OrderByDescending(v => v.CreatedDate);
                }
                else if (orderStatus == 8)
                {
                    q = (from ng in q
                         where ng.SaleDetail.Any(sd => !sd.StockCancel && !sd.BillCancel && !sd.CargoCancel && !ng.IsValid)
                         select ng).OrderByDescending(v => v.CreatedDate);
                }
            }
            if (q != null)
            {
                returnValue = (from ng in q 
                               select new OrderListingData 
                               { 
                                   SaleId = ng.Id, 
                                   ContactName = ng.Contact.Name + " " + ng.Contact.Surname, 
                                   ContactEmail = ng.Contact.Email, 
                                   Amount = ng.Amount, 
                                   PaymentAmount = (ng.SalePayment.Any() ? ng.SalePayment.Sum(sp => sp.Amount) : 0), 
                                   CreatedDate = ng.CreatedDate, 
                                   PaymentType = (ng.PaymentType == "H" ? "Havale" : "Kredi Kartı")
                               }).ToList();
            }
            return returnValue;
        }
        /// <summary>
        /// Sale'e Ait Sipariş Bilgileri Getiriir
        /// </summary>
        /// <param name="saleId"></param>
        public void GetOrderInformation(int saleId)
        {
            // Builds a display model for one sale: contact, amounts, addresses, the still-valid
            // and the cancelled items, and the fulfilment and cancellation statuses. The nested
            // Contact, PaymentModel, address models and lists are written without being created
            // here, so this relies on the new MainSaleModel already holding them.
            this.OrderInformation = new MainSaleModel();
            MainProductDefinitionModel productDefinition = null;
            MainProductDefinitionModel cancelProductDefinition = null;
            // The sale is assumed to exist; no null check follows.
            Sale saleModel = MainSaleModel.GetSaleById(saleId);
            this.OrderInformation.SaleId = saleId;
            this.OrderInformation.Contact.Name = saleModel.Contact.Name;
            this.OrderInformation.Contact.Surname = saleModel.Contact.Surname;
            this.OrderInformation.Contact.Email = saleModel.Contact.Email;
            this.OrderInformation.Amount = decimal.Round(saleModel.Amount, 2);
            // Payments are summed and rounded to two places, and a sale with no payments shows 0.
            this.OrderInformation.PaymentModel.Amount = decimal.Round(saleModel.SalePayment.Any() ? saleModel.SalePayment.Sum(v => v.Amount) : 0, 2);
            // char.Parse needs the stored PaymentType to be exactly one character, such as "H".
            this.OrderInformation.PaymetType = char.Parse(saleModel.PaymentType);
            // For example, amount 150.00 with 100.00 paid gives a RemainingAmount of 50.00; an
            // overpaid sale gives a negative value.
            this.OrderInformation.RemainingAmount = decimal.Round(((this.OrderInformation.Amount - this.OrderInformation.PaymentModel.Amount)), 2);
            // When the sale has no delivery or invoice address, that display model is left
            // untouched; a missing city or town shows as ID 0 with an empty name.
            if (saleModel.SaleDelivery != null)
            {
                this.OrderInformation.SaleDeliveryAddress.Address = saleModel.SaleDelivery.Address;
                this.OrderInformation.SaleDeliveryAddress.CityID = (saleModel.SaleDelivery.City != null ? saleModel.SaleDelivery.City.Id : 0);
                this.OrderInformation.SaleDeliveryAddress.CityName = (saleModel.SaleDelivery.City != null ? saleModel.SaleDelivery.City.Name : "");
                this.OrderInformation.SaleDeliveryAddress.TownID = (saleModel.SaleDelivery.Town != null ? saleModel.SaleDelivery.Town.Id : 0);
                this.OrderInformation.SaleDeliveryAddress.TownName = (saleModel.SaleDelivery.Town != null ? saleModel.SaleDelivery.Town.Name : "");
                this.OrderInformation.SaleDeliveryAddress.PostCode = saleModel.SaleDelivery.PostCode;
            }
            if (saleModel.SaleInvoiceAddress != null)
            {
                this.OrderInformation.SaleInvoiceAddress.Address = saleModel.SaleInvoiceAddress.Address;
                this.OrderInformation.SaleInvoiceAddress.CityID = (saleModel.SaleInvoiceAddress.City != null ? saleModel.SaleInvoiceAddress.City.Id : 0);
                this.OrderInformation.SaleInvoiceAddress.CityName = (saleModel.SaleInvoiceAddress.City != null ? saleModel.SaleInvoiceAddress.City.Name : "");
                this.OrderInformation.SaleInvoiceAddress.TownID = (saleModel.SaleInvoiceAddress.Town != null ? saleModel.SaleInvoiceAddress.Town.Id : 0);
                this.OrderInformation.SaleInvoiceAddress.TownName = (saleModel.SaleInvoiceAddress.Town != null ? saleModel.SaleInvoiceAddress.Town.Name : "");
                this.OrderInformation.SaleInvoiceAddress.PostCode = saleModel.SaleInvoiceAddress.PostCode;
            }
            //Iptal Edilmeyen Ürünler Getiriliyor
            foreach (SaleDetail saleDetail in saleModel.SaleDetail.Where(v => v.IsValid == true).ToList())
            {
                // The prices shown come from the product definition's current Price and OldPrice
                // (null shown as 0), not from the price stored on the detail at order time.
                productDefinition = new MainProductDefinitionModel();
                productDefinition.MainProductModel.SaleDetailId = saleDetail.Id;
                productDefinition.MainProductModel.ProductId = saleDetail.Product.Id;
                productDefinition.ProductDefinitionName = saleDetail.Product.ProductDefinition.Name;
                productDefinition.ProductDefinitionCode = saleDetail.Product.ProductDefinition.Code;
                productDefinition.MainProductModel.ProductBarcode = saleDetail.Product.Barcode;
                productDefinition.MainProductModel.ProductOldPrice = saleDetail.Product.ProductDefinition.OldPrice == null ? 0 : saleDetail.Product.ProductDefinition.OldPrice.Value;
                productDefinition.MainProductModel.ProductPrice = saleDetail.Product.ProductDefinition.Price;
                this.OrderInformation.ProductList.Add(productDefinition);
            }
            //Iptal Edilen Ürünler Getiriliyor
            foreach (SaleDetail saleDetail in saleModel.SaleDetail.Where(v => v.IsValid == false).ToList())
            {
                // Cancelled items fill CancelProductList in the same way.
                cancelProductDefinition = new MainProductDefinitionModel();
                cancelProductDefinition.MainProductModel.SaleDetailId = saleDetail.Id;
                cancelProductDefinition.MainProductModel.ProductId = saleDetail.Product.Id;
                cancelProductDefinition.ProductDefinitionName = saleDetail.Product.ProductDefinition.Name;
                cancelProductDefinition.ProductDefinitionCode = saleDetail.Product.ProductDefinition.Code;
                cancelProductDefinition.MainProductModel.ProductBarcode = saleDetail.Product.Barcode;
                cancelProductDefinition.MainProductModel.ProductOldPrice = saleDetail.Product.ProductDefinition.OldPrice == null ? 0 : saleDetail.Product.ProductDefinition.OldPrice.Value;
                cancelProductDefinition.MainProductModel.ProductPrice = saleDetail.Product.ProductDefinition.Price;
                this.OrderInformation.CancelProductList.Add(cancelProductDefinition);
            }
            // Statuses are computed onto this controller instance, which inherits those fields,
            // and are then copied onto OrderInformation.
            setOrderStatus(saleModel);
            this.OrderInformation.PerOrderStatus = this.PerOrderStatus;
            this.OrderInformation.PerCancelledOrderStatus = this.PerCancelledOrderStatus;
        }
        /// <summary>
        /// Satış Detayından Satış Durumu Tespit Edilir
        /// </summary>
        /// <param name="sale"></param>
        public void setOrderStatus(Sale sale)
        {
            // Derives one fulfilment status from the valid details and one cancellation status
            // from the invalid ones; each is set only when every detail in that group is at the
            // same stage. With mixed stages, such as one valid detail stock-ready and another not,
            // no branch matches and the previous value stays.
            if (sale.SaleDetail.Any(s => s.IsValid == true))
            {
                // When a sale has both valid and cancelled details, the block below leaves IsValid
                // false.
                base.IsValid = true;
                if (sale.SaleDetail.Where(sd => sd.IsValid).All(sd => !sd.StockOk))
                    PerOrderStatus = E_CommerceLib.Enum.Enum.OrderStatus.StockPending;
                else if (sale.SaleDetail.Where(sd => sd.IsValid).All(sd => (sd.StockOk && !sd.BillOk)))
                    PerOrderStatus = E_CommerceLib.Enum.Enum.OrderStatus.BillPending;
                else if (sale.SaleDetail.Where(sd => sd.IsValid).All(sd => (sd.StockOk && sd.BillOk && !sd.CargoOk)))
                    PerOrderStatus = E_CommerceLib.Enum.Enum.OrderStatus.CargoPending;
                else if (sale.SaleDetail.Where(sd => sd.IsValid).All(sd => (sd.StockOk && sd.BillOk && sd.CargoOk)))
                    PerOrderStatus = E_CommerceLib.Enum.Enum.OrderStatus.SaleCompleted;
            }
            if (sale.SaleDetail.Any(s => s.IsValid == false))
            {
                base.IsValid = false;
                // Cancellation stages run cargo first, then bill, then stock, which is the order
                // in which UpdateSaleStatus sets the cancel flags.
                if (sale.SaleDetail.Where(v => v.IsValid == false).All(sd => !sd.CargoCancel))
                    PerCancelledOrderStatus = E_CommerceLib.Enum.Enum.OrderStatus.CargoCancelPending;
                else if (sale.SaleDetail.Where(s => s.IsValid == false).All(sd => (sd.CargoCancel && !sd.BillCancel)))
                    PerCancelledOrderStatus = E_CommerceLib.Enum.Enum.OrderStatus.BillCancelPending;
                else if (sale.SaleDetail.Where(s => s.IsValid == false).All(sd => (sd.CargoCancel && sd.BillCancel && !sd.StockCancel)))
                    PerCancelledOrderStatus = E_CommerceLib.Enum.Enum.OrderStatus.StockCancelPending;
                else if (sale.SaleDetail.Where(s => s.IsValid == false).All(sd => (sd.CargoCancel && sd.BillCancel && sd.StockCancel)))
                    PerCancelledOrderStatus = E_CommerceLib.Enum.Enum.OrderStatus.CancelCompleted;
            }
        }
        /// <summary>
        /// Satışı Ait Ürün Temin Durumu Değişikligi Kaydedilir
        /// </summary>
        /// <param name="saleIds"></param>
        /// <param name="orderStatus"></param>
        public void UpdateSaleStatus(string saleIds, int orderStatus)
        {
            //1:Stok Temin Ederildi, 2:Fatura Kesildi, 3:Kargo Sevk Edildi, 4:Kargoya Teslim, 5:Çikis Stok Temin Ederildi, 6:Çikis Fatura Kesildi
            //7:Çikis Kargo Sevk Edildi, 8:Çikis Kargodan Teslim
            try
            {
                // saleIds is a dash-separated list; for example, "12-15-20" updates three sales. A
                // non-numeric part makes int.Parse throw, and the error is only logged, so
                // SaveChanges is not reached in that call.
                string[] ids = saleIds.Split('-');
                E_Commerce_Data_Entities context = Repository.dbConnection;
                Sale saleModel = null;
                // Each code advances only the details already at the previous stage: 1 sets
                // StockOk on untouched valid details, 2 sets BillOk after stock, and 3 sets
                // CargoOk after bill. Codes 4 and 8, or any other value, match no branch and
                // change nothing.
                if (orderStatus == 1)
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Sales are loaded through the same context so that the single SaveChanges
                        // at the end writes all the flag changes.
                        saleModel = MainSaleModel.GetSaleById(int.Parse(ids[i]), context);
                        foreach (SaleDetail saleDetail in saleModel.SaleDetail.Where(v => v.StockOk == false && v.BillOk == false && v.CargoOk == false && v.IsValid == true).ToList())
                        {
                            saleDetail.StockOk = true;
                        }
                    }
                }
                else if (orderStatus == 2)
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        saleModel = MainSaleModel.GetSaleById(int.Parse(ids[i]), context);
                        foreach (SaleDetail saleDetail in saleModel.SaleDetail.Where(v => v.StockOk == true && v.BillOk == false && v.CargoOk == false && v.IsValid == true).ToList())
                        {
                            saleDetail.BillOk = true;
                        }
                    }
                }
                else if (orderStatus == 3)
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        saleModel = MainSaleModel.GetSaleById(int.Parse(ids[i]), context);
                        foreach (SaleDetail saleDetail in saleModel.SaleDetail.Where(v => v.StockOk == true && v.BillOk == true && v.CargoOk == false && v.IsValid == true).ToList())
                        {
                            saleDetail.CargoOk = true;
                        }
                    }
                }
                else if (orderStatus == 7)
                {
                    // Cancelled details move through code 7 (cargo cancel), then 6 (bill cancel,
                    // which needs cargo cancel), then 5 (stock cancel, which needs both), the
                    // reverse of the codes' numeric order.
                    for (int i = 0; i < ids.Length; i++)
                    {
                        saleModel = MainSaleModel.GetSaleById(int.Parse(ids[i]), context);
                        foreach (SaleDetail saleDetail in saleModel.SaleDetail.Where(v => v.StockCancel == false && v.BillCancel == false && v.CargoCancel == false && v.IsValid == false).ToList())
                        {
                            saleDetail.CargoCancel = true;
                        }
                    }
                }
                else if (orderStatus == 6)
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        saleModel = MainSaleModel.GetSaleById(int.Parse(ids[i]), context);
                        foreach (SaleDetail saleDetail in saleModel.SaleDetail.Where(v => v.StockCancel == false && v.BillCancel == false && v.CargoCancel == true && v.IsValid == false).ToList())
                        {
                            saleDetail.BillCancel = true;
                        }
                    }
                }
                else if (orderStatus == 5)
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        saleModel = MainSaleModel.GetSaleById(int.Parse(ids[i]), context);
                        foreach (SaleDetail saleDetail in saleModel.SaleDetail.Where(v => v.StockCancel == false && v.BillCancel == true && v.CargoCancel == true && v.IsValid == false).ToList())
                        {
                            saleDetail.StockCancel = true;
                        }
                    }
                }
                // One save covers all the listed sales.
                context.SaveChanges();
            }
            catch (Exception ex)
            {
                Extension.Log(ex, "UpdateSaleStatus");
            }
        }
        /// <summary>
        /// Sipariş Ürün İptali Yapılır
        /// </summary>
        /// <param name="saleDetailId"></param>
        public void CancelProductItem(int saleDetailId, int saleId)
        {
            try
            {
                // Marks one detail cancelled, marks the whole sale invalid when no valid detail
                // remains, and recomputes the sale amount. Stock counts are not changed here, and
                // errors are only logged.
                E_Commerce_Data_Entities context = Repository.dbConnection;
                SaleDetail saleDetail = MainSaleModel.GetSaleDetail(saleDetailId, context);
                saleDetail.IsValid = false;
                context.SaveChanges();
                E_Commerce_Data_Entities context2 = Repository.dbConnection;
                // saleId is used as given; it is not checked against the detail's own sale.
                Sale saleModel = MainSaleModel.GetSaleById(saleId, context2);
                // Only cancelling the last remaining valid item turns the sale's IsValid false,
                // which moves it from GetOrderList codes 1 to 4 to codes 5 to 8.
                if (saleModel.SaleDetail.Where(v => v.IsValid == true).Count() == 0)
                {
                    saleModel.IsValid = false;
                    context2.SaveChanges();
                }
                // This runs even when the sale stays valid, so every cancellation lowers the
                // amount.
                UpdateSaleAmount(saleModel.Id);
            }
            catch (Exception ex)
            {
                Extension.Log(ex, "CancelProductItem");
            }
        }
        /// <summary>
        /// Satış Tutarı Guncellenir
        /// </summary>
        /// <param name="saleId"></param>
        public void UpdateSaleAmount(int saleId)
        {
            // A new context instance reloads the sale, so the amount is computed from the saved
            // IsValid values. For example, details of 40 and 60 give 40 after the 60 one is
            // cancelled, and with none valid the amount becomes 0. If payments totalled 100,
            // GetOrderList then lists the sale under code 10.
            E_Commerce_Data_Entities context = new E_Commerce_Data_Entities();
            Sale saleModel = MainSaleModel.GetSaleById(saleId, context);
            saleModel.Amount = saleModel.SaleDetail.Any(sd => sd.IsValid == true) ? saleModel.SaleDetail.Where(sd => sd.IsValid == true).Sum(sd => sd.Amount) : 0;
            context.SaveChanges();
        }
    }
}
