/*
 * Sets each property that carries a DefaultValueAttribute to that attribute's value, found on the
 * runtime type through TypeDescriptor; because this runs in the base constructor, those setters
 * execute before any derived constructor body.
 */
using System;
using System.ComponentModel;

namespace IXVELIO.Object
{
    public abstract class ObjectWithApplyDefaultValue : ObjectWithNotifyChanges
    {
        protected ObjectWithApplyDefaultValue()
        {
            InitializeDefaultValues();
        }

        protected void InitializeDefaultValues()
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this))
            {
                DefaultValueAttribute myAttribute = property.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
                if (myAttribute != null)
                {
                    // The attribute value is passed as stored, so its type must suit the property.
                    property.SetValue(this, myAttribute.Value);
                }
            }
        }
    }
}
