/*
 * Tests form helpers. These are the select lists built by Helper from fixed values or from the
 * City, Town and ContentType tables, the ReferenceDataController lookups, AddressController reads,
 * the Log exception extension, and the string extensions SafeText and ToStringRandom. Reference
 * rows are written straight to the repository.
 */
using System;
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Helper;
using Xunit;

namespace E_CommerceLib.Tests
{
    public class FormsTests : Host
    {
        [Fact]
        public void SelectListsComeFromTheirCodeAndTables()
        {
            var db = Repository.dbConnection;
            var city = new City { Name = "Ankara" };
            db.City.AddObject(city);
            db.ContentType.AddObject(new ContentType { TypeCode = "HTML", TypeName = "Sayfa" });
            db.SaveChanges();
            db.Town.AddObject(new Town { CityId = city.Id, Name = "Çankaya" });
            // A town under a different city id shows that town lists filter by city.
            db.Town.AddObject(new Town { CityId = city.Id + 1, Name = "Başka" });
            db.SaveChanges();

            Assert.Equal(new[] { "0", "1", "2", "3", "4" }, Helper.Helper.GetSortList().Select(i => i.Value));
            Assert.Equal(new[] { "0", "E", "K" }, Helper.Helper.GetGender().Select(i => i.Value));
            // Table-backed lists start with a "Seçiniz" placeholder item. A city id of 0 gives
            // only the placeholder.
            Assert.Equal(new[] { "Seçiniz", "Ankara" }, Helper.Helper.GetCities().Select(i => i.Text));
            Assert.Equal(city.Id.ToString(), Helper.Helper.GetCities()[1].Value);
            Assert.Equal(new[] { "Seçiniz", "Çankaya" }, Helper.Helper.GetTownByCityId(city.Id).Select(i => i.Text));
            Assert.Equal(new[] { "Seçiniz" }, Helper.Helper.GetTownByCityId(0).Select(i => i.Text));
            Assert.Equal("Ankara", ReferenceDataController.GetCities().Single().Name);
            Assert.Equal("Çankaya", ReferenceDataController.GetTownByCityId(city.Id).Single().Name);
            // There are 13 entries: the placeholder and the months 1 to 12.
            Assert.Equal(13, Helper.Helper.GetMonth().Count);
            Assert.Equal("12", Helper.Helper.GetMonth().Last().Value);
            // Index 1 of the year list is the current year, and the list holds 9 entries.
            Assert.Equal(DateTime.Now.Year.ToString(), Helper.Helper.GetYear()[1].Text);
            Assert.Equal(9, Helper.Helper.GetYear().Count);
            Assert.Equal(new[] { "Sayfa" }, Helper.Helper.GetContentType().Select(i => i.Text));
            Assert.Equal("HTML", Helper.Helper.GetContentType()[0].Value);
        }

        [Fact]
        public void ExpireDatesStartAtTheCurrentMonth()
        {
            var list = Helper.Helper.GetExpireDate();
            string year = DateTime.Now.Year.ToString().Substring(2, 2);

            Assert.Equal(DateTime.Now.Month + "/" + year, list[1].Value);
            // The list is a placeholder, then the current month to December, then four full years.
            // In March that is 1 + 10 + 48 = 59 items, and the last is December of the year plus
            // four.
            Assert.Equal(1 + (13 - DateTime.Now.Month) + 4 * 12, list.Count);
            Assert.Equal("12/" + (DateTime.Now.Year + 4).ToString().Substring(2, 2), list.Last().Text);
        }

        [Fact]
        public void GetAddressReadsTheAddressRow()
        {
            var db = Repository.dbConnection;
            var address = new ContactAddress { ContactId = 4, CountryId = 1, CityId = 6, TownId = 8, Adress = "Atatürk Bulvarı 5", IsValid = true };
            // This row has no TownId and no IsValid, to test reading an incomplete address.
            var noTown = new ContactAddress { ContactId = 4, CountryId = 1, CityId = 6, Adress = "Kızılay" };
            db.ContactAddress.AddObject(address);
            db.ContactAddress.AddObject(noTown);
            db.SaveChanges();

            var result = new AddressController().GetAddress(address.Id);
            Assert.Equal(new object[] { address.Id, "Atatürk Bulvarı 5", 4, 1, 6, 8, true },
                new object[] { result.AddressID, result.Address, result.ContactID, result.CountryID, result.CityID, result.TownID, result.isValid });
            Assert.Equal(address.Id, new AddressController().GetValidContactAddress().Single().Id);
            Assert.Equal(0, LogCount());

            // Reading it gives TownID 0 and isValid false, and one log row titled
            // "GetAddress-AddressController" is written.
            result = new AddressController().GetAddress(noTown.Id);
            Assert.Equal(0, result.TownID);
            Assert.False(result.isValid);
            Assert.Equal("GetAddress-AddressController", Repository.dbConnection.Log_Exception.Single().Title);
        }

        [Fact]
        public void LogStoresTitleAndMessage()
        {
            try
            {
                throw new InvalidOperationException("Stok yok");
            }
            catch (Exception ex)
            {
                // The extension stores the given title, the exception message and a stack trace
                // that names this test method.
                ex.Log("Deneme");
            }

            var log = Repository.dbConnection.Log_Exception.Single();
            Assert.Equal("Deneme", log.Title);
            Assert.Equal("Stok yok", log.Message);
            Assert.Contains("LogStoresTitleAndMessage", log.StackTrace);
        }

        [Fact]
        public void SafeTextAndToStringRandom()
        {
            // Letters are lowered and mapped to ASCII, and spaces and symbols such as * and ?
            // become hyphens.
            Assert.Equal("cay-ve-su-sise-mi-ogun", "çay ve su*şişe mi?öğün".SafeText());
            // The string "6" sets the length, and every character is an uppercase letter from A to
            // Z.
            string random = "6".ToStringRandom();
            Assert.Equal(6, random.Length);
            Assert.True(random.All(c => c >= 'A' && c <= 'Z'));
        }
    }
}
