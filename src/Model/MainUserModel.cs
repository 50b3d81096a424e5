/*
 * Abstract base for user models, holding personal and login fields plus a contact address, with
 * one static lookup of a contact Id by email.
 */
using E_Commerce.Data;
using System;
using System.Linq;

namespace E_CommerceLib.Model
{
	public abstract class MainUserModel
	{
		public virtual int UserId { get; set; }
		public virtual string Name { get; set; }
		public virtual string Surname { get; set; }
		public virtual string Email { get; set; }
		public virtual string Password { get; set; }
		public virtual char Sex { get; set; }
		public virtual string Phone { get; set; }
		public virtual string MobilePhone { get; set; }
		public virtual System.Guid UniqueId { get; set; }
		public virtual System.DateTime BirthDate { get; set; }
		public virtual ContactAddress ContactAdress { get; set; }

		public static int GetContactIdByEmail(string email)
		{
			// Projecting to the int Id makes FirstOrDefault return 0 when no contact has this
			// email, so 0 means "not found".
			return Repository.dbConnection.Contact.Where(v => v.Email == email).Select(v => v.Id).FirstOrDefault();
		}
	}
}
