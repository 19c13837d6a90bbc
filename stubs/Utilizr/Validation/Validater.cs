// Stands in for the maker's Utilizr library: checks of what a user typed, with the messages to show.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GetText;

namespace Utilizr.Validation
{
	public class ValidationResult
	{
		public bool IsValid { get; set; } = true;
		public List<string> Messages { get; } = new List<string>();
	}

	public class Validater
	{
		static readonly Regex EMAIL = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		readonly Func<string, ValidationResult> _check;

		public Validater(Func<string, ValidationResult> check)
		{
			_check = check;
		}

		public ValidationResult Validate(string input)
		{
			return _check(input);
		}

		static Validater Create(Func<string, bool> isValid, string message)
		{
			return new Validater(input => {
				var result = new ValidationResult();
				if (!isValid(input ?? string.Empty)) {
					result.IsValid = false;
					result.Messages.Add(message);
				}
				return result;
			});
		}

		public static Validater CreateEmailValidater()
		{
			return Create(input => EMAIL.IsMatch(input.Trim()), L._("Please enter a valid email address"));
		}

		public static Validater CreatePasswordValidater(int minLength)
		{
			return Create(input => input.Length >= minLength, L._("Your password must be at least {0} characters long", minLength));
		}

		public static Validater CreateNameValidater(int minLength)
		{
			return Create(input => input.Trim().Length >= minLength, L._("Your name must be at least {0} characters long", minLength));
		}
	}
}
