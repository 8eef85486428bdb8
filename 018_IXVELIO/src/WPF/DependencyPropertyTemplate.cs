using System.Windows;

namespace IXVELIO.WPF
{
    public static class DependencyPropertyTemplate
    {
        /// <summary>
        /// Registers a dependency property named name, of type TValue, on TOwner, with
        /// default(TValue) as its default value.
        /// </summary>
        public static DependencyProperty Register<TOwner, TValue>(string name)
        {
            return DependencyProperty.Register(name, typeof(TValue), typeof(TOwner), new PropertyMetadata(default(TValue)));
        }
    }
}
