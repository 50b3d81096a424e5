/*
 * Plain data carrier for one payment, holding the card details and amount along with the order
 * number, auth code and host log key fields and an IsRefund flag. It has no logic of its own.
 */
using E_Commerce.Data;
using E_CommerceLib.Helper;
using System.Data.Entity.Validation;
using System.Web;

namespace E_CommerceLib.Model
{
	public class MainPaymentModel
	{
		public virtual int PaymentId { get; set; }
		public virtual int PaymentTypeId { get; set; }
		public virtual int BankId { get; set; }
		public virtual string CardOwnerName { get; set; }
		public virtual string CreditCardNo { get; set; }
		public virtual string ExpireDate { get; set; }
		public virtual string Cvv { get; set; }
		public virtual string OrderNo { get; set; }
		public virtual string AuthCode { get; set; }
		public virtual string HostLogKey { get; set; }
		public virtual decimal Amount { get; set; }
		public virtual bool IsRefund { get; set; }
	}
}
