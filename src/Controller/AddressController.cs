/*
 * Builds an address object from the record that the base model returns for an id, copying each
 * field into a fresh AddressController. Failures while copying are logged and the partly filled
 * object is still returned.
 */
using System;
using E_CommerceLib.Helper;
using E_CommerceLib.Model;

namespace E_CommerceLib.Controller
{
    public class AddressController: MainAddressModel
    {
        public AddressController GetAddress(int Id)
        {
            // This lookup sits outside the try, so an exception thrown here is not caught by this
            // method.
            var address = base.GetAddressById(Id);
            var news = new AddressController();
            try
            {
                news.Address = address.Adress;
                news.AddressID = address.Id;
                news.CityID = address.CityId;
                news.ContactID = address.ContactId;
                news.CountryID = address.CountryId;
                // TownId is nullable, and Value throws when it is empty; the catch then logs it,
                // and the returned object keeps the fields already copied but not isValid.
                news.TownID = address.TownId.Value;
                news.isValid = address.IsValid;
                
            }
            catch (Exception ex)
            {
                ex.Log("GetAddress-AddressController");
            }
            return news;
        }
    }
}
