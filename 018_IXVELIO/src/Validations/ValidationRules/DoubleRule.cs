/*
 * Checks a double against either one exact target or an inclusive range whose ends are optional,
 * and stores the outcome in validationResult, where Validator.isValid reads it. Validate unboxes
 * the value and InternalValidate does the comparison. IsEmptyRule tells ClassValidator.Clean
 * whether any target is set. ApplyDefaultRuleSetting turns the rule into an exact match on a
 * sample value. Each setter raises a change notification only when the stored value actually
 * changes.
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
	public class DoubleRule : Rule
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

		private double? 					_targetValue;
		public double? 						targetValue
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

		private double? 					_targetRangeFrom;
		public double? 						targetRangeFrom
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

		private double? 					_targetRangeTo;
		public double? 						targetRangeTo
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
		public virtual Nullable< double > GetActualValue(object? value)
		{
			if ( value == null)	return null;

			// This is an unboxing cast, so the value must be a boxed double; a boxed int or float
			// throws InvalidCastException rather than being converted.
			return ((double)value);
		}

		public override void Validate( object? value )
		{
			var _val 				= this.GetActualValue(value);
			this.validationResult 	= this.InternalValidate(_val);
		}

		public Result InternalValidate( double? value )
		{
			/* Equal */
			if ( this.mode == Mode.EQUAL )
			{
				/* Valid */
				if ( this.targetValue == value )
				{
					// Lifted equality on nullable doubles: target 2.5 matches 2.5, and a null
					// value matches only a null target.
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
					// Reached only when the value lies outside a bound that is set. Both bounds
					// are inclusive, and a null value compares false against each, so it passes.
					// For example, with bounds 1 to 5, 5 passes and 5.5 fails with "Possible range
					// values : 1 to 5".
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

			// Pins the rule to an exact match on the sample; a null sample leaves the rule empty
			// as IsEmptyRule sees it.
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
