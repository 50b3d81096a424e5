/*
 * Carries the fields of an address for forms and reads ContactAddress rows through the shared
 * Repository.dbConnection context. GetAddressById fetches one row, and GetValidContactAddress
 * returns an unexecuted query over rows with IsValid set. SaleInvoiceAddressModel keeps the same
 * shape by overriding each property with its own auto-property.
 */
using System;
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Helper;

namespace E_CommerceLib.Model
{
    public class MainAddressModel
    {
        public virtual int AddressID { get; set; }
        public virtual int ContactID { get; set; }
        public virtual int CountryID { get; set; }
        public virtual int CityID { get; set; }
        public virtual String CityName { get; set; }
        public virtual int TownID { get; set; }
        public virtual String TownName { get; set; }
        public virtual String AddressName { get; set; }
        public virtual String Address { get; set; }
        public virtual String PostCode { get; set; }
        public virtual bool isValid { get; set; }

        /// <summary>
        /// Returns null when no row has the Id, but a new empty ContactAddress after logging if the
        /// query throws, so callers must handle both cases.
        /// </summary>
        public virtual ContactAddress GetAddressById(int Id)
        {
            try
            {
                return Repository.dbConnection.ContactAddress.Where(a => a.Id == Id).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ex.Log("GetAddressById-MainAddressModel");
                return new ContactAddress();
            }
        }

        /// <summary>
        /// Nothing runs here: callers can add filters, and the query reaches the database when
        /// enumerated.
        /// </summary>
        public virtual IQueryable<ContactAddress> GetValidContactAddress()
        {
            return Repository.dbConnection.ContactAddress.Where(a => a.IsValid);
        }
    }

    public class SaleInvoiceAddressModel : MainAddressModel
    {
        public override int AddressID { get; set; }
        public override int ContactID { get; set; }
        public override int CountryID { get; set; }
        public override int CityID { get; set; }
        public override String CityName { get; set; }
        public override int TownID { get; set; }
        public override String TownName { get; set; }
        public override String AddressName { get; set; }
        public override String Address { get; set; }
        public override String PostCode { get; set; }
        public override bool isValid { get; set; }
    }
}
