/*
 * Registration form model. Email, confirm email, password and confirm password are required, and
 * each confirmation field must equal its original through Compare. Other fields are optional;
 * where the zip and phone number are given, each must match its pattern.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace RalroRel.Models.Account
{
	public class RegisterUserViewModel
	{
        public string TermsAndCondition { get; set; }

		[Display(Name = "First And Last Name")]
		public string FirstName { get; set; }
	
		[Required(ErrorMessage = "Please enter the Email Address")]
		[EmailAddress]
		[Display(Name = "Email")]
		public string EmailAddress { get; set; }
		
		[Required(ErrorMessage = "Please enter the Confirm Email")]
		[Compare("EmailAddress", ErrorMessage = "Confirm Email must match Email.")]
		[Display(Name = "Confirm Email")]
		public string ConfirmEmailAddress { get; set; }
		
		[Required(ErrorMessage = "Please enter the Password")]
		[DataType(DataType.Password)]
		public string Password { get; set; }
		
		[Required(ErrorMessage = "Please enter the Confirm Password")]
		[Compare("Password", ErrorMessage = "Confirm password must match Password.")]
		[Display(Name = "Confirm Password")]
		[DataType(DataType.Password)]
		public string ConfirmPassword { get; set; }
		
		public string City { get; set; }
		
		public string Address { get; set; }

		/// <summary>
		/// Accepts up to nine digits, or up to five digits, a hyphen and up to four digits. For
		/// example, "12345" and "12345-6789" pass. An empty value is not checked by this attribute.
		/// </summary>
		[RegularExpression(@"^(\d{0,5}-\d{0,4}|\d{0,9})$", ErrorMessage = "Zip not valid.")]
		[Display(Name = "Zip Code")]
		public string Zip { get; set; }
		
		public string State { get; set; }
		
		/// <summary>
		/// Accepts an optional three-digit area code, optionally in parentheses, followed by three
		/// and four digits with optional hyphens. For example, "(123)456-7890" and "1234567890"
		/// both pass.
		/// </summary>
		[RegularExpression(@"^(\(?[0-9]{3}\)?)?\-?[0-9]{3}\-?[0-9]{4}$", ErrorMessage = "Phone Number not valid")]
		[Display(Name = "Phone Number")]
		public string PhoneNumber { get; set; }
		
		public bool RegisteredUsersMustConfirm { get; set; }
		
		public string Error { get; set; }
        public string TermsOfServices { get; set; }

        


	}
}
