/*
 * Builds the option lists that MVC views bind to drop-downs. Sort order, gender and month are
 * fixed lists, card years and expiry dates are computed from the current date, and cities, towns
 * and content types are filled from reference data or the database. Every method builds a new List
 * on each call, so callers may change the result freely. All lists except the content-type list
 * start with a placeholder whose value is "0" or empty, which a posted form can tell apart from a
 * real choice.
 */
using E_Commerce.Data;
using E_CommerceLib.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace E_CommerceLib.Helper
{
    public class Helper
    {

        /// <summary>
        /// Public static and writable, so a reassignment anywhere changes the image location for
        /// every later reader.
        /// </summary>
        public static string productImagePath = @"http://backoffice.example/Content/ProductImage";

        /// <summary>
        /// A posted form sends back only the numbers 1 to 4, so whatever reads them must map the
        /// same numbers to the same orders.
        /// </summary>
        public static List<SelectListItem> GetSortList()
        {

            return new List<SelectListItem>()
            {
                new SelectListItem { Text = "Seçiniz", Value = "0" },
                new SelectListItem { Text = "Ürün Adı(A - Z)", Value = "1" },
                new SelectListItem { Text = "Ürün Adı(Z - A)", Value = "2" },
                new SelectListItem { Text = "Fiyat(Artan)", Value = "3" },
                new SelectListItem { Text = "Fiyat(Azalan)", Value = "4" },
            };
        }

        public static List<SelectListItem> GetGender()
        {

            return new List<SelectListItem>()
            {
                new SelectListItem { Text = "Seçiniz", Value = "0" },
                new SelectListItem { Text = "Bay", Value = "E" },
                new SelectListItem { Text = "Bayan", Value = "K" }
            };
        }

        /// <summary>
        /// The placeholder comes first, then one item per city in the order ReferenceDataController
        /// returns them, with the city Id as the value.
        /// </summary>
        public static List<SelectListItem> GetCities()
        {
            List<SelectListItem> selectList = new List<SelectListItem>();
            selectList.Add(new SelectListItem { Text = "Seçiniz", Value = "" });
            foreach (var item in E_CommerceLib.Controller.ReferenceDataController.GetCities().ToList())
            {
                selectList.Add(new SelectListItem
                {
                    Text = item.Name,
                    Value = item.Id.ToString()
                });
            }
            return selectList;
        }

        public static List<SelectListItem> GetTownByCityId(int cityId)
        {
            List<SelectListItem> selectList = new List<SelectListItem>();
            selectList.Add(new SelectListItem { Text = "Seçiniz", Value = "" });
            // A cityId of zero or below skips the lookup and returns only the placeholder, so a
            // form with no city chosen gets an empty town list.
            if (cityId > 0)
            {
                foreach (var item in E_CommerceLib.Controller.ReferenceDataController.GetTownByCityId(cityId).AsEnumerable())
                {
                    selectList.Add(new SelectListItem
                    {
                        Text = item.Name,
                        Value = item.Id.ToString()
                    });
                }
            }

            return selectList;
        }

        /// <summary>
        /// The values are zero-padded two-digit strings "01" to "12", the same width as the year
        /// values from GetYear.
        /// </summary>
        public static List<SelectListItem> GetMonth()
        {
            return new List<SelectListItem>()
            {
                new SelectListItem { Text = "Seçiniz", Value = "" },
                new SelectListItem { Text = "Ocak", Value = "01" },
                new SelectListItem { Text = "Şubat", Value = "02" },
                new SelectListItem { Text = "Mart", Value = "03" },
                new SelectListItem { Text = "Nisan", Value = "04" },
                new SelectListItem { Text = "Mayıs", Value = "05" },
                new SelectListItem { Text = "Haziran", Value = "06" },
                new SelectListItem { Text = "Temmuz", Value = "07" },
                new SelectListItem { Text = "Ağustos", Value = "08" },
                new SelectListItem { Text = "Eylül", Value = "09" },
                new SelectListItem { Text = "Ekim", Value = "10" },
                new SelectListItem { Text = "Kasım", Value = "11" },
                new SelectListItem { Text = "Aralık", Value = "12" },
            };
        }
        public static List<SelectListItem> GetYear()
        {
            List<SelectListItem> selectList = new List<SelectListItem>();
            selectList.Add(new SelectListItem { Text = "Seçiniz", Value = "" });
            string year1 = null;
            // Covers eight years starting with the current one. The text shows the full year and
            // the value keeps its last two digits, so 2031 appears as "2031" with value "31".
            for (int i = DateTime.Now.Year; i < DateTime.Now.Year + 8; i++)
            {
                year1 = i.ToString().Substring(2, 2);
                selectList.Add(new SelectListItem { Text = i.ToString(), Value = year1 });
            }

            return selectList;
        }
        public static List<SelectListItem> GetExpireDate()
        {
            List<SelectListItem> selectList = new List<SelectListItem>();
            selectList.Add(new SelectListItem { Text = "Seçiniz", Value = "" });
            string year1 = null;
            // Builds month/year pairs for five years. If the current month is 4, the first year
            // gives 9 items (4 to 12) and the next four years give 12 each, so there are 57 items
            // plus the placeholder.
            for (int i = DateTime.Now.Year; i < DateTime.Now.Year + 5; i++)
            {

                for (int j = 1; j < 13; j++)
                {
                    // Drops only months strictly before the current month in the current year, so
                    // the current month stays selectable.
                    if (!(i == DateTime.Now.Year && j < DateTime.Now.Month))
                    {
                        year1 = i.ToString().Substring(2, 2);
                        // The month is not padded and the text equals the value, so April 2031
                        // becomes "4/31".
                        selectList.Add(new SelectListItem { Text = j.ToString() + "/" + year1, Value = j.ToString() + "/" + year1 });
                    }
                }
            }

            return selectList;
        }
        public static List<SelectListItem> GetContentType()
        {
            List<SelectListItem> selectList = new List<SelectListItem>();
            // Loads every ContentType row and builds the items in memory. The value is TypeCode,
            // not an Id, and with no placeholder the first type shows as chosen unless a selection
            // is set.
            foreach (var item in Repository.dbConnection.ContentType.AsEnumerable())
            {
                selectList.Add(new SelectListItem
                {
                    Text = item.TypeName,
                    Value = item.TypeCode
                });
            }
            return selectList;
        }
    }
}
