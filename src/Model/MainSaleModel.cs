/*
 * Gathers one order in memory: the buyer, the basket and its lines, the amounts, the payment, the
 * delivery and invoice addresses, a validity flag and order statuses, plus lists of product
 * definitions to sell or cancel. The constructor gives every object and list member a new empty
 * instance, so callers can set nested values without null checks. Static helpers load a Sale or
 * SaleDetail row through Entity Framework, using either the shared Repository.dbConnection context
 * or a context the caller passes in.
 */
using E_Commerce.Data;
using E_CommerceLib.Enum;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;

namespace E_CommerceLib.Model
{
    public class MainSaleModel
    {
        /// <summary>
        /// Public fields rather than properties, so callers can replace the lists as well as fill
        /// them; both start empty.
        /// </summary>
        public List<MainProductDefinitionModel> ProductList;
        public List<MainProductDefinitionModel> CancelProductList;
        private int saleId;
        private Controller.UserController contact;
        private MainBasketModel basket;
        private List<MainBasketModel> basketList;
        /// <summary>
        /// Both amounts start at 0 and are set only from outside this class; nothing here keeps
        /// them in step with the basket.
        /// </summary>
        private decimal amount;
        private decimal remainingAmount;
        private char paymentType;
        private MainPaymentModel paymentModel;
        private SaleDeliveryAddressModel saleDeliveryAddress;
        private SaleInvoiceAddressModel saleInvoiceAddress;
        /// <summary>
        /// Starts false until a caller sets IsValid.
        /// </summary>
        private bool isValid;
        private Enum.Enum.OrderStatus perOrderStatus;
        private Enum.Enum.OrderStatus perCancelledOrderStatus;
        /// <summary>
        /// Fills every reference member so a new sale never has null nested models or lists.
        /// </summary>
        public MainSaleModel(): base()
        {
            Basket = new MainBasketModel();
            BasketList = new List<MainBasketModel>();
            SaleDeliveryAddress = new SaleDeliveryAddressModel();
            SaleInvoiceAddress = new SaleInvoiceAddressModel();
            Contact = new Controller.UserController();
            PaymentModel = new MainPaymentModel();
            ProductList = new List<MainProductDefinitionModel>();
            CancelProductList = new List<MainProductDefinitionModel>();
        }


        public virtual int SaleId
        {
            get { return saleId; }
            set { saleId = value; }
        }

        public virtual E_CommerceLib.Controller.UserController Contact
        {
            get { return contact; }
            set { contact = value; }
        }
        public virtual MainBasketModel Basket
        {
            get { return basket; }
            set { basket = value; }
        }
        public List<MainBasketModel> BasketList
        {
            get { return basketList; }
            set { basketList = value; }
        }
        public virtual decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        public virtual decimal RemainingAmount
        {
            get { return remainingAmount; }
            set { remainingAmount = value; }
        }

        public virtual Char PaymetType
        {
            get { return paymentType; }
            set { paymentType = value; }
        }

        public virtual MainPaymentModel PaymentModel
        {
            get { return paymentModel; }
            set { paymentModel = value; }
        }

        public virtual SaleDeliveryAddressModel SaleDeliveryAddress
        {
            get { return saleDeliveryAddress; }
            set { saleDeliveryAddress = value; }
        }
        public virtual SaleInvoiceAddressModel SaleInvoiceAddress
        {
            get { return saleInvoiceAddress; }
            set { saleInvoiceAddress = value; }
        }

        public virtual bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }
        
        /// <summary>
        /// Queries through the shared Repository.dbConnection context, so the returned entity is
        /// tracked there; returns null when no sale has the given Id.
        /// </summary>
        public static Sale GetSaleById(int Id)
        {
            return E_Commerce.Data.Repository.dbConnection.Sale.Where(v => v.Id == Id).FirstOrDefault();
        }
        /// <summary>
        /// Use this overload when the sale must be tracked by the caller's context, so it can be
        /// changed and saved with that context; returns null when not found.
        /// </summary>
        public static Sale GetSaleById(int Id, E_Commerce_Data_Entities dbConnection)
        {

            return dbConnection.Sale.Where(v => v.Id == Id).FirstOrDefault();
        }

        public static SaleDetail GetSaleDetail(int Id, E_Commerce.Data.E_Commerce_Data_Entities dbConnection)
        {
            // Matches the SaleDetail's own Id, not a sale Id; returns null when no row matches.
            return dbConnection.SaleDetail.Where(sd => sd.Id == Id).FirstOrDefault();
        }

        /// <summary>
        /// Holds the enum's default value until set, since the constructor does not assign either
        /// status.
        /// </summary>
        public Enum.Enum.OrderStatus PerOrderStatus
        {
            get { return perOrderStatus; }
            set { perOrderStatus = value; }
        }

        public Enum.Enum.OrderStatus PerCancelledOrderStatus
        {
            get { return perCancelledOrderStatus; }
            set { perCancelledOrderStatus = value; }
        }
    }
}
