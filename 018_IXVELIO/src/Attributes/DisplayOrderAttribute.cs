namespace IXVELIO.Attributes
{
    public class DisplayOrderAttribute : System.Attribute
    {
        /// <summary>
        /// Order 1 for first in control
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// Takes any int; the comment on Order treats 1 as the first position.
        /// </summary>
        public DisplayOrderAttribute(int inOrder)
        {
            Order = inOrder;
        }
    }
}
