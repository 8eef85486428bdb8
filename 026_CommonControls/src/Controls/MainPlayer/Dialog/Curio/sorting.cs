/*
 * Holds a private list of four sort field names: name, file size, last harvested and last
 * modified.
 */
using System.Collections.Generic;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class sorting
    {
        List<string> sortlist = new List<string>()
        {
           "name",
           "filesize",
           "last_harvested",
           "last_modified",
        };

    }
}
