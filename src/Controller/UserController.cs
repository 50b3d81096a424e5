using System;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

namespace E_CommerceLib.Controller
{
    /// <summary>
    /// Kullanıcı işlemlerinin Controlerden yürütüldüğü class
    /// </summary>
    public class UserController : E_CommerceLib.Model.MainUserModel
    {
        /// <summary>
        /// girilen e-posta ve parola ile kullanıcı girişi yapılıyor.
        /// </summary>
        /// <param name="email">Kullanıcı E-posta</param>
        /// <param name="password">Kullanıcı Parola</param>
        /// <returns>Başarılı ise true,değilse false</returns>
        public static bool LoginUser(string email, string password, bool rememberMe)
        {
            try
            {
                // The email filter runs in the database. The hash check runs in memory after
                // AsEnumerable, because HashPassword cannot be translated to SQL. Each stored
                // value supplies its own salt, so a correct password rebuilds exactly the same
                // "salt:hash" string. Only rows with IsValid can log in.
                if (E_Commerce.Data.Repository.dbConnection.Contact.Where(v => v.Email.ToLower().Trim() == email.ToLower().Trim() && v.IsValid).AsEnumerable().Any(v => HashPassword(password, v.Password) == v.Password))
                {
                    // The trimmed email becomes Identity.Name. GetUserInfo later matches it
                    // exactly against Contact.Email, so the casing typed here matters there.
                    System.Web.Security.FormsAuthentication.SetAuthCookie(email.Trim(), rememberMe);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Every exception, including database errors and a malformed stored hash, is
                // logged and reported the same way as a wrong password.
                Helper.Extension.Log(ex, "LoginUser-UserController");
                return false;
            }
        }

        /// <summary>
        /// Gelen userModel değişkenine göre sisteme kullanıcı kaydı yapılıyor
        /// </summary>
        /// <param name="userModel">Kaydı yapılacak kullanıcı bilgilerinin bulunduğu MainUserModel</param>
        /// <returns>Başarılı ise true,</returns>
        public static bool RegisterUser(Model.MainUserModel userModel)
        {
            try
            {
                var conn = E_Commerce.Data.Repository.dbConnection;
                // A BirthDate with year 1 is the DateTime default, meaning unset, and is stored as
                // null. Other dates are stored as a string in the current culture's format. The
                // password gets a fresh random salt.
                conn.Contact.AddObject(new E_Commerce.Data.Contact
                {
                    Email = userModel.Email,
                    Name = userModel.Name,
                    Surname = userModel.Surname,
                    Password = HashPassword(userModel.Password),
                    Sex = userModel.Sex.ToString(),
                    Phone = userModel.Phone,
                    MobilePhone = userModel.MobilePhone,
                    BirthDate = userModel.BirthDate.Year > 1 ? userModel.BirthDate.ToString() : null,
                    IsValid = true,
                    UniqueId = Guid.NewGuid()
                });
                conn.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                Helper.Extension.Log(ex, "RegisterUser");
                return false;
            }
        }

        /// <summary>
        /// Kullanıcı oturumunun açık olup olmadığı bilgisini gönderir
        /// </summary>
        /// <returns>Oturum açık ise true,değilse false döndürür</returns>
        public static bool IsLogin()
        {
            return HttpContext.Current.User.Identity.IsAuthenticated;
        }

        /// <summary>
        /// Login olan kullanıcının kullanıcı adını döndürür
        /// </summary>
        /// <returns>Login olan kullanıcının kullanıcı adı</returns>
        public static string GetLoginUserName()
        {
            // Returns an empty string, never null, when no one is signed in.
            if (IsLogin()) return HttpContext.Current.User.Identity.Name;
            return "";
        }

        /// <summary>
        /// Login olan kullanıcının bilgilerini döndürür
        /// </summary>
        /// <returns>Kullanıcı bilgileri bulunan E_Commerce.Data.Contact objesi</returns>
        public static E_Commerce.Data.Contact GetUserInfo()
        {
            // Returns an empty Contact (Id 0), not null, when no one is signed in or no row
            // matches. Only Id, Name, Surname and Email are copied.
            var contact = new E_Commerce.Data.Contact();
            if (IsLogin())
            {
                // This is an exact match, unlike the trimmed, case-insensitive match in LoginUser.
                // A login typed with different casing signs in but finds no row here.
                var contactData = E_Commerce.Data.Repository.dbConnection.Contact.Where(c => c.Email == HttpContext.Current.User.Identity.Name).FirstOrDefault();
                if (contactData == null) return contact;
                contact.Id = contactData.Id;
                contact.Name = contactData.Name;
                contact.Surname = contactData.Surname;
                contact.Email = contactData.Email;
            }
            return contact;
        }

        /// <summary>
        /// ile kullanıcı adına göre kullanıcı bulunuyor.
        /// </summary>
        /// <param name="email">Aranacak kullanıcının e-postası</param>
        /// <returns>E_Commerce.Data.Contact türünden kullanıcı bilgileri döner</returns>
        public static E_Commerce.Data.Contact GetUserByUserName(string email)
        {
            return E_Commerce.Data.Repository.dbConnection.Contact.Where(v => v.Email == email).FirstOrDefault();
        }

        /// <summary>
        /// gelen e-posta adresine göre sistemde kullanıcı olup olmadığına bakılıyor
        /// </summary>
        /// <param name="email">Kontrol edilecek e-posta</param>
        /// <returns>Bu adres sistemde varsa true,talibi ise false döner</returns>
        public static bool AvaliableEmail(string email)
        {
            // Returns true when the email is already taken. Only the argument is trimmed; stored
            // emails are compared as they are.
            return E_Commerce.Data.Repository.dbConnection.Contact.Any(v => v.Email == email.Trim());
        }

        /// <summary>
        /// Parola rastgele tuz ile PBKDF2 özeti olarak "tuz:özet" biçiminde saklanıyor
        /// </summary>
        /// <param name="password">Parola</param>
        /// <param name="stored">Karşılaştırılacak kayıtlı parola; tuzu buradan alınır, yoksa yeni tuz üretilir</param>
        private static string HashPassword(string password, string stored = null)
        {
            // Output is base64(16-byte salt) + ":" + base64(32-byte hash): 24 + 1 + 44 = 69
            // characters. Base64 never contains ':', so splitting on it is unambiguous. The
            // iteration count, algorithm and sizes must stay equal to those used when existing
            // hashes were stored, or those passwords stop matching. A stored value that is not
            // base64 before the ':' throws FormatException.
            using (var pbkdf2 = stored == null ? new Rfc2898DeriveBytes(password, 16, 10000, HashAlgorithmName.SHA256)
                : new Rfc2898DeriveBytes(password, Convert.FromBase64String(stored.Split(':')[0]), 10000, HashAlgorithmName.SHA256))
                return Convert.ToBase64String(pbkdf2.Salt) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(32));
        }

    }
}
