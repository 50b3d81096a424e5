/*
 * Defines the entity classes that the context maps to tables. These cover product definitions with
 * their barcoded products, images and department links, plus departments, contacts and addresses,
 * cities and towns, sales with their lines, payments and addresses, baskets with their lines,
 * exception logs and content types. Relations are plain integer key properties beside navigation
 * properties; where a key's name does not follow EF Core's navigation-plus-Id convention, a
 * ForeignKey attribute joins the two. Classes with navigations have a private constructor taking
 * an ILazyLoader, which EF Core calls when it materializes a row. Each navigation getter passes
 * its backing field to LazyLoader.Load, so related rows are queried on first read and kept in the
 * field afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace E_Commerce.Data
{
    /// <summary>
    /// Groups the sellable Product rows that point to it through ProductDefinitoinId, and carries
    /// its own price, old price, amount and tax rate.
    /// </summary>
    public class ProductDefinition
    {
        private ICollection<Product> _product;
        private ICollection<ProductDefinitionImage> _productDefinitionImage;
        public ProductDefinition() { }
        /// <summary>
        /// EF Core can bind this constructor's ILazyLoader parameter and passes in its loader when
        /// it creates the entity from a query.
        /// </summary>
        private ProductDefinition(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
        private ILazyLoader LazyLoader { get; set; }

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Code { get; set; }
        public virtual string Explanation { get; set; }
        public virtual decimal Price { get; set; }
        public virtual decimal? OldPrice { get; set; }
        public virtual int Amount { get; set; }
        public virtual decimal? TaxRate { get; set; }
        public virtual bool Isvalid { get; set; }
        public virtual ICollection<Product> Product
        {
            // Load queries the related rows into the field only if the navigation is not yet
            // loaded, then returns the field.
            get { return LazyLoader.Load(this, ref _product); }
            set { _product = value; }
        }
        public virtual ICollection<ProductDefinitionImage> ProductDefinitionImage
        {
            get { return LazyLoader.Load(this, ref _productDefinitionImage); }
            set { _productDefinitionImage = value; }
        }

        /// <summary>
        /// Picks the image with the smallest OrderNumber, so with images ordered 3 and 1 the one
        /// with 1 wins. It returns Helper.productImagePath + "/" + that image's Path, or an empty
        /// string when there are no images. Reading it triggers the lazy load of
        /// ProductDefinitionImage.
        /// </summary>
        public string ValidProductMainPath
        {
            get
            {
                var image = ProductDefinitionImage.OrderBy(i => i.OrderNumber).FirstOrDefault();
                return image != null ? E_CommerceLib.Helper.Helper.productImagePath + "/" + image.Path : "";
            }
        }
    }

    /// <summary>
    /// A barcoded, stocked item of a definition, with its own Price, OldPrice and validity flag.
    /// </summary>
    public class Product
    {
        private ProductDefinition _productDefinition;
        public Product() { }
        private Product(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
        private ILazyLoader LazyLoader { get; set; }

        public virtual int Id { get; set; }
        public virtual int ProductDefinitoinId { get; set; }
        public virtual string Barcode { get; set; }
        public virtual decimal Price { get; set; }
        public virtual decimal? OldPrice { get; set; }
        public virtual int Stock { get; set; }
        public virtual bool IsValid { get; set; }
        /// <summary>
        /// The key's name differs from ProductDefinition + "Id", so without this attribute EF Core
        /// would not recognise it as the key for this navigation.
        /// </summary>
        [ForeignKey("ProductDefinitoinId")]
        public virtual ProductDefinition ProductDefinition
        {
            get { return LazyLoader.Load(this, ref _productDefinition); }
            set { _productDefinition = value; }
        }
    }

    /// <summary>
    /// A join row linking one definition to one department; a definition can appear under several
    /// departments through several rows.
    /// </summary>
    public class ProductDefinitionDepartment
    {
        private ProductDefinition _productDefinition;
        private Department _department;
        public ProductDefinitionDepartment() { }
        private ProductDefinitionDepartment(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
        private ILazyLoader LazyLoader { get; set; }

        public virtual int Id { get; set; }
        public virtual int ProductDefinitionId { get; set; }
        public virtual int DepartmentId { get; set; }
        public virtual ProductDefinition ProductDefinition
        {
            get { return LazyLoader.Load(this, ref _productDefinition); }
            set { _productDefinition = value; }
        }
        public virtual Department Department
        {
            get { return LazyLoader.Load(this, ref _department); }
            set { _department = value; }
        }
    }

    public class Department
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        /// <summary>
        /// Null for a top-level department; otherwise it holds the parent department's Id.
        /// </summary>
        public virtual int? ParentDepartmentId { get; set; }
        public virtual int OrderNumber { get; set; }
        public virtual bool IsValid { get; set; }
        public virtual bool IsFake { get; set; }
    }

    /// <summary>
    /// Its ProductDefinitionId ties it to ProductDefinition.ProductDefinitionImage, and its
    /// OrderNumber decides which image ValidProductMainPath returns.
    /// </summary>
    public class ProductDefinitionImage
    {
        public virtual int Id { get; set; }
        public virtual int ProductDefinitionId { get; set; }
        public virtual string Path { get; set; }
        public virtual int OrderNumber { get; set; }
    }

    public class Contact
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Surname { get; set; }
        public virtual string Email { get; set; }
        public virtual string Password { get; set; }
        public virtual string Sex { get; set; }
        public virtual string Phone { get; set; }
        public virtual string MobilePhone { get; set; }
        public virtual string BirthDate { get; set; }
        public virtual bool IsValid { get; set; }
        /// <summary>
        /// A Guid kept beside the integer Id.
        /// </summary>
        public virtual Guid UniqueId { get; set; }
    }

    public class ContactAddress
    {
        public virtual int Id { get; set; }
        public virtual int ContactId { get; set; }
        public virtual int CountryId { get; set; }
        public virtual int CityId { get; set; }
        /// <summary>
        /// Nullable, so an address can name a city without a town, unlike SaleDelivery and
        /// SaleInvoiceAddress, whose TownId is required.
        /// </summary>
        public virtual int? TownId { get; set; }
        public virtual string Adress { get; set; }
        public virtual bool IsValid { get; set; }
    }

    public class City
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
    }

    public class Town
    {
        public virtual int Id { get; set; }
        /// <summary>
        /// Ties the town to its city.
        /// </summary>
        public virtual int CityId { get; set; }
        public virtual string Name { get; set; }
    }

    /// <summary>
    /// The order header: ContactId, BasketId, SaleDeliveryId and SaleInvoiceId point at the buyer,
    /// the source basket and the two address rows. SaleDetail and SalePayment hold the lines and
    /// payments through their own SaleId.
    /// </summary>
    public class Sale
    {
        private ICollection<SaleDetail> _saleDetail;
        private ICollection<SalePayment> _salePayment;
        private Contact _contact;
        private SaleDelivery _saleDelivery;
        private SaleInvoiceAddress _saleInvoiceAddress;
        public Sale() { }
        private Sale(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
        private ILazyLoader LazyLoader { get; set; }

        public virtual int Id { get; set; }
        public virtual int ContactId { get; set; }
        public virtual int BasketId { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string PaymentType { get; set; }
        public virtual int SaleDeliveryId { get; set; }
        public virtual int SaleInvoiceId { get; set; }
        public virtual DateTime CreatedDate { get; set; }
        public virtual bool IsValid { get; set; }
        public virtual ICollection<SaleDetail> SaleDetail
        {
            get { return LazyLoader.Load(this, ref _saleDetail); }
            set { _saleDetail = value; }
        }
        public virtual ICollection<SalePayment> SalePayment
        {
            get { return LazyLoader.Load(this, ref _salePayment); }
            set { _salePayment = value; }
        }
        public virtual Contact Contact
        {
            get { return LazyLoader.Load(this, ref _contact); }
            set { _contact = value; }
        }
        public virtual SaleDelivery SaleDelivery
        {
            get { return LazyLoader.Load(this, ref _saleDelivery); }
            set { _saleDelivery = value; }
        }
        /// <summary>
        /// The key is named SaleInvoiceId rather than SaleInvoiceAddressId, so this attribute is
        /// what binds it to the navigation.
        /// </summary>
        [ForeignKey("SaleInvoiceId")]
        public virtual SaleInvoiceAddress SaleInvoiceAddress
        {
            get { return LazyLoader.Load(this, ref _saleInvoiceAddress); }
            set { _saleInvoiceAddress = value; }
        }
    }

    /// <summary>
    /// A delivery address stored for a sale; its CityId and TownId are required and back the City
    /// and Town navigations.
    /// </summary>
    public class SaleDelivery
    {
        private City _city;
        private Town _town;
        public SaleDelivery() { }
        private SaleDelivery(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
        private ILazyLoader LazyLoader { get; set; }

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Address { get; set; }
        public virtual int CountryId { get; set; }
        public virtual int CityId { get; set; }
        public virtual int TownId { get; set; }
        public virtual string PostCode { get; set; }
        public virtual City City
        {
            get { return LazyLoader.Load(this, ref _city); }
            set { _city = value; }
        }
        public virtual Town Town
        {
            get { return LazyLoader.Load(this, ref _town); }
            set { _town = value; }
        }
    }

    /// <summary>
    /// Has the same shape as SaleDelivery but lives in its own table, and Sale reaches it through
    /// SaleInvoiceId.
    /// </summary>
    public class SaleInvoiceAddress
    {
        private City _city;
        private Town _town;
        public SaleInvoiceAddress() { }
        private SaleInvoiceAddress(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
        private ILazyLoader LazyLoader { get; set; }

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Address { get; set; }
        public virtual int CountryId { get; set; }
        public virtual int CityId { get; set; }
        public virtual int TownId { get; set; }
        public virtual string PostCode { get; set; }
        public virtual City City
        {
            get { return LazyLoader.Load(this, ref _city); }
            set { _city = value; }
        }
        public virtual Town Town
        {
            get { return LazyLoader.Load(this, ref _town); }
            set { _town = value; }
        }
    }

    /// <summary>
    /// One order line: unit Price, Quantity and line Amount for a Product, plus flags for the
    /// stock, bill and cargo steps of that line and for cancelling each.
    /// </summary>
    public class SaleDetail
    {
        private Product _product;
        public SaleDetail() { }
        private SaleDetail(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
        private ILazyLoader LazyLoader { get; set; }

        public virtual int Id { get; set; }
        public virtual int SaleId { get; set; }
        public virtual int ProductId { get; set; }
        public virtual decimal Price { get; set; }
        public virtual int Quantity { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual bool StockOk { get; set; }
        public virtual bool BillOk { get; set; }
        public virtual bool CargoOk { get; set; }
        public virtual bool CargoCancel { get; set; }
        public virtual bool BillCancel { get; set; }
        public virtual bool StockCancel { get; set; }
        public virtual bool IsValid { get; set; }
        public virtual Product Product
        {
            get { return LazyLoader.Load(this, ref _product); }
            set { _product = value; }
        }
    }

    /// <summary>
    /// Payment rows for a sale, keyed by SaleId; Sale holds a collection, so one sale can have
    /// several, and IsRefund marks a refund row.
    /// </summary>
    public class SalePayment
    {
        public virtual int Id { get; set; }
        public virtual int SaleId { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string CardOwnerName { get; set; }
        public virtual string CreditCardNo { get; set; }
        public virtual string Cvv { get; set; }
        public virtual string ExpireDate { get; set; }
        public virtual string Hostlogkey { get; set; }
        public virtual string AuthCode { get; set; }
        public virtual bool IsRefund { get; set; }
    }

    public class Basket
    {
        private ICollection<BasketDetail> _basketDetail;
        public Basket() { }
        private Basket(ILazyLoader lazyLoader) { LazyLoader = lazyLoader; }
        private ILazyLoader LazyLoader { get; set; }

        public virtual int Id { get; set; }
        /// <summary>
        /// Nullable, so a basket row can exist without belonging to a contact.
        /// </summary>
        public virtual int? ContactId { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string SessionGuid { get; set; }
        public virtual bool IsOrder { get; set; }
        public virtual bool IsValid { get; set; }
        public virtual ICollection<BasketDetail> BasketDetail
        {
            get { return LazyLoader.Load(this, ref _basketDetail); }
            set { _basketDetail = value; }
        }
    }

    /// <summary>
    /// A basket line with ProductId, Price and Quantity, linked to Basket.BasketDetail by BasketId.
    /// </summary>
    public class BasketDetail
    {
        public virtual int Id { get; set; }
        public virtual int BasketId { get; set; }
        public virtual int ProductId { get; set; }
        public virtual decimal Price { get; set; }
        public virtual int Quantity { get; set; }
    }

    /// <summary>
    /// Holds one logged exception's details as plain strings.
    /// </summary>
    public class Log_Exception
    {
        public virtual int Id { get; set; }
        public virtual string Title { get; set; }
        public virtual string InnerException { get; set; }
        public virtual string Message { get; set; }
        public virtual string Source { get; set; }
        public virtual string StackTrace { get; set; }
    }

    public class ContentType
    {
        public virtual int Id { get; set; }
        public virtual string TypeCode { get; set; }
        public virtual string TypeName { get; set; }
    }

    /// <summary>
    /// Has no members, no DbSet in E_Commerce_Data_Entities and no entity that refers to it, so EF
    /// Core does not map it.
    /// </summary>
    public class ProductSpeciality { }

    /// <summary>
    /// Like ProductSpeciality, it is empty and unmapped.
    /// </summary>
    public class ProductColor { }
}
