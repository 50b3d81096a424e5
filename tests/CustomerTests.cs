/*
 * Tests registration and login through UserController. Register creates a contact with fixed
 * personal data and asserts that RegisterUser succeeded. Host.Login then copies the forms cookie
 * into HttpContext.User, so later calls see a logged-in user the way the next request would.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Model;
using Xunit;

namespace E_CommerceLib.Tests
{
    public class CustomerTests : Host
    {
        /// <summary>
        /// Public and static so that basket tests can create a customer.
        /// </summary>
        public static void Register(string email, string password = "Gizli1")
        {
            Assert.True(UserController.RegisterUser(new UserController { Name = "Ali", Surname = "Kaya", Email = email, Password = password, Sex = 'E',
                Phone = "0212", BirthDate = new DateTime(1990, 5, 1) }));
        }

        [Fact]
        public void RegisterUserStoresAValidContact()
        {
            Register("ali@example.com");

            var contact = Repository.dbConnection.Contact.Single();
            Assert.Equal(new object[] { "Ali", "Kaya", "E", "0212", true }, new object[] { contact.Name, contact.Surname, contact.Sex, contact.Phone, contact.IsValid });
            // BirthDate is stored as the DateTime's ToString text, so the comparison depends on
            // the current culture's format.
            Assert.Equal(new DateTime(1990, 5, 1).ToString(), contact.BirthDate);
            Assert.NotEqual(Guid.Empty, contact.UniqueId);
            // The stored password must not contain the plain text.
            Assert.DoesNotContain("Gizli1", contact.Password);
            // Returns true for an address that is already registered, even with a trailing space,
            // and false for an unknown one.
            Assert.True(UserController.AvaliableEmail("ali@example.com "));
            Assert.False(UserController.AvaliableEmail("veli@example.com"));
            Assert.Equal(contact.Id, UserController.GetUserByUserName("ali@example.com").Id);
            Assert.Equal(contact.Id, MainUserModel.GetContactIdByEmail("ali@example.com"));
        }

        [Fact]
        public void LoginUserSetsAFormsCookieForAValidPair()
        {
            Register("ali@example.com");
            Assert.False(UserController.IsLogin());
            // Before login, GetUserInfo gives an object with Id 0 rather than null.
            Assert.Equal(0, UserController.GetUserInfo().Id);

            Assert.True(Login("ali@example.com", "Gizli1"));

            // The cookie set by LoginUser decrypts to a ticket named after the email.
            Assert.Equal("ali@example.com", FormsAuthentication.Decrypt(HttpContext.Current.Response.Cookies[FormsAuthentication.FormsCookieName].Value).Name);
            Assert.True(UserController.IsLogin());
            Assert.Equal("ali@example.com", UserController.GetLoginUserName());
            var info = UserController.GetUserInfo();
            Assert.Equal(new object[] { "Ali", "Kaya", "ali@example.com" }, new object[] { info.Name, info.Surname, info.Email });
        }

        [Fact]
        public void LoginUserIgnoresTheEmailsCaseAndSpacesButNotThePasswordsOrAnInvalidContact()
        {
            Register("ali@example.com");
            Register("eski@example.com");
            var db = Repository.dbConnection;
            db.Contact.Single(c => c.Email == "eski@example.com").IsValid = false;
            db.SaveChanges();

            // The password comparison is exact: a leading space or a lowercase letter fails. An
            // invalid contact cannot log in with the right password either.
            Assert.False(UserController.LoginUser("ali@example.com", " gizli1", false));
            Assert.False(UserController.LoginUser("ali@example.com", "Gizli2", false));
            Assert.False(UserController.LoginUser("eski@example.com", "Gizli1", false));
            Assert.Equal("", UserController.GetLoginUserName());

            // A fresh request clears the response cookies left by the failed attempts.
            NewRequest();
            // The email is matched regardless of case and surrounding spaces, and the stored
            // lowercase address is what GetUserInfo reports.
            Assert.True(Login("  ALI@Example.com ", "Gizli1"));
            Assert.Equal("ali@example.com", UserController.GetUserInfo().Email);
        }

        [Fact]
        public void ACookieWhoseContactIsGoneGivesNoUserAndABasketWithoutContact()
        {
            Register("ali@example.com");
            Login("ali@example.com", "Gizli1");
            var db = Repository.dbConnection;
            // The cookie still names the old email, so no contact matches. The user then reads as
            // Id 0 and the basket is created without a ContactId, with nothing logged.
            db.Contact.Single().Email = "yeni@example.com";
            db.SaveChanges();

            Assert.Equal(0, UserController.GetUserInfo().Id);
            AddProduct("Çay", "10", 30m, 5, "0");
            BasketTests.AddToBasket("10", 1);
            Assert.Null(Repository.dbConnection.Basket.Single().ContactId);
            Assert.Equal(0, LogCount());
        }
    }
}
