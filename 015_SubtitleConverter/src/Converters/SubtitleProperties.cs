/*
 * Holds the timing, caption text, colour, underline, row/column and text flag for one subtitle.
 * Reset sets the defaults: empty text, white, no underline, row and column -1.
 */
using System;
using System.Text;
using System.Drawing;

namespace SubtitleConverter.Converters
{
    public class SubtitleProperties
    {
        public String StartTime{get; set;}
		public String EndTime{get;set;}
		public StringBuilder Caption{ get; set;}
		public Color FontColour{ get; set;}
		public bool Underlined{ get; set;}
		public int Row{get;set;}
		public int Col{get;set;}
		public bool ContainsText{get;set;}


		public SubtitleProperties()
		{
			Reset();
		}

		/// <summary>
		/// The constructor calls Reset, so new and reused objects start from the same defaults.
		/// </summary>
		public void Reset()
		{
			StartTime = "";
			EndTime="";
			Caption = new StringBuilder("");
			FontColour = Color.White;
			Underlined = false;
			Row=-1;
			Col=-1;
			ContainsText=false;
		}
    }
}
