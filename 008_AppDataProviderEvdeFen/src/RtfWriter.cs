using System;
using System.Linq;
using System.Text;
namespace App.DataProvider.EvdeFen
{
	///
	/// Accumulates fonts, colors and formatted text
	/// and generates the rtf for them.
	/// 
	internal sealed class RtfWriter
	{
		private int codePage;
		private int charset;
		/// <summary>
		/// -1 means no font has been added yet; the first AddFont writes the fonttbl header word
		/// and makes this 0.
		/// </summary>
		private int fontCount = -1;
		/// <summary>
		/// -1 means no color has been added yet; the first AddColor writes the colortbl header word
		/// and makes this 0.
		/// </summary>
		private int colorCount = -1;
		private StringBuilder rtf = new StringBuilder();
		private StringBuilder fonttbl = new StringBuilder();
		private StringBuilder colortbl = new StringBuilder();
		/// <summary>
		/// Body text built by AppendRun; Build copies it in after the tables.
		/// </summary>
		private StringBuilder s = new StringBuilder();
		/// Constructor.
		/// Identification of the encoding to use for the rtf.
		/// 
		/// Possible values are code page numbers, or 0 for the default ANSI code page.
		public RtfWriter(int charset)
		{
			// The argument is a code page and is stored as given; its charset comes from
			// CodePageToCharset, for example 1252 gives 0 and an unlisted page gives -1.
			this.codePage = charset;
		  	this.charset = RtfWriter.CodePageToCharset(charset);
		}

		/// Creates the rtf result.
		public string Build()
		{
			// Everything is written into the rtf builder field, and the outer group opened here is
			// closed after the body.
			Group(rtf);
			AppendCommand(rtf, "rtf1");
			AppendCommand(rtf, "ansi");
			AppendCommand(rtf, "ansicpg" + codePage);
			AppendCommand(rtf, "deff0");
			AppendCommand(rtf, "deflang1033");
			AppendCommand(rtf, "deflangfe2052");
			Group(rtf);
			Append(rtf, fonttbl.ToString());
			CloseGroup(rtf);
			Group(rtf);
			Append(rtf, colortbl.ToString());
			CloseGroup(rtf);
			AppendCommand(rtf, "viewkind0");
			AppendCommand(rtf, "uc1");
			Append(rtf, s.ToString());
			CloseGroup(rtf);
			return rtf.ToString();
		}
		/// Adds a new font to the fonttbl rtf string.
		public int AddFont(string name, int charset)
		{
			// Each font becomes its own group {\fN\fnil\fcharsetC name;}, where N is the returned
			// zero-based index that AppendRun writes as \fN.
			if (fontCount == -1)
				AppendCommand(fonttbl, "fonttbl");
			fontCount++;
			Group(fonttbl);
			AppendCommand(fonttbl, "f" + fontCount);
			AppendCommand(fonttbl , "fnil");
			// A charset of -1 or 0 takes the writer's own charset for the \fcharset value.
			AppendCommand(fonttbl, "fcharset" + (charset == -1 || charset == 0 ? this.charset : charset));
			if (charset == 0)
			{
				Append(fonttbl, ' ' + name);
			}
			else
			{
				// The name is encoded with the writer's code page when charset is -1, otherwise
				// with the code page of the given charset; charset 0 skips encoding entirely.
				Append(fonttbl, ' ' + EncodeText(name, charset == -1 ? this.codePage : CharsetToCodePage(charset)));
			}
			Append(fonttbl, ";");
			CloseGroup(fonttbl);
			return fontCount;
		}
		/// Adds a new color to the colortbl rtf string.
		public int AddColor(int red, int green, int blue)
		{
			if (colorCount == -1)
				AppendCommand(colortbl, "colortbl");
			colorCount++;
			// A component passed as -1 is left out of the entry; every entry still ends with ';'
			// and takes the next index, starting at 0.
			if (red != -1)
				AppendCommand(colortbl, "red" + red);
			if (green != -1)
				AppendCommand(colortbl, "green" + green);
			if (blue != -1)
				AppendCommand(colortbl, "blue" + blue);
			Append(colortbl, ";");
			return colorCount;
		}
		/// <para>Adds a string to the s rtf string.</para>
		/// <para>Format will be defined by the parameters (font, color, etc.)</para>
		/// <para>String can be of multiple lines with "\r\n".</para>
		public void AppendRun(string text, int font, int color, int charset, int fontSize, bool bold, bool italic, bool strikeout, bool outline, bool shadow, string underline, string script)
		{
			if (text != null)
			{
				// Each CRLF-separated line is written as its own paragraph, so "a\r\nb" gives a,
				// then \par\pard, then b.
				string[] lines = text.Split(new string[]{"\r\n"}, StringSplitOptions.None);
				if (lines != null)
				{
					for (int i = 0; i < lines.Length; i++)
					{
						if (i > 0)
						{
							AppendCommand(s, "par");
							AppendCommand(s, "pard");
						}
						// Holds the closing command of every toggle opened for this line; they are
						// replayed in reverse after the text, so the formatting ends at the end of
						// each line.
						EntryList state = new EntryList();
						if (font != -1)
							AppendCommand(s, "f" + font);
						if (color != -1)
							AppendCommand(s, "cf" + color);
						// The size is doubled because RTF \fs counts half points, so fontSize 11
						// writes \fs22; 0 writes no size.
						if (fontSize != 0)
							AppendCommand(s, "fs" + fontSize * 2);
						if (bold)
							AppendFormatting(s, state, "b", "b0");
						if (italic)
							AppendFormatting(s, state, "i", "i0");
						if (strikeout)
							AppendFormatting(s, state, "strike", "strike0");
						if (outline)
							AppendFormatting(s, state, "outl", "outl0");
						if (shadow)
							AppendFormatting(s, state, "shad", "shad0");
						if (underline != null)
						{
							if (underline.Equals("single") || underline.Equals("singleAccounting"))
								AppendFormatting(s, state, "ul", "ul0");
							else if (underline.Equals("double") || underline.Equals("doubleAccounting"))
								AppendFormatting(s, state, "uldb", "uldb0");
							else if (underline.Equals("none"))
								AppendCommand(s, "ul0");
						}
						if (script != null)
						{
							if (script.Equals("baseline"))
								AppendCommand(s, "nosupersub");
							else if (script.Equals("superscript"))
								AppendFormatting(s, state, "super", "nosupersub");
							else if (script.Equals("subscript"))
								AppendFormatting(s, state, "sub", "nosupersub");
						} 
						// A space after a control word that ends in a letter or digit marks where
						// the word stops, so the following text is not read as part of it.
						if (s.Length > 0)
						{
							char c = s[s.Length - 1];
							if (Char.IsLetter(c) || Char.IsDigit(c))
								s.Append(" ");
						}
						else
							s.Append(" ");
		 
						// Text is encoded with the writer's code page when charset is -1,
						// otherwise with the code page of the given charset.
						Append(s, EncodeText(lines[i], charset == -1 ? this.codePage : CharsetToCodePage(charset)));
						while (state.GetCount() > 0)
						{
							int n = state.GetCount() - 1;
							string command = (string)state.Get(n);
							state.RemoveAt(n);
							AppendCommand(s, command);
						}
					}
				}
			}
		 
		}
		/// <summary>
		/// Writes the opening command and records the command that will close it later.
		/// </summary>
		private void AppendFormatting(StringBuilder sb, EntryList state, string command, string pop)
		{
			AppendCommand(sb, command);
			state.Add(pop);	
		}

		private void AppendCommand(StringBuilder sb, string command)
		{
			sb.Append("\\").Append(command);
		}
		
		private void Append(StringBuilder sb, string text)
		{
			sb.Append(text);
		}
		
		private void Group(StringBuilder sb)
		{
			sb.Append("{");
		}
		
		private void CloseGroup(StringBuilder sb)
		{
			sb.Append("}");
		}

		/// Transforms the string input to one supported by rtf format (no rtf commands inside).
		protected internal string EncodeText(string str, int enc)
		{
			if (str == null)
				return str;
			StringBuilder sb = new StringBuilder();
			int i = 0;
			int len = str.Length;
			if (enc == 0)
				sb.Append("\\uc0 ");
			while (i <= len - 1)
			{
				char c = str[i++];
				// Control characters and characters 128 to 255 become \'hh of their low byte, for
				// example 'é' (0xE9) becomes \'e9.
				if (c < ' ' || (c >= 128 && c <= 255))
				{
					sb.Append("\\'" + ToHex((byte)c));
					continue;
				}
				if (c < 128)
				{
					// The three RTF special characters are written as hex escapes so they cannot
					// open a group or a control word.
					if (c == '\\')
						sb.Append("\\'5c");
					else if (c == '{')
						sb.Append("\\'7b");
					else if (c == '}')
						sb.Append("\\'7d");
					else
						sb.Append(c); 	
					continue;
				}
				if (enc == 0)
				{
					sb.Append(@"\u" + (int)(c) + " ");
					continue;
				}

				// For any other code page, the character is encoded with that code page and each
				// resulting byte is written as a hex escape.
				byte[] bytes = System.Text.Encoding.GetEncoding(enc).GetBytes("" + c);
				for (int j = 0; j < bytes.Length; j++)
					sb.Append("\\'" + ToHex(bytes[j]));
			}
			if (enc == 0)
				sb.Append("\\ud");

			return sb.ToString();
		}

		/// Helper function to return a byte as a 2 character hex string.
		public string ToHex(byte b)
		{
			// Lower-case with two digits, so 10 gives "0a".
			string s = b.ToString("x2");
			return s;
		}

		/// Returns the character set of a given encoding.
		public static int CodePageToCharset(int encoding)
		{
			int charset = -1; //calculating charset from charset table in http://msdn.microsoft.com/en-us/library/cc194829.aspx
			// Code pages that are not listed give -1.
			switch (encoding)
			{
				case 0: charset = 1;
					break;
				case 42: charset = 2;
					break;
				case 437: charset = 254;
					break;
				case 850: charset = 255;
					break;
				case 874: charset = 222;
					break;
				case 932: charset = 128;
					break;
				case 936: charset = 134;
					break;
				case 949: charset = 129;
					break;
				case 950: charset = 136;
					break;
				case 1250: charset = 238;
					break;
				case 1251: charset = 204;
					break;
				case 1252: charset = 0;
					break;
				case 1253: charset = 161;
					break;
				case 1254: charset = 162;
					break;
				case 1255: charset = 177;
					break;
				case 1256: charset = 178;
					break;
				case 1257: charset = 186;
					break;
				case 1258: charset = 163;
					break;
				case 1361: charset = 130;
					break;
				case 10000: charset = 77;
					break;
				case 10001: charset = 78;
					break;
				case 10003: charset = 79;
					break;
				case 10008: charset = 80;
					break;
				case 10002: charset = 81;
					break;
				case 10005: charset = 83;
					break;
				case 10004: charset = 84;
					break;
				case 10006: charset = 85;
					break;
				case 10081: charset = 86;
					break;
				case 10021: charset = 87;
					break;
				case 10029: charset = 88;
					break;
				case 10007: charset = 89;
					break;
			}
			return charset;
		}
  
		/// Returns the encoding of a given character set.
		public static int CharsetToCodePage(int charSet)
		{
			int encoding = -1; //calculating charset from charset table in http://msdn.microsoft.com/en-us/library/cc194829.aspx

			// This reverses CodePageToCharset; charset 82 and any unlisted value give -1.
			switch (charSet)
			{
				case 0: encoding = 1252;
					break;
				case 1: encoding = 0;
					break;
				case 2: encoding = 42;
					break;
				case 77: encoding = 10000;
					break;
				case 78: encoding = 10001;
					break;
				case 79: encoding = 10003;
					break;
				case 80: encoding = 10008;
					break;
				case 81: encoding = 10002;
					break;
				case 82: encoding = -1;
					break;
				case 83: encoding = 10005;
					break;
				case 84: encoding = 10004;
					break;
				case 85: encoding = 10006;
					break;
				case 86: encoding = 10081;
					break;
				case 87: encoding = 10021;
					break;
				case 88: encoding = 10029;
					break;
				case 89: encoding = 10007;
					break;
				case 128: encoding = 932;
					break;
				case 129: encoding = 949;
					break;
				case 130: encoding = 1361;
					break;
				case 134: encoding = 936;
					break;
				case 136: encoding = 950;
					break;
				case 161: encoding = 1253;
					break;
				case 162: encoding = 1254;
					break;
				case 163: encoding = 1258;
					break;
				case 177: encoding = 1255;
					break;
				case 178: encoding = 1256;
					break;
				case 186: encoding = 1257;
					break;
				case 204: encoding = 1251;
					break;
				case 222: encoding = 874;
					break;
				case 238: encoding = 1250;
					break;
				case 254: encoding = 437;
					break;
				case 255: encoding = 850;
					break;
			}
			return encoding;
		}		
	}

}
