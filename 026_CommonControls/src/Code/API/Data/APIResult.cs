/*
 * Bundles the outcome of one API call as a success flag, an exception and the decoded APIResponse,
 * each notifying observers only when set to a different value.
 */
using System;
using IXVELIO.Object;
namespace CommonControls.Code.API.Data
{
	public class APIResult : ObjectWithApplyDefaultValue
	{
		private bool _Success;
		public bool Success
		{
			get
			{
				return _Success;
			}
			set
			{
				if (_Success == value)
					return;
				_Success = value;
				OnPropertyChanged("Success");
			}
		}

		private Exception _Exception;
		public Exception Exception
		{
			get
			{
				return _Exception;
			}
			set
			{
				// Exceptions compare by reference, so assigning the same exception object again is
				// ignored.
				if (object.Equals(_Exception, value))
					return;
				_Exception = value;
				OnPropertyChanged("Exception");
			}
		}

		private APIResponse _APIResponse;
		public APIResponse APIResponse
		{
			get
			{
				return _APIResponse;
			}
			set
			{
				if (object.Equals(_APIResponse, value))
					return;
				_APIResponse = value;
				OnPropertyChanged("APIResponse");
			}
		}
	}
}
