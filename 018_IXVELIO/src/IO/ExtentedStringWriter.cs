using System.IO;
using System.Text;

namespace IXVELIO.IO
{
    /// <summary>
    ///     Extended Stream Writer to let us define desired encoding
    /// </summary>
    public class ExtentedStringWriter : StringWriter
    {
    #region Private Fields

        private readonly Encoding desiredEncoding;

    #endregion

    #region Constructors and Destructors

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="desiredEncoding">
        ///         The encoding your want to use
        /// </param>
        public ExtentedStringWriter(Encoding desiredEncoding)
        {
            this.desiredEncoding = desiredEncoding;
        }

    #endregion

    #region Public Properties

        /// <summary>
        ///     Encoding within the Writer
        /// </summary>
        public override Encoding Encoding
        {
            // StringWriter normally reports UTF-16. XmlWriter puts this Encoding's name in the
            // declaration, so the output can declare UTF-8 while staying a .NET string.
            get { return this.desiredEncoding; }
        }

    #endregion
    }
}
