/*
 * Applies the same exact-or-range check as the double rule, but the input goes through
 * Convert.ToInt64 rather than being unboxed. Any convertible value is accepted, and the checked
 * value is never null. The result lands in validationResult, IsEmptyRule serves
 * ClassValidator.Clean, and ApplyDefaultRuleSetting pins an exact match on a sample. Setters raise
 * a change notification only on an actual change.
 */
using System;
using System.Windows;
using System.ComponentModel;

using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Util;
using IXVELIO.Text.RegularExpressions;

#nullable enable

namespace IXVELIO.Validations.ValidationRules
{
	public class Int64Rule : Rule
	{
		public enum Mode
		{
			[ Description("Equal") ] EQUAL,
			[ Description("Range") ] RANGE
		};

		private Mode 						_mode;
		[ DefaultValue(Mode.EQUAL) ]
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

		private long? 						_targetValue;
		public long? 						targetValue
		{
			get { return this._targetValue; }
			set
			{
				var _rule		= this;
				if ( Nullable.Equals( _targetValue, value ) )
				{
					return;
				}

				_targetValue	= value;

				_rule.OnPropertyChanged( nameof( targetValue ) );
			}
		}

		private long? 						_targetRangeFrom;
		public long? 						targetRangeFrom
		{
			get { return this._targetRangeFrom; }
			set
			{
				var _rule		= this;
				if ( Nullable.Equals( _targetRangeFrom, value ) )
				{
					return;
				}

				_targetRangeFrom		= value;

				_rule.OnPropertyChanged( nameof( targetRangeFrom ) );
			}
		}

		private long? 						_targetRangeTo;
		public long? 						targetRangeTo
		{
			get { return this._targetRangeTo; }
			set
			{
				var _rule		= this;
				if ( Nullable.Equals( _targetRangeTo, value ) )
				{
					return;
				}

				_targetRangeTo		= value;

				_rule.OnPropertyChanged( nameof( targetRangeTo ) );
			}
		}

		/*-----------------------------------------------------------------------------*/
		/* Methods */
		private long GetActualValue(object value)
		{
			// Converts any numeric value to long; a null value yields zero.
			return ( Convert.ToInt64( value ) );
		}

		public override void Validate( object? value )
		{
			// Convert.ToInt64 rounds fractional input to the nearest integer with ties to even, so
			// 2.5 is checked as 2 and 3.5 as 4.
			var _val 				= this.GetActualValue(value);
			this.validationResult 	= this.InternalValidate(_val);
		}

		public Result InternalValidate( long value )
		{
			/* Equal */
			if ( this.mode == Mode.EQUAL )
			{
				/* Valid */
				if ( this.targetValue == value )
				{
					// Since the converted value is never null, an EQUAL rule with no target fails
					// every input; that same state is what IsEmptyRule reports as empty, so Clean
					// removes it.
					return( new Result( true ) );
				}

				/* Not Valid */
				return ( new Result( false, "Possible value : " + this.targetValue ) );
			}
			else
			if ( this.mode == Mode.RANGE )
			{
				/* From */
				if ( this.targetRangeFrom.HasValue && value < this.targetRangeFrom.Value ||
					this.targetRangeTo.HasValue && value > this.targetRangeTo.Value )
				{
					// Bounds are inclusive. For example, with a lower bound of 10 and no upper
					// bound, 9 fails with "Value should be greater than / equal to : 10" and 10
					// passes. A null input has already become 0 and is judged as 0.
					var _msg		= "";
					if ( this.targetRangeFrom.HasValue && this.targetRangeTo.HasValue )
					{
						_msg		= "Possible range values : " + this.targetRangeFrom + " to " + this.targetRangeTo;
					}
					else
					if ( this.targetRangeFrom.HasValue )
					{
						_msg		= "Value should be greater than / equal to : " + this.targetRangeFrom;
					}
					else
					{
						_msg		= "Value should be less than / equal to : " + this.targetRangeTo;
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

			// The sample goes through the same conversion, so a null sample sets target 0 rather
			// than leaving the rule empty.
			this.mode				= Mode.EQUAL;
			this.targetValue		= _val;
		}

		public override bool IsEmptyRule()
		{
			if ( this.mode == Mode.EQUAL )
			{
				return ( !this.targetValue.HasValue );
			}
			else
			if ( this.mode == Mode.RANGE )
			{
				// A range rule counts as empty only when both ends are missing; one bound alone is
				// still a check.
				if ( this.targetRangeFrom.HasValue == false )
				{
					return ( this.targetRangeTo.HasValue == false );
				}
			}

			/* Return */
			return false;
		}
	}
}
