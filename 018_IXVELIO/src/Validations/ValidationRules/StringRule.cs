/*
 * Checks a string in one of three modes. WILDCARD matches a case-insensitive pattern built by
 * RegexHelper.WildcardToRegex, REGEX matches a case-sensitive regular expression, and RANGE
 * compares with string.Compare. A null value passes in every mode. The pattern is compiled anew on
 * each call, and the outcome is stored in validationResult. IsEmptyRule lets ClassValidator.Clean
 * drop rules that have no pattern or no bound.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Text.RegularExpressions;

using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Util;
using IXVELIO.Text.RegularExpressions;

#nullable enable

namespace IXVELIO.Validations.ValidationRules
{
	public class StringRule : Rule
	{
		public enum Mode
		{
			[ Description("Wildcard") ] WILDCARD,
			[ Description("Regular Expression") ] REGEX,
			[ Description("Range") ] RANGE
		};

		private Mode 						_mode;
		[ DefaultValue(Mode.WILDCARD) ]
		public Mode 						mode
		{
			get { return this._mode; }
			set
			{
				var _rule		= this;
				if ( _mode == value )
				{
					return;
				}

				_mode			= value;

				_rule.OnPropertyChanged( nameof( mode ) );
			}
		}

		private string? 					_targetValue;
		public string? 						targetValue
		{
			get { return this._targetValue; }
			set
			{
				var _rule		= this;
				if ( String.Equals( _targetValue, value, StringComparison.Ordinal ) )
				{
					return;
				}

				_targetValue	= value;

				_rule.OnPropertyChanged( nameof( targetValue ) );
			}
		}

		private string? 					_targetRangeFrom;
		public string? 						targetRangeFrom
		{
			get { return this._targetRangeFrom; }
			set
			{
				var _rule		= this;
				if ( String.Equals( _targetRangeFrom, value, StringComparison.Ordinal ) )
				{
					return;
				}

				_targetRangeFrom		= value;

				_rule.OnPropertyChanged( nameof( targetRangeFrom ) );
			}
		}

		private string? 					_targetRangeTo;
		public string? 						targetRangeTo
		{
			get { return this._targetRangeTo; }
			set
			{
				var _rule		= this;
				if ( String.Equals( _targetRangeTo, value, StringComparison.Ordinal ) )
				{
					return;
				}

				_targetRangeTo		= value;

				_rule.OnPropertyChanged( nameof( targetRangeTo ) );
			}
		}

		/*-----------------------------------------------------------------------------*/
		/* Methods */
		private string? GetActualValue(object? value)
		{
			if ( value == null)	return null;

			// This is a reference cast, so any non-string value throws InvalidCastException.
			return ((string)value);
		}

		public override void Validate( object? value )
		{
			var _val 				= this.GetActualValue(value);
			this.validationResult 	= this.InternalValidate(_val);
		}

		public Result InternalValidate( string? value )
		{
			/* Nothing to validate */
			if ( value == null )
			{
				return( new Result( true ) );
			}

			/* Wildcard */
			if ( this.mode == Mode.WILDCARD )
			{
				// Case is ignored, so "ABC" and "abc" are judged alike; the outcome depends on the
				// pattern that WildcardToRegex produces.
				var _regex			= new Regex( RegexHelper.WildcardToRegex( targetValue ), RegexOptions.IgnoreCase );

				if ( _regex.IsMatch( value! ) == false )
				{
					return ( new Result( false, "Possible value (wildcard) : " + targetValue ) );
				}
			}
			/* Regex */
			else
			if ( this.mode == Mode.REGEX )
			{
				// With default options, matching is case-sensitive and succeeds on any part of the
				// value unless the pattern anchors with ^ and $. A null targetValue makes the
				// Regex constructor throw ArgumentNullException.
				var _regex			= new Regex( targetValue );

				if ( _regex.IsMatch( value! ) == false )
				{
					return ( new Result( false, "Possible value (regular expression) : " + targetValue ) );
				}
			}
			/* Range */
			else
			if ( this.mode == Mode.RANGE )
			{
				// string.Compare here is culture-aware and case-sensitive, and the bounds are
				// inclusive; a bound for which IsNullOrEmpty(true) holds is ignored. For example,
				// with bounds "b" to "d", "c" passes, while "dog" sorts after "d" and fails.
				if ( ( !targetRangeFrom.IsNullOrEmpty(true) && (string.Compare(value!, targetRangeFrom) < 0) ) ||
					( !targetRangeTo.IsNullOrEmpty(true) && (string.Compare(value!, targetRangeTo) > 0) ) )
				{
					var _msg		= "";
					if ( !targetRangeFrom.IsNullOrEmpty(true) && !targetRangeTo.IsNullOrEmpty(true) )
					{
						_msg		= "Possible range values : \"" + targetRangeFrom + "\" to \"" + targetRangeTo + "\"";
					}
					else
					if ( !targetRangeFrom.IsNullOrEmpty(true) )
					{
						_msg		= "Value should be greater than / equal to : " + targetRangeFrom;
					}
					else
					{
						_msg		= "Value should be less than / equal to : " + targetRangeTo;
					}

					return ( new Result( false, _msg ) );
				}
			}

			/* Return */
			return ( new Result ( true ) );
		}

		public override void ApplyDefaultRuleSetting( object? value )
		{
			var _val 				= this.GetActualValue(value);

			// Resets the mode to WILDCARD and takes the sample value itself as the pattern.
			this.mode				= Mode.WILDCARD;
			this.targetValue		= _val;
		}

		public override bool IsEmptyRule()
		{
			if ( this.mode == Mode.WILDCARD || this.mode == Mode.REGEX )
			{
				// Pattern modes need a target; range mode is empty only when both bounds are
				// blank.
				return ( this.targetValue == null || this.targetValue.IsNullOrEmpty(true) );
			}
			else
			if ( this.mode == Mode.RANGE )
			{
				return ( this.targetRangeFrom.IsNullOrEmpty(true) && this.targetRangeTo.IsNullOrEmpty(true) );
			}

			/* Return */
			return false;
		}
	}
}
