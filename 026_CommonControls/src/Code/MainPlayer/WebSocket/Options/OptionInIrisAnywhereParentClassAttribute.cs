/*
 * Empty marker attribute with no members, data or behavior of its own.
 */
using System;

namespace CommonControls.Code.MainPlayer.WebSocket.Options
{
    public class OptionInIrisAnywhereParentClassAttribute : Attribute
    {
        #region Public Methods

        #endregion
    }
}
