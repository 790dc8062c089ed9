/*
 * Supplies the values and bridged actions for the HTML phone-link screen. The constructor tries to
 * parse a given number so that the field can be prefilled with its national part and the country
 * list can preselect its region, falling back to the device region and then "US". It also builds
 * the sorted list of supported regions with their calling codes. Layout properties turn the screen
 * size into pixel strings for the page. SubmitPhoneNumber, called from the page, parses the
 * entered number in the chosen region, formats it as E.164, asks for a confirmation and reports
 * the outcome to the native binding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Action = System.Action;
using Core.Html;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Core.Messaging;
using Core.Protocol;
using PhoneNumbers;
using Core.Screens;


namespace Core.Screens
{
	public class PhoneLinkHtmlProvider : SimpleHtmlProvider<PhoneLinkHtmlProvider.INativeBinding>
	{
		/// <summary>
		/// Supported regions with their localized names and calling codes, rendered by
		/// CountryCodes.
		/// </summary>
		private readonly List<SignupViewModel.CountryCode> _CountryCodes;
		/// <summary>
		/// Uppercase two-letter region that CountryCodes marks as selected.
		/// </summary>
		private readonly string _MyRegion;
		private readonly PhoneNumberUtil _PhoneUtil;
		/// <summary>
		/// National part of a valid parsed number, or null when no number was given or it did not
		/// parse as a valid one.
		/// </summary>
		private readonly string _PhoneNumber;

		public PhoneLinkHtmlProvider(INativeBinding binding, string number) : base("PhoneLink")
		{
			Binding = new PlatformBinding<INativeBinding>(binding);

			_PhoneUtil = PhoneNumberUtil.GetInstance();

			_CountryCodes = new List<SignupViewModel.CountryCode>();

			if (string.IsNullOrEmpty(number) == false)
			{
                try
                {
                    var normalizedNumber = RawIdentity.NormalizePhone(number);
                    // A null default region means the normalized number must carry its own country
                    // code to parse.
                    var possiblePhoneNumber = _PhoneUtil.Parse(normalizedNumber, null);
                    
                    if (_PhoneUtil.IsValidNumber(possiblePhoneNumber))
                    {
                        // NationalNumber is numeric and excludes the country calling code;
                        // concatenating it with an empty string turns it into text.
                        _PhoneNumber = "" + possiblePhoneNumber.NationalNumber;
                        _MyRegion = _PhoneUtil.GetRegionCodeForNumber(possiblePhoneNumber).ToUpper();
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Couldn't parse phone number, {0}: {1}", number, e);
                }
			}

            try
            {
                // The device region is consulted only when the number gave no region; a failure
                // here is logged and leaves the "US" fallback below.
                if (_MyRegion == null)
                {
                    _MyRegion = PlatformUtils.CurrentRegion.TwoLetterISORegionName;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine("Failed to get device region: {0}", e);
            }
            
            if (_MyRegion == null)
                _MyRegion = "US";

			foreach (var region in _PhoneUtil.GetSupportedRegions())
			{
				// A region that throws ArgumentException is skipped, so one bad entry does not
				// abort the whole list.
				try
				{
					var code = region.ToUpper();
					var name = PlatformUtils.GetLocalizedCountryName(code);
					// Regions without a localized name are left out of the list.
					if (name == null) continue;
					var calling = _PhoneUtil.GetCountryCodeForRegion(code);
                    _CountryCodes.Add(new SignupViewModel.CountryCode { Code = code, Name = name, PhoneCode = calling });
				}
				catch (ArgumentException)
				{
				}
			}

			// Sorted by CountryCode's own comparison.
			_CountryCodes.Sort();
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		public string ContainerSize
		{
			get
			{
                // Half of the shorter screen side: a 720 by 1280 screen gives 360px.
                // EnglishCulture keeps a dot as the decimal separator.
                var size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;
                return string.Format(AppSupport.EnglishCulture, "{0}px", size);
			}
		}

		public string ContainerOffset
		{
			get
			{
                var size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;
                // Half of ContainerSize, so a 720 by 1280 screen gives 180px.
                var offset = size / 2;
                return string.Format(AppSupport.EnglishCulture, "{0}px", offset);
			}
		}

		public string TopOffset
		{
			get
			{
                var screenHeight = PlatformUtils.ScreenRect.Height;
                // The container height is 45% of the shorter side, which is 324 for a 720 by 1280
                // screen.
                var containerHeight = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.45f : PlatformUtils.ScreenRect.Width * 0.45f;

				if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS)
				{
					// Splits the height left after subtracting 280 and the container: (1280 − 280
					// − 324) / 2 = 338px on iOS, against (1280 − 303 − 324) / 2 = 326.5px on other
					// platforms.
					var offset = (screenHeight - 280 - containerHeight) / 2;
					return string.Format(AppSupport.EnglishCulture, "{0}px", offset);
				}

				var androidOffset = (screenHeight - 303 - containerHeight) / 2;
				return string.Format(AppSupport.EnglishCulture, "{0}px", androidOffset);
			}
		}

        public string BottomOffset
        {
            get
            {
                // Landscape uses 30% of the height and portrait uses half the width, and the
                // result is halved, so a 720 by 1280 portrait screen gives 180px.
                var size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.30 : PlatformUtils.ScreenRect.Width * 0.5;
                var offset = size / 2;
                return string.Format(AppSupport.EnglishCulture, "{0}px", offset);
            }
        }
        
        [DataContract]
        public class PhoneNumberWrapper
        {
            [DataMember]
            public string Number;
            [DataMember]
            public string Code;
        }

		[DdxBridged]
		protected async void SubmitPhoneNumber(string numberJson)
		{
			// Every exit path below dismisses the loader before it shows an alert or returns.
			this.ShowLoader();

			var phone = JsonUtils.DeserializeObject<PhoneNumberWrapper>(numberJson);

			string formattedNumber;

			try
			{
				// The region picked on the page is the default, so a number typed without a
				// country code is read in that region; E164 gives the plus-and-digits form.
				var pn = _PhoneUtil.Parse(phone.Number, phone.Code);
				formattedNumber = _PhoneUtil.Format(pn, PhoneNumberFormat.E164);
			}
			catch (NumberParseException)
			{
				this.DismissLoader();
				ExceptionSupport.DieOnException(Binding.AlertDialog(LocalizedOops, LocalizedPhoneProblem));
				return;
			}

			try
			{
				var id = RawIdentity.Create(formattedNumber, RawIdentity.IdentityType.PhoneNumber);
				// The native side learns the number before the server call; AwaitPhoneConfirmation
				// follows only if the request succeeds.
				Binding.Dispatch(b => b.PhoneNumberEntered(formattedNumber));

				await AppSupport.Shared.RequestConfirmationAsync(id);
				this.DismissLoader();
				Binding.Dispatch(b => b.AwaitPhoneConfirmation(formattedNumber));
			}
			catch (YeouijuException x)
			{
				this.DismissLoader();
				// A status of 0 or below means the server gave no response, so a connectivity
				// message replaces the generic one.
				if (x.IsNetworkError)
				{
					ExceptionSupport.DieOnException(Binding.AlertDialog(Vernacular.Catalog.GetString("Network Unavailable"), Vernacular.Catalog.GetString("Please check your internet connection and try again.")));
					return;
				}
				
				ExceptionSupport.DieOnException(Binding.AlertDialog(LocalizedOops, LocalizedPhoneProblem));
				return;
			}
			catch (Exception)
			{
				this.DismissLoader();
				ExceptionSupport.DieOnException(Binding.AlertDialog(LocalizedOops, LocalizedPhoneProblem));
				return;
			}
		}

		[DdxBridged]
		protected void Back()
		{
			Binding.Dispatch(b => b.Back());
		}
        
		public string SelectDropdownClass
		{
			get
			{
				// iOS gets a styling class for the select element; other platforms get none.
				if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS)
				{
					return "ios-styled-select";
				}
				return string.Empty;
			}
		}


		/// <summary>
		/// Builds option elements whose value is the region code and whose label is "Name ( +code
		/// )"; the entry equal to _MyRegion is marked selected, and both sides are uppercase so
		/// they match.
		/// </summary>
		public string CountryCodes
		{
			get
			{
				var countryCodesHtml = string.Empty;

				foreach (var code in _CountryCodes)
				{
					if (code.Code == _MyRegion)
						countryCodesHtml += "<option value='" + code.Code + "' selected> " + code.Name + " ( +" + code.PhoneCode + " )</option>";
					else
						countryCodesHtml += "<option value='" + code.Code + "'> " + code.Name + " ( +" + code.PhoneCode + " )</option>";
				}

				return countryCodesHtml;
			}
		}

		public string LocalizedViaPhone
		{
			get
			{
				return Vernacular.Catalog.GetString ("via my phone number:", "Join omlet using our phone number ; https://translations.example/translation/2014_June_V1/PhoneLinkHtmlProvider_133.jpg");
			}
		}

		public string LocalizedEnterPhone
		{
			get
			{
				return Vernacular.Catalog.GetString("Enter your phone number");
			}
		}

		public string LocalizedBack
		{
			get
			{
				return Vernacular.Catalog.GetString("Back");
			}
		}

		public string LocalizedNext
		{
			get
			{
				return Vernacular.Catalog.GetString("Next");
			}
		}

		public string LocalizedOops
		{
			get
			{
				return Vernacular.Catalog.GetString("Uh Oh");
			}
		}

		public string LocalizedPhoneProblem
		{
			get
			{
				return Vernacular.Catalog.GetString("There was a problem with your phone number.", "https://translations.example/translation/2014_June_V1/PhoneLinkHtmlProvider_158.jpg");
			}
		}

		public string PhoneNumber
		{
			get
			{
				// Empty rather than null, so the page shows a blank field when no valid number was
				// given.
				return _PhoneNumber ?? string.Empty;
			}
		}

		/// <summary>
		/// Callbacks the screen dispatches to native code; Back is redeclared with new to hide the
		/// base member.
		/// </summary>
		public new interface INativeBinding : IContextProvider
		{
			new void Back();
			void PhoneNumberEntered(string number);
			void AwaitPhoneConfirmation(string number);
		}
	}
}
