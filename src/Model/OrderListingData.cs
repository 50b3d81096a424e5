/*
 * Flat row for an order list. It extends the sale model with the buyer's name, surname and e-mail,
 * the payment amount and type, a creation date and a selection flag, each held in a private field
 * behind a plain get/set property.
 */
using System;
using E_Commerce.Data;

namespace E_CommerceLib.Model
{
    public class OrderListingData : MainSaleModel
    {
        private string _ContactName;

        public string ContactName
        {
            get { return _ContactName; }
            set { _ContactName = value; }
        }
        private string _ContactSurname;

        public string ContactSurname
        {
            get { return _ContactSurname; }
            set { _ContactSurname = value; }
        }
        private string _ContactEmail;

        public string ContactEmail
        {
            get { return _ContactEmail; }
            set { _ContactEmail = value; }
        }
        /// <summary>
        /// Held as a decimal, so currency amounts keep exact cents instead of binary floating-point
        /// rounding.
        /// </summary>
        private decimal _PaymentAmount;

        public decimal PaymentAmount
        {
            get { return _PaymentAmount; }
            set { _PaymentAmount = value; }
        }

        private DateTime _CreatedDate;

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
            set { _CreatedDate = value; }
        }
        private string _PaymentType;

        public string PaymentType
        {
            get { return _PaymentType; }
            set { _PaymentType = value; }
        }

        /// <summary>
        /// Defaults to false, so a new row starts unselected.
        /// </summary>
        private bool _IsChecked;

        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; }
        }
    }
}
