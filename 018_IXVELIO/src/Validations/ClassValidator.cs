/*
 * Checks an object of type T against a list of Validator entries. For each entry, the dotted
 * propertyPath is resolved on the object by reflection, and the value found is passed to every
 * rule of that entry; each rule stores its own result. isValid then reads those results back and
 * passes only if all validators pass; assigning false pushes a reset down to them. Clean prunes
 * empty rules and then any validators left without rules.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.ComponentModel.DataAnnotations;

using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using IXVELIO.Validations.ValidationRules;

using Newtonsoft.Json;


#nullable enable

namespace IXVELIO.Validations
{
	public class ClassValidator< T > : ObjectWithApplyDefaultValue
	{
		private List< Validator >? 			_validators;
		public List< Validator >? 			validators
		{
			get { return this._validators; }
			set
			{
				var _classValidator	= this;
				if ( object.Equals( _validators, value ) )
				{
					return;
				}

				_validators			= value;

				// isValid is computed from the list, so replacing the list also announces isValid.
				_classValidator.OnPropertyChanged( nameof( isValid ) );
				_classValidator.OnPropertyChanged( nameof( validators ) );
			}
		}

		[ JsonIgnore ]
		public bool isValid
		{
			get
			{
				if ( this.validators.IsNullOrEmpty() )
				{
					return true;
				}

				// True only when every validator is valid.
				return ( this.validators.All( r => r.isValid ) );
			}
			set
			{
				var _classValidator	= this;

				// Compared with "any validator has a passing rule", so assigning false still
				// resets a class whose validators fail only in part.
				if ( ( this.validators.IsNullOrEmpty() || this.validators!.Any( v => v.rules.IsNullOrEmpty() || v.rules!.Any( r => r.validationResult.isValid ) ) ) == value )
				{
					return;
				}

				// Assigning false to each validator makes that validator's own setter reset its
				// rules, which is how the reset reaches the stored results.
				this.validators.ForEach( r => r.isValid = false );

				_classValidator.OnPropertyChanged( nameof( isValid ) );
			}
		}

		public ClassValidator()
		{
			this.validators			= new List< Validator >();
		}

		/// <summary>
		/// Walks the dot-separated path one public property at a time from o. For example, "A.B"
		/// reads o.A and then its B. Returns false as soon as a segment has no matching property,
		/// and value then holds the last value reached.
		/// </summary>
		private static bool ReflectOnPath( object? o, string path, ref object? value )
		{
			value			= o;

			foreach ( var _path in path.Split( '.' ) )
			{
				// A null object or a null intermediate value leaves the path unresolved.
				var _pi		= value?.GetType().GetProperty( _path );

				if ( _pi == null )
				{
					return false;
				}

				value		= _pi.GetValue( value, null );
			}

			/* Return */
			return true;
		}

		public void Validate( T classObject )
		{
			foreach ( var _v in validators! )
			{
				object? _value		= null;

				var _isFound		= ClassValidator<T>.ReflectOnPath( classObject, _v.propertyPath, ref _value );

				// Only a resolved path runs its rules; an unresolved one leaves those rules'
				// earlier results in place. A path whose final value is null still counts as
				// found, and null is passed to the rules.
				if ( _isFound )
				{
					foreach ( var _r in _v.rules )
					{						
						_r.Validate( _value );
					}
				}
			}
		}

		public void Clean()
		{
			validators!.ForEach( v =>
			{
				// Empty rules are removed first, so a validator stripped of all its rules is
				// caught by the second pass.
				v.rules.RemoveAll( r => r.IsEmptyRule() );
			} );

			validators.RemoveAll( v => v.rules.Count <= 0 );
		}
	}
}
