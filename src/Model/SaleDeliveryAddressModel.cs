/*
 * Extends MainAddressModel with delivery address properties for a sale, including ids, display
 * names, postcode and a validity flag.
 */
using System;
using E_Commerce.Data;



namespace E_CommerceLib.Model
{
    public class SaleDeliveryAddressModel : MainAddressModel
    {
        /// <summary>
        /// Every property is virtual, so derived types can override it.
        /// </summary>
        public virtual Int32 AddressID { get; set; }
        public virtual Int32 ContactID { get; set; }
        public virtual Int32 CountryID { get; set; }
        public virtual Int32 CityID { get; set; }
        /// <summary>
        /// City and town names sit beside their ids, so they can be shown without another lookup.
        /// </summary>
        public virtual String CityName { get; set; }
        public virtual Int32 TownID { get; set; }
        public virtual String TownName { get; set; }
        public virtual String AddressName { get; set; }
        public virtual String Address { get; set; }
        public virtual String PostCode { get; set; }
        public virtual Boolean isValid { get; set; }
    }
}
