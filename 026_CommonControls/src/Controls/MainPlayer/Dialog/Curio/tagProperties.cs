/*
 * Plain data holder pairing a word with background and foreground color strings and a match count.
 */
using CurioAPI.Data.Summary;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class tagProperties
    {
        public string word { get; set; }

        public string backcolor { get; set; }

        public string forecolor { get; set; }

        public int matchnumber { get; set; }
    }
}
