/*
 * Pairs a dotted property path with an observable collection of rules and reports on them as a
 * group. It is valid only when every rule's stored result passes, and errMsgs collects the
 * messages of the failing rules. The path is only stored here; ClassValidator resolves it and
 * feeds the value to the rules. Validate here instead passes a caller-supplied value straight to
 * each rule.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

using IXVELIO.Validations.ValidationRules;

using Newtonsoft.Json;




#nullable enable

namespace IXVELIO.Validations
{
	public class Validator : ObjectWithApplyDefaultValue
	{
		private string?										_propertyPath;
		public string?										propertyPath
		{
			get { return this._propertyPath; }
			set
			{
				var _validator		= this;
				if ( String.Equals( _propertyPath, value, StringComparison.Ordinal ) )
				{
					return;
				}

				_propertyPath		= value;

				_validator.OnPropertyChanged( nameof( propertyPath ) );
			}
		}

		private ObservableCollection< Rule >?				_rules;
		public ObservableCollection< Rule >?				rules
		{
			get { return this._rules; }
			set
			{
				var _validator		= this;
				if ( object.Equals( _rules, value ) )
				{
					return;
				}

				_rules				= value;

				// isValid and errMsgs are derived from the collection, so replacing it announces
				// them too.
				_validator.OnPropertyChanged( nameof( isValid ) );
				_validator.OnPropertyChanged( nameof( errMsgs ) );
				_validator.OnPropertyChanged( nameof( rules ) );
			}
		}

		/* Methods */
		[JsonIgnore]
		public bool isValid
		{
			get
			{
				if ( this.rules.IsNullOrEmpty() )
				{
					return true;
				}

				// Every rule must pass for the validator to count as valid.
				return ( this.rules!.All( r => r.validationResult.isValid ) );
			}
			set
			{
				var _validator		= this;

				// Compared with "any rule passes", so assigning false still resets a validator
				// whose rules fail only in part.
				if ( ( this.rules.IsNullOrEmpty() || this.rules!.Any( r => r.validationResult.isValid ) ) == value )
				{
					return;
				}

				foreach ( var _rule in rules! )
				{
					// Each rule is reset through its own ResetIsValid before isValid is announced.
					_rule.ResetIsValid();
				}

				_validator.OnPropertyChanged( nameof( isValid ) );
			}
		}

		[JsonIgnore]
		public IEnumerable< string > errMsgs
		{
			get
			{
				// This is a deferred LINQ query: it reads the rules' current results each time it
				// is enumerated, not when the getter runs.
				return ( rules.Where( r => r.validationResult.isValid == false ).Select( r => r.validationResult.validatedMsg ) );
			}
		}

		/* Constructor  */
		public Validator()
		{
			rules		= new ObservableCollection< Rule >();
		}

		public void Validate( object? value )
		{
			if ( !this.rules.IsNullOrEmpty() )
			{
				foreach ( var _r in this.rules! )
				{
					_r.Validate( value );
				}
			}
		}
	}
}
