/*
 * Abstract base for decoded API responses, carrying a status code, a status description and a list
 * of error messages, each notifying only on an actual change.
 */
using System;
using System.Collections.Generic;
using IXVELIO.Object;
namespace CommonControls.Code.API.Data
{
	public abstract class APIResponse : ObjectWithApplyDefaultValue
	{
		public enum eStatus
		{
			UNKNOWN = -1,
			SUCCESS = 0,
			API_RESULT_ERROR = 1,
			INVALID_ENDPOINT = 2,
			INVALID_REQUEST_PARAMETERS = 3,
			LOGIN_REQUIRED = 4,
			NO_ACCESS_RIGHT = 5,
			INVALID_RQL = 7,
			METHOD_NOT_ALLOWED = 8,
			API_ACCESS_NOT_ALLOWED = 9,
		}
		public class Error : ObjectWithApplyDefaultValue
		{
			private string _message;
			public string message
			{
				get
				{
					return _message;
				}
				set
				{
					if (string.Equals(_message, value, StringComparison.Ordinal))
						return;
					_message = value;
					OnPropertyChanged("message");
				}
			}
		}

		/// <summary>
		/// This field is not initialised, so a new response reads SUCCESS (zero), not UNKNOWN,
		/// until Status is assigned.
		/// </summary>
		private APIResponse.eStatus _Status;
		public APIResponse.eStatus Status
		{
			get
            {
                return _Status;
            }
			set
			{
				if (_Status == value)
					return;
				_Status = value;
				OnPropertyChanged("Status");
			}
		}

		private string _status_description;
		public string status_description
		{
			get
			{
				return _status_description;
			}
			set
			{
				if (string.Equals(_status_description, value, StringComparison.Ordinal))
					return;
				_status_description = value;
				OnPropertyChanged("status_description");
			}
		}

		private List<Error> _errors;
		public List<Error> errors
		{
			get
			{
				return _errors;
			}
			// The comparison is by reference: adding or removing items in the current list raises
			// no notification, and only assigning another list does.
			set
			{
				if (object.Equals(_errors, value))
					return;
				_errors = value;
				OnPropertyChanged("errors");
			}
		}
	}
}
