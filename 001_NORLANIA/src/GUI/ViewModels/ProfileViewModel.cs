/*
 * Edits a user profile stored in the shared settings through eight text fields, and tracks whether
 * they differ from the saved profile. The constructor takes the saved profile as a baseline and
 * copies it into the fields. Every field setter calls property_changed, which compares all eight
 * fields with the baseline to enable or disable the Save and Cancel buttons, and also re-raises
 * the preview text. Save replaces the settings profile with a new object built from the fields and
 * makes that object the baseline. Cancel copies the baseline back into the fields.
 */
using NORLANIA.FileHandling;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
	public class ProfileViewModel : ViewModelBase
	{
		private ContextStore _contextStore;

		/// <summary>
		/// Baseline that the fields are compared against. It is null when the settings hold no
		/// profile, and then each field is compared with null.
		/// </summary>
		private UserProfileData operator_data;

		private string _name;
		public string Name
		{
			get { return _name; }
			set { _name = value; property_changed(nameof(Name)); }
		}

		private string _address;
		public string Address
		{
			get { return _address; }
			set { _address = value; property_changed(nameof(Address)); }
		}

		private string _city;
		public string City
		{
			get { return _city; }
			set { _city = value; property_changed(nameof(City)); }
		}

		private string _stateProvince;
		public string StateProvince
		{
			get { return _stateProvince; }
			set { _stateProvince = value; property_changed(nameof(StateProvince)); }
		}

		private string _zipPostalCode;
		public string ZipPostalCode
		{
			get { return _zipPostalCode; }
			set { _zipPostalCode = value; property_changed(nameof(ZipPostalCode)); }
		}

		private string _country;
		public string Country
		{
			get { return _country; }
			set { _country = value; property_changed(nameof(Country)); }
		}

		private string _email;
		public string Email
		{
			get { return _email; }
			set { _email = value; property_changed(nameof(Email)); }
		}

		private string _phone;
		public string Phone
		{
			get { return _phone; }
			set { _phone = value; property_changed(nameof(Phone)); }
		}

		public string ReportPreviewText
		{
			get { return get_operator_data(); }
		}

		/// <summary>
		/// Joins the non-empty fields with carriage returns. State and zip appear only as a pair on
		/// one line, separated by a space. If either one is empty, both are left out. Example: Name
		/// "Ann", City "Oslo", StateProvince "" and ZipPostalCode "0150" give "Ann\rOslo". The last
		/// carriage return is trimmed, so all-empty fields give "".
		/// </summary>
		private string get_operator_data()
		{
			string data = "";
			
			if (Name?.Length > 0) { data += Name + "\r"; }
			if (Address?.Length > 0) { data += Address + "\r"; }
			if (City?.Length > 0) { data += City + "\r"; }
			if (StateProvince?.Length > 0 && ZipPostalCode?.Length > 0) { data += StateProvince + " " + ZipPostalCode + "\r"; }
			if (Country?.Length > 0) { data += Country + "\r"; }
			if (Email?.Length > 0) { data += Email + "\r"; }
			if (Phone?.Length > 0) { data += Phone + "\r"; }

			data = data.TrimEnd('\r');
			return data;
		}

		private bool _areButtonsEnabled;

		public bool AreButtonsEnabled
		{
			get { return _areButtonsEnabled; }
			set { _areButtonsEnabled = value; property_changed(nameof(AreButtonsEnabled)); }
		}


		public ICommand SaveCommand { get; }
		public ICommand CancelCommand { get; }

		public ProfileViewModel(ContextStore contextStore)
		{
			_contextStore = contextStore;
			operator_data = _contextStore.Settings.user_profile;

			// Each setter in revert raises notifications and recomputes the button state. The
			// fields now equal the baseline, so the result is false, and the next line sets it
			// again explicitly.
			revert();

			AreButtonsEnabled = false;
			SaveCommand = new ProxyCommand(save_callback);
			CancelCommand = new ProxyCommand(cancel_callback);
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		private void revert()
		{
			Name = operator_data?.Name;
			Address = operator_data?.Address;
			City = operator_data?.City;
			StateProvince = operator_data?.StateProvince;
			ZipPostalCode = operator_data?.ZipPostalCode;
			Country = operator_data?.Country;
			Email = operator_data?.Email;
			Phone = operator_data?.Phone;
		}

		private void save_callback(object sender)
		{
			_contextStore.Settings.user_profile = new UserProfileData
			{
				Name = this.Name,
				Address = this.Address,
				City = this.City,
				StateProvince = this.StateProvince,
				ZipPostalCode = this.ZipPostalCode,
				Country = this.Country,
				Email = this.Email,
				Phone = this.Phone
			};
			// The new object becomes the baseline, so profile_has_changed reports no change until
			// the next edit.
			operator_data = _contextStore.Settings.user_profile;
			AreButtonsEnabled = false;
		}

		private void cancel_callback(object sender)
		{
			revert();
			AreButtonsEnabled = false;
		}

		/// <summary>
		/// Setting AreButtonsEnabled also comes through here. The name check keeps that setter from
		/// re-evaluating itself in a loop. Every change also re-raises ReportPreviewText, because
		/// the preview is built from the fields.
		/// </summary>
		private void property_changed(string propertyName)
		{
			if (propertyName != nameof(AreButtonsEnabled))
			{
				if (profile_has_changed())
				{
					AreButtonsEnabled = true;
				}
				else
				{
					AreButtonsEnabled = false;
				}
			}

			OnPropertyChanged(propertyName);
			OnPropertyChanged(nameof(ReportPreviewText));
		}

		/// <summary>
		/// Uses string equality, so null and "" count as different. A field set to "" against a
		/// null baseline value counts as a change and enables the buttons.
		/// </summary>
		private bool profile_has_changed()
		{
			if (Name == operator_data?.Name)
			{
				if (Address == operator_data?.Address)
				{
					if (City == operator_data?.City)
					{
						if (StateProvince == operator_data?.StateProvince)
						{
							if (ZipPostalCode == operator_data?.ZipPostalCode)
							{
								if (Country == operator_data?.Country)
								{
									if (Email == operator_data?.Email)
									{
										if (Phone == operator_data?.Phone)
										{
											return false;
										}
									}
								}
							}
						}
					}
				}
			}
			
			return true;
		}
	}
}
