/*
 * Base class for every test class. On first use it builds a test database from schema.sql. Before
 * each test it empties all tables and creates a fresh HttpContext with an in-process session, so
 * tests can call the web-facing controllers directly. It also provides helpers that create
 * products and departments, log in, and count logged exceptions. Parallel runs are turned off for
 * the assembly because all tests share the one database and the static HttpContext.Current.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Model;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace E_CommerceLib.Tests
{
    // A fresh database made from schema.sql, emptied before each test, and the web host's part of a request.
    public abstract class Host
    {
        /// <summary>
        /// Lazy makes the database get dropped and recreated only once per test run, when the first
        /// test class is constructed.
        /// </summary>
        private static readonly Lazy<string> connectionString = new Lazy<string>(CreateDatabase);

        protected Host()
        {
            // RESTART IDENTITY resets the id sequences, so tests can expect ids such as 1 and 2.
            Execute(connectionString.Value, "TRUNCATE \"ProductDefinition\", \"Product\", \"ProductDefinitionDepartment\", \"Department\", " +
                "\"ProductDefinitionImage\", \"Contact\", \"ContactAddress\", \"City\", \"Town\", \"Sale\", \"SaleDelivery\", \"SaleInvoiceAddress\", " +
                "\"SaleDetail\", \"SalePayment\", \"Basket\", \"BasketDetail\", \"Log_Exception\", \"ContentType\" RESTART IDENTITY");
            // Each test starts with no user and an empty session.
            NewRequest();
        }

        private static string CreateDatabase()
        {
            string test = ConfigurationManager.ConnectionStrings["E_Commerce_Data_Entities"].ConnectionString;
            var builder = new NpgsqlConnectionStringBuilder(test);
            string name = builder.Database;
            // The drop and create run against the postgres database, because PostgreSQL cannot
            // drop the database a connection is using.
            builder.Database = "postgres";
            Execute(builder.ConnectionString, "DROP DATABASE IF EXISTS \"" + name + "\"");
            Execute(builder.ConnectionString, "CREATE DATABASE \"" + name + "\"");
            // The schema runs against the new database, with types reloaded afterwards.
            Execute(test, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")), true);
            return test;
        }

        private static void Execute(string connection, string sql, bool reloadTypes = false)
        {
            using (var conn = new NpgsqlConnection(connection))
            {
                conn.Open();
                using (var command = new NpgsqlCommand(sql, conn))
                    command.ExecuteNonQuery();
                // schema.sql creates citext, which Npgsql's cached type list lacks
                if (reloadTypes)
                    conn.ReloadTypes();
            }
        }

        protected static HttpContext NewRequest()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // hosted as a site: Mono's web configuration then reads Web.config (App.config copied) from .appPath
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            // The session has the id "test", a 20-minute timeout and the new-session flag set,
            // uses cookies, runs in process and is writable.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // An identity with an empty name counts as not logged in.
            context.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            HttpContext.Current = context;
            return context;
        }

        // FormsAuthenticationModule's part on the next request: the user from the cookie LoginUser set
        protected static bool Login(string email, string password)
        {
            bool result = UserController.LoginUser(email, password, false);
            var cookie = HttpContext.Current.Response.Cookies[FormsAuthentication.FormsCookieName];
            if (result)
                HttpContext.Current.User = new GenericPrincipal(new FormsIdentity(FormsAuthentication.Decrypt(cookie.Value)), new string[0]);
            return result;
        }

        /// <summary>
        /// Returns the definition id by reading back through the barcode, so barcodes must be
        /// unique within a test.
        /// </summary>
        protected static int AddProduct(string name, string barcode, decimal price, int stock, string departmentIds)
        {
            var model = new MainProductDefinitionModel
            {
                ProductDefinitionName = name,
                ProductDefinitionCode = "C-" + name,
                ProductDefinitionPrice = price,
                ProductDefinitionExPrice = price + 10,
                ProductDefinitionStock = stock,
                ProductDefinitionTaxRate = 18,
                ProductDefinitionIsValid = true
            };
            model.MainProductModel.ProductBarcode = barcode;
            ProductController.AddProductById(model, departmentIds);
            return ProductController.getProductByBarcode(barcode).ProductDefinitoinId;
        }

        /// <summary>
        /// A parentId of 0 adds a top-level department.
        /// </summary>
        protected static int AddDepartment(string name, int parentId = 0)
        {
            return CategoryController.AddDepartment(new E_CommerceLib.Provider.DepartmentMenuItem { DepartmentName = name, IsValid = true, ParentDepartmentId = parentId });
        }

        protected static int LogCount()
        {
            // Tests assert 0 here to show that the controller calls logged no exception.
            return Repository.dbConnection.Log_Exception.Count();
        }
    }
}
