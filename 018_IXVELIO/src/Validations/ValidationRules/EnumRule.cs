/*
 * Checks an enum value against an optional target. With no target, every value passes; otherwise
 * the value must compare equal. A failure message shows the target's Description attribute text
 * when it has one, and its name otherwise.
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
	public class EnumRule< T > : Rule
		where T : struct, IComparable, IConvertible, IFormattable
	{
		private T? 	    					_targetValue;
		public T? 	    					targetValue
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

		/*-----------------------------------------------------------------------------*/
		/* Methods */
		private T GetActualValue(object value)
		{
			// This is an unboxing cast, so the value must be a boxed T; a null value throws
			// instead of passing.
			return ((T)value);
		}

		public override void Validate( object? value )
		{
			var _val 				= this.GetActualValue(value);
			this.validationResult 	= this.InternalValidate(_val);
		}

		public Result InternalValidate( T value )
		{
			/* Valid */
			if ( !this.targetValue.HasValue )
			{
				return( new Result( true ) );
			}

			/* Check */
			if ( value.CompareTo( this.targetValue ) != 0 )
			{
				var _desAttrib	= this.targetValue.GetAttribute< DescriptionAttribute >();
				var _value		= ( _desAttrib == null ? this.targetValue.ToString() : _desAttrib.Description );

				return ( new Result( false, "Possible value : " + _value ) );
			}

			/* Return */
			return ( new Result ( true ) );
		}

		public override void ApplyDefaultRuleSetting( object? value )
		{
			var _val 				= this.GetActualValue(value);

			// The sample becomes the target, so afterwards only that member passes.
			this.targetValue		= _val;
		}

		public override bool IsEmptyRule()
		{
			return ( !this.targetValue.HasValue );
		}
	}
}
