/*
 * Reads a spreadsheet stylesheet as a stream of element callbacks, builds lists of number formats,
 * fonts, fills, borders and xf records, writes them back out as styleSheet XML, and converts
 * between xf indexes and CxH style objects. cR and cs share the section field and the current
 * font, fill, border and xf objects: cR switches section and creates a current object, and cs
 * fills it from values read with T and appends it to its list. For each element, cR must run
 * before cs, because cs writes into objects that cR creates. u turns a cellXfs index into a CxH,
 * and r registers a CxH and returns its cellXfs index; each keeps a one-entry cache. The static
 * tables map built-in format ids to codes and format codes to category names.
 */
using System;
namespace rxo180C{
	internal sealed class CfG:Cxp {
		
		/// <summary>
		/// Font being assembled; cR creates it for a font element and cs appends it to fonts and
		/// sets it to null, so child elements such as sz or name write into it only between those
		/// two calls.
		/// </summary>
		private CfC currentFont;
		
		/// <summary>
		/// Fill being assembled; cR creates it and cs appends it to fills when the fill element
		/// closes in section 5, then sets it to null.
		/// </summary>
		private CfW currentFill;
		
		/// <summary>
		/// Border being assembled; cR creates it, the side and colour branches of cs write into it,
		/// and the border close appends it to borders and sets it to null.
		/// </summary>
		private CfI currentBorder;
		
		/// <summary>
		/// Section code that routes child elements: 0 outside any tracked list, 1 cellStyleXfs, 2
		/// cellXfs, 3 borders, 4 fonts, 5 fills, 6 numFmts, and 7 to 10 inside the left, right, top
		/// and bottom sides of a border. Each side close sets it back to 3.
		/// </summary>
		private int section = 0;
		
		/// <summary>
		/// xf records from cellStyleXfs in document order; the first one feeds defaultStyle when
		/// cellStyles closes. X writes them back, or writes a single placeholder xf when the list
		/// is empty.
		/// </summary>
		private OCM cellStyleXfs = new OCM();
		
		/// <summary>
		/// xf being assembled; the xf close in cs adds it to cellStyleXfs in section 1 and to
		/// cellXfs in section 2, then sets it to null.
		/// </summary>
		private CfS currentXf;
		
		/// <summary>
		/// Style built from the first cellStyleXfs record when cellStyles closes. It stays null if
		/// no such record was built or if rf(CxH.U) returned true; G falls back to CxH.U when it is
		/// null.
		/// </summary>
		private CxH defaultStyle;
		
		/// <summary>
		/// Index of the entry cached by u; -1 together with a null cachedStyle marks the cache as
		/// empty, and N restores that state.
		/// </summary>
		private int cachedIndex = -1;
		
		private CxH cachedStyle = null;
		
		/// <summary>
		/// Last style passed to r and the index r returned for it, so repeated calls with a style
		/// for which rf returns true skip rebuilding and re-registering.
		/// </summary>
		private int lastStyleIndex = -1;
		
		private CxH lastStyle = null;
		
		private CfN fonts = new CfN();
		
		private Cfb borders = new Cfb();
		
		/// <summary>
		/// Raw text captured with q() when the top-level colors element closes; X appends it
		/// unchanged and only when it is not null.
		/// </summary>
		private string colorsXml;
		
		/// <summary>
		/// Raw text captured with q() when cellStyles closes; when it is null, X writes a single
		/// Normal cell style instead.
		/// </summary>
		private string cellStylesXml;
		
		/// <summary>
		/// Raw text captured with q() for a top-level dxfs element; when it is null, X writes an
		/// empty dxfs element plus a default tableStyles element.
		/// </summary>
		private string dxfsXml;
		
		/// <summary>
		/// Number formats keyed by id; L turns an id into its code and a registers a CfJ and
		/// returns the id to store in an xf.
		/// </summary>
		private CfY numberFormats = new CfY();
		
		/// <summary>
		/// Raw text captured with q() for a top-level tableStyles element; X appends it after dxfs
		/// when it is not null.
		/// </summary>
		private string tableStylesXml;
		
		private CfO fills = new CfO();
		
		/// <summary>
		/// cellXfs records; the position of a record in this list is the index that u reads and r
		/// returns.
		/// </summary>
		private CfR cellXfs = new CfR();
		
		/// <summary>
		/// Raw text captured with q() for an extLst element closed at section 0; an extLst inside
		/// an xf is stored on the xf instead.
		/// </summary>
		private string extLstXml;
		
		/// <summary>
		/// Maps a format code to a category name; filled once by the static constructor.
		/// </summary>
		public static CpC<string, string> l;
		
		/// <summary>
		/// Maps a built-in format id, held as a string, to its format code; filled once by the
		/// static constructor.
		/// </summary>
		public static CpC<string, string> M;
		
		/// <summary>
		/// Set to 200 here and again by N.
		/// </summary>
		public static int j;
		
		/// <summary>
		/// Both maps are created before the Init methods run, because those methods write into
		/// them.
		/// </summary>
		static CfG() {
			l = new CpC<string, string>();
			M = new CpC<string, string>();
			j = 200;
			InitBuiltInFormats();
			InitFormatCategories();
		}
		
		/// <summary>
		/// Only ids 0 to 4, 9 to 22, 31, 37 to 40 and 45 to 49 get entries, so i returns null for
		/// ids such as 5 to 8, 23 to 30, 32 to 36 and 41 to 44.
		/// </summary>
		private static void InitBuiltInFormats() {
			M.w();
			M.o("0", "");
			M.o("1", "0");
			M.o("2", "0.00");
			M.o("3", "#,##0");
			M.o("4", "#,##0.00");
			M.o("9", "0%");
			M.o("10", "0.00%");
			M.o("11", "0.00E+00");
			M.o("12", "# ?/?");
			M.o("13", "# ??/??");
			M.o("14", "m/d/yyyy");
			M.o("15", "d-mmm-yy");
			M.o("16", "d-mmm");
			M.o("17", "mmm-yy");
			M.o("18", "h:mm AM/PM");
			M.o("19", "h:mm:ss AM/PM");
			M.o("20", "h:mm");
			M.o("21", "h:mm:ss");
			M.o("22", "m/d/yyyy h:mm");
			M.o("31", "yyyy/m/d");
			M.o("37", "#,##0_);(#,##0)");
			M.o("38", "#,##0_);[Red](#,##0)");
			M.o("39", "#,##0.00_);(#,##0.00)");
			M.o("40", "#,##0.00_);[Red](#,##0.00)");
			M.o("45", "mm:ss");
			M.o("46", "[h]:mm:ss");
			M.o("47", "mm:ss.0");
			M.o("48", "##0.0E+0");
			M.o("49", "@");
		}
		
		/// <summary>
		/// Keys keep entity references such as &amp;quot; and &amp;lt; and backslash escapes, so S
		/// only finds a code written in that same escaped form. For example, "0.00" gives Number
		/// and "0.00%" gives Percentage.
		/// </summary>
		private static void InitFormatCategories() {
			l.w();
			l.o("", "General");
			l.o("0", "General");
			l.o("0.00%", "Percentage");
			l.o("0.00E+00", "Scientific");
			l.o("# ?/?", "Fraction");
			l.o("# ??/??", "Fraction");
			l.o("m/d/yyyy", "Date&Time");
			l.o("d-mmm-yy", "Date&Time");
			l.o("d-mmm", "Date&Time");
			l.o("yyyy/m/d", "Date&Time");
			l.o("0.00;[Red]0.00", "Number");
			l.o("0.00_);\\(0.00\\)", "Number");
			l.o("0.00_);[Red]\\(0.00\\)", "Number");
			l.o("#,##0.00;[Red]#,##0.00", "Number");
			l.o("&quot;$&quot;#,##0.00", "Currency");
			l.o("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00", "Currency");
			l.o("mmm-yy", "Date&Time");
			l.o("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", "Date&Time");
			l.o("m/d;@", "Date&Time");
			l.o("m/d/yy;@", "Date&Time");
			l.o("mm/dd/yy;@", "Date&Time");
			l.o("[$-409]d\\-mmm;@", "Date&Time");
			l.o("[$-409]d\\-mmm\\-yy;@", "Date&Time");
			l.o("[$-409]mmm\\-yy;@", "Date&Time");
			l.o("[$-409]mmmm\\-yy;@", "Date&Time");
			l.o("[$-409]mmmm\\ d\\,\\ yyyy;@", "Date&Time");
			l.o("[$-409]m/d/yy\\ h:mm\\ AM/PM;@", "Date&Time");
			l.o("h:mm AM/PM", "Date&Time");
			l.o("h:mm:ss AM/PM", "Date&Time");
			l.o("h:mm", "Date&Time");
			l.o("m/d/yy\\ h:mm;@", "Date&Time");
			l.o("[$-409]mmmmm;@", "Date&Time");
			l.o("[$-409]mmmmm\\-yy;@", "Date&Time");
			l.o("[$-409]d\\-mmm\\-yy;@", "Date&Time");
			l.o("m/d/yyyy;@", "Date&Time");
			l.o("yyyy/m/d;@", "Date&Time");
			l.o("[$-409]d\\-mmm\\-yyyy;@", "Date&Time");
			l.o("[$-F400]h:mm:ss\\ AM/PM", "Date&Time");
			l.o("h:mm;@", "Date&Time");
			l.o("[$-409]h:mm\\ AM/PM;@", "Date&Time");
			l.o("h:mm:ss;@", "Date&Time");
			l.o("[$-409]h:mm:ss\\ AM/PM;@", "Date&Time");
			l.o("mm:ss.0;@", "Date&Time");
			l.o("[h]:mm:ss;@", "Date&Time");
			l.o("[$-40C]d\\-mmm;@", "Date&Time");
			l.o("#\\ ???/???", "Fraction");
			l.o("#\\ ?/2", "Fraction");
			l.o("#\\ ?/4", "Fraction");
			l.o("#\\ ?/8", "Fraction");
			l.o("#\\ ??/16", "Fraction");
			l.o("#\\ ?/10", "Fraction");
			l.o("#\\ ??/100", "Fraction");
			l.o("00000", "Special");
			l.o("0.00", "Number");
			l.o("00000\\-0000", "Special");
			l.o("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####", "Special");
			l.o("000\\-00\\-0000", "Special");
			l.o("h:mm:ss", "Date&Time");
			l.o("m/d/yyyy h:mm", "Date&Time");
			l.o("#,##0", "Number");
			l.o("#,##0_);(#,##0)", "Number");
			l.o("#,##0_);[Red](#,##0)", "Number");
			l.o("#,##0.00_);(#,##0.00)", "Number");
			l.o("#,##0.00", "Number");
			l.o("#,##0.00_);[Red](#,##0.00)", "Number");
			l.o("_(* #,##0_);_(* \\(#,##0\\);_(* &quot;-&quot;_);_(@_)", "Number");
			l.o("_(&quot;$&quot;* #,##0_);_(&quot;$&quot;* \\(#,##0\\);_(&quot;$&quot;* &quot;-&quot;_);_(@_)", "Currency");
			l.o("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)", "Number");
			l.o("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)", "Currency");
			l.o("mm:ss", "Date&Time");
			l.o("[h]:mm:ss", "Date&Time");
			l.o("mm:ss.0", "Date&Time");
			l.o("##0.0E+0", "Scientific");
			l.o("@", "Text");
			l.o("&quot;$&quot;#,##0_);\\(&quot;$&quot;#,##0\\)", "Currency");
			l.o("&quot;$&quot;#,##0_);[Red]\\(&quot;$&quot;#,##0\\)", "Currency");
			l.o("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)", "Currency");
			l.o("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)", "Currency");
			l.o("&quot;¥&quot;#,##0.00", "Currency");
			l.o("0%", "Percentage");
			l.o("[$-409]dd\\-mmm\\-yy;@", "Date&Time");
			l.o("0.0000", "Number");
			l.o("0.0", "Number");
			l.o("0.000", "Number");
			l.o("0.00000", "Number");
			l.o("0.000000", "Number");
			l.o("0.0000000", "Number");
			l.o("0.00000000", "Number");
			l.o("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00", "Currency");
			l.o("\\$#,##0_);\\(\\$#,##0\\)", "Currency");
			l.o("\\$#,##0_);[Red]\\(\\$#,##0\\)", "Currency");
			l.o("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)", "Currency");
			l.o("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;", "Currency");
			l.o("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;", "Currency");
			l.o("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;", "Currency");
			l.o("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;", "Currency");
			l.o("###.#", "Number");
		}
		
		/// <summary>
		/// Returns the built-in code for an id, or null when M has no such key. For example, i("9")
		/// gives "0%" and i("5") gives null.
		/// </summary>
		public static string i(string formatId) {
			string result;
			bool missing = !M.i(formatId);
			
			if (!missing) {
				result = M.F(formatId);
			} else {
				result = null;
			}
			
			return result;
		}
		
		/// <summary>
		/// Reverse lookup: M.u is tested first, then the keys are scanned and the first key whose
		/// code is exactly equal is returned. Otherwise the result is null. Every code in M is
		/// distinct, so w("0%") can only give "9".
		/// </summary>
		public static string w(string formatCode) {
			bool missing = !M.u(formatCode);
			
			if (!missing) {
				foreach (string key in M.m()) {
					missing = !M.F(key).Equals(formatCode);
					
					if (!missing) {
						return key;
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// The category table is tried first. On a miss, a code for which CMJ.uj returns "date" is
		/// still reported as Date&amp;Time, and anything else gives "Unknown". For example,
		/// S("#,##0") gives Number.
		/// </summary>
		public static string S(string formatCode) {
			string result;
			bool missing = !l.i(formatCode);
			
			if (!missing) {
				result = l.F(formatCode);
			} else {
				missing = !CMJ.uj(formatCode).Equals("date");
				
				if (!missing) {
					result = "Date&Time";
				} else {
					result = "Unknown";
				}
				
			}
			
			return result;
		}
		
		/// <summary>
		/// Each test returns as soon as it matches, so at most one action runs per call; container
		/// names set section, and the font, fill, border and xf names start a fresh current object.
		/// </summary>
		protected internal override void cR(string ns, string name, string qualifiedName, bool isEmpty) {
			bool skip;
			skip = !name.Equals("cellStyleXfs");
			
			if (!skip) {
				section = 1;
				
				return;
			}
			
			skip = !name.Equals("cellXfs");
			
			if (!skip) {
				section = 2;
				
				return;
			}
			
			skip = !name.Equals("fonts");
			
			if (!skip) {
				section = 4;
				
				return;
			}
			
			skip = !name.Equals("fills");
			
			if (!skip) {
				section = 5;
				
				return;
			}
			
			skip = !name.Equals("borders");
			
			if (!skip) {
				section = 3;
				
				return;
			}
			
			skip = !name.Equals("numFmts");
			
			if (!skip) {
				section = 6;
				
				return;
			}
			
			// Side names switch section only while inside borders (section 3), so a left, right,
			// top or bottom element elsewhere does not disturb the section.
			skip = !name.Equals("left") || !(section == 3);
			
			if (!skip) {
				section = 7;
				
				return;
			}
			
			skip = !name.Equals("right") || !(section == 3);
			
			if (!skip) {
				section = 8;
				
				return;
			}
			
			skip = !name.Equals("top") || !(section == 3);
			
			if (!skip) {
				section = 9;
				
				return;
			}
			
			skip = !name.Equals("bottom") || !(section == 3);
			
			if (!skip) {
				section = 10;
				
				return;
			}
			
			// Font creation is not gated by section; cs adds the font to fonts only when section
			// is 4.
			skip = !name.Equals("font");
			
			if (!skip) {
				currentFont = new CfC();
				
				return;
			}
			
			skip = !name.Equals("fill");
			
			if (!skip) {
				currentFill = new CfW();
				
				return;
			}
			
			skip = !name.Equals("border");
			
			if (!skip) {
				currentBorder = new CfI();
				
				return;
			}
			
			skip = !name.Equals("xf");
			
			if (!skip) {
				this.currentXf = new CfS();
				
				return;
			}
			
			// Every name in this list is one whose content cs later takes whole with q(), so E()
			// is called for exactly those elements as they begin.
			skip = !name.Equals("gradientFill") && !name.Equals("start") && !name.Equals("end") && !name.Equals("vertical") && !name.Equals("horizontal") && !name.Equals("diagonal") && !name.Equals("protection") && !name.Equals("extLst") && !name.Equals("cellStyles") && !name.Equals("colors") && !name.Equals("dxfs") && !name.Equals("tableStyles");
			
			if (!skip) {
				E();
			}
			
		}
		
		/// <summary>
		/// One long if/else chain, so at most one branch runs per call. Closing a container resets
		/// section to 0; child names are matched only in their own section, and they copy values
		/// read with T, or text from q(), into the current object.
		/// </summary>
		protected internal override void cs(string ns, string name, string qualifiedName, bool isEmpty) {
			CfJ numFmt;
			CfS firstXf;
			CxH style;
			string formatCode;
			CfC font;
			double[] size;
			CfW fill;
			CfI border;
			bool skip;
			skip = !name.Equals("cellStyleXfs");
			
			if (!skip) {
				section = 0;
			} else {
				skip = !name.Equals("cellXfs");
				
				if (!skip) {
					section = 0;
				} else {
					skip = !name.Equals("fonts");
					
					if (!skip) {
						section = 0;
					} else {
						skip = !name.Equals("fills");
						
						if (!skip) {
							section = 0;
						} else {
							skip = !name.Equals("borders");
							
							if (!skip) {
								section = 0;
							} else {
								skip = !name.Equals("numFmts");
								
								if (!skip) {
									section = 0;
								} else {
									// Pairs the numFmtId and formatCode values into one entry of
									// numberFormats.
									skip = !name.Equals("numFmt") || !(section == 6);
									
									if (!skip) {
										numFmt = new CfJ(T("numFmtId"), T("formatCode"));
										
										this.numberFormats.F(numFmt);
									} else {
										skip = !name.Equals("font") || !(section == 4);
										
										if (!skip) {
											// The position at which the font is appended is the
											// fontId that xf records refer to; the fill and border
											// appends below work the same way.
											fonts.w(currentFont);
											
											currentFont = null;
										} else {
											skip = !name.Equals("sz") || !(section == 4);
											
											if (!skip) {
												currentFont.x = T("val");
											} else {
												skip = !name.Equals("name") || !(section == 4);
												
												if (!skip) {
													currentFont.w = T("val");
												} else {
													skip = !name.Equals("b") || !(section == 4);
													
													if (!skip) {
														// An empty val is stored as "1", so an element with
														// no val value counts as set; the i and strike
														// branches below follow the same rule.
														currentFont.C = T("val").Equals("") ? "1" : base.w("val");
													} else {
														skip = !name.Equals("i") || !(section == 4);
														
														if (!skip) {
															currentFont.F = T("val").Equals("") ? "1" : base.w("val");
														} else {
															skip = !name.Equals("strike") || !(section == 4);
															
															if (!skip) {
																currentFont.s = T("val").Equals("") ? "1" : base.w("val");
															} else {
																skip = !name.Equals("vertAlign") || !(section == 4);
																
																if (!skip) {
																	currentFont.b = T("val");
																} else {
																	skip = !name.Equals("u") || !(section == 4);
																	
																	if (!skip) {
																		// An empty val for u is stored as "single".
																		currentFont.L = T("val").Equals("") ? "single" : T("val");
																	} else {
																		skip = !name.Equals("color") || !(section == 4);
																		
																		if (!skip) {
																			// The colour is packed into one string of five
																			// key=value parts; a string with all parts empty,
																			// "auto=;indexed=;rgb=;tint=;theme=", is what
																			// BuildFill and G treat as no colour.
																			currentFont.i = CMJ.E("auto={0};indexed={1};rgb={2};tint={3};theme={4}", T("auto"), T("indexed"), T("rgb"), T("tint"), T("theme"));
																		} else {
																			skip = !name.Equals("charset") || !(section == 4);
																			
																			if (!skip) {
																				// The text of charset, family, outline, shadow,
																				// condense, extend and scheme elements is appended
																				// to n in the order they close.
																				currentFont.n += q();
																			} else {
																				skip = !name.Equals("family") || !(section == 4);
																				
																				if (!skip) {
																					currentFont.n += q();
																				} else {
																					skip = !name.Equals("outline") || !(section == 4);
																					
																					if (!skip) {
																						currentFont.n += q();
																					} else {
																						skip = !name.Equals("shadow") || !(section == 4);
																						
																						if (!skip) {
																							currentFont.n += q();
																						} else {
																							skip = !name.Equals("condense") || !(section == 4);
																							
																							if (!skip) {
																								currentFont.n += q();
																							} else {
																								skip = !name.Equals("extend") || !(section == 4);
																								
																								if (!skip) {
																									currentFont.n += q();
																								} else {
																									skip = !name.Equals("scheme") || !(section == 4);
																									
																									if (!skip) {
																										currentFont.n += q();
																									} else {
																										skip = !name.Equals("fill") || !(section == 5);
																										
																										if (!skip) {
																											fills.N(currentFill);
																											
																											currentFill = null;
																										} else {
																											skip = !name.Equals("patternFill") || !(section == 5);
																											
																											if (!skip) {
																												currentFill.E = T("patternType");
																											} else {
																												skip = !name.Equals("fgColor") || !(section == 5);
																												
																												if (!skip) {
																													currentFill.M = CMJ.E("auto={0};indexed={1};rgb={2};tint={3};theme={4}", T("auto"), T("indexed"), T("rgb"), T("tint"), T("theme"));
																												} else {
																													skip = !name.Equals("bgColor") || !(section == 5);
																													
																													if (!skip) {
																														currentFill.k = CMJ.E("auto={0};indexed={1};rgb={2};tint={3};theme={4}", T("auto"), T("indexed"), T("rgb"), T("tint"), T("theme"));
																													} else {
																														skip = !name.Equals("gradientFill") || !(section == 5);
																														
																														if (!skip) {
																															// The text of a gradientFill element inside fills is
																															// kept as a whole in X.
																															currentFill.X = q();
																														} else {
																															skip = !name.Equals("border") || !(section == 3);
																															
																															if (!skip) {
																																// The diagonalDown, diagonalUp and outline values
																																// set l, b and S only when they equal "1"; any other
																																// value leaves the CfI default.
																																skip = !T("diagonalDown").Equals("1");
																																
																																if (!skip) {
																																	currentBorder.l = true;
																																}
																																
																																skip = !T("diagonalUp").Equals("1");
																																
																																if (!skip) {
																																	currentBorder.b = true;
																																}
																																
																																skip = !T("outline").Equals("1");
																																
																																if (!skip) {
																																	currentBorder.S = true;
																																}
																																
																																borders.i(currentBorder);
																																
																																currentBorder = null;
																															} else {
																																skip = !name.Equals("left") || !(section == 7);
																																
																																if (!skip) {
																																	// The style is copied only when it is non-empty, and
																																	// section returns to 3 so that the next side or
																																	// border close is matched. The right, top and bottom
																																	// branches repeat this for e, U and v.
																																	skip = T("style").Length <= 0;
																																	
																																	if (!skip) {
																																		currentBorder.n.o = T("style");
																																	}
																																	
																																	section = 3;
																																} else {
																																	skip = !name.Equals("right") || !(section == 8);
																																	
																																	if (!skip) {
																																		skip = T("style").Length <= 0;
																																		
																																		if (!skip) {
																																			currentBorder.e.o = T("style");
																																		}
																																		
																																		section = 3;
																																	} else {
																																		skip = !name.Equals("top") || !(section == 9);
																																		
																																		if (!skip) {
																																			skip = T("style").Length <= 0;
																																			
																																			if (!skip) {
																																				currentBorder.U.o = T("style");
																																			}
																																			
																																			section = 3;
																																		} else {
																																			skip = !name.Equals("bottom") || !(section == 10);
																																			
																																			if (!skip) {
																																				skip = T("style").Length <= 0;
																																				
																																				if (!skip) {
																																					currentBorder.v.o = T("style");
																																				}
																																				
																																				section = 3;
																																			} else {
																																				skip = !name.Equals("start") || !(section == 3);
																																				
																																				if (!skip) {
																																					// The text of start, end, vertical and horizontal
																																					// elements inside a border is appended to u in
																																					// closing order.
																																					currentBorder.u += q();
																																				} else {
																																					skip = !name.Equals("end") || !(section == 3);
																																					
																																					if (!skip) {
																																						currentBorder.u += q();
																																					} else {
																																						skip = !name.Equals("vertical") || !(section == 3);
																																						
																																						if (!skip) {
																																							currentBorder.u += q();
																																						} else {
																																							skip = !name.Equals("horizontal") || !(section == 3);
																																							
																																							if (!skip) {
																																								currentBorder.u += q();
																																							} else {
																																								// A diagonal whose text trims to exactly
																																								// "<diagonal/>" is skipped, so an empty diagonal
																																								// adds nothing to u.
																																								skip = !name.Equals("diagonal") || section != 3 || q().Trim().Equals("<diagonal/>");
																																								
																																								if (!skip) {
																																									currentBorder.u += q();
																																								} else {
																																									// A colour is routed to a side by section 7 to 10; a
																																									// colour met in plain section 3 matches none of
																																									// these branches.
																																									skip = !name.Equals("color") || !(section == 7);
																																									
																																									if (!skip) {
																																										currentBorder.n.N = CMJ.E("auto={0};indexed={1};rgb={2};tint={3};theme={4}", T("auto"), T("indexed"), T("rgb"), T("tint"), T("theme"));
																																									} else {
																																										skip = !name.Equals("color") || !(section == 8);
																																										
																																										if (!skip) {
																																											currentBorder.e.N = CMJ.E("auto={0};indexed={1};rgb={2};tint={3};theme={4}", T("auto"), T("indexed"), T("rgb"), T("tint"), T("theme"));
																																										} else {
																																											skip = !name.Equals("color") || !(section == 9);
																																											
																																											if (!skip) {
																																												currentBorder.U.N = CMJ.E("auto={0};indexed={1};rgb={2};tint={3};theme={4}", T("auto"), T("indexed"), T("rgb"), T("tint"), T("theme"));
																																											} else {
																																												skip = !name.Equals("color") || !(section == 10);
																																												
																																												if (!skip) {
																																													currentBorder.v.N = CMJ.E("auto={0};indexed={1};rgb={2};tint={3};theme={4}", T("auto"), T("indexed"), T("rgb"), T("tint"), T("theme"));
																																												} else {
																																													// Parsed as (section != 1 && section != 2), so this
																																													// runs for an xf closing in cellStyleXfs or cellXfs.
																																													// Ids are stored as the raw strings, and each flag
																																													// is set only for the value "1".
																																													skip = !name.Equals("xf") || section != 1 && !(section == 2);
																																													
																																													if (!skip) {
																																														this.currentXf.f = T("numFmtId");
																																														
																																														this.currentXf.u = T("fontId");
																																														
																																														this.currentXf.P = T("fillId");
																																														
																																														this.currentXf.b = T("borderId");
																																														
																																														this.currentXf.j = T("xfId");
																																														
																																														skip = !T("quotePrefix").Equals("1");
																																														
																																														if (!skip) {
																																															this.currentXf.J = true;
																																														}
																																														
																																														skip = !T("pivotButton").Equals("1");
																																														
																																														if (!skip) {
																																															this.currentXf.Y = true;
																																														}
																																														
																																														skip = !T("applyNumberFormat").Equals("1");
																																														
																																														if (!skip) {
																																															this.currentXf.v = true;
																																														}
																																														
																																														skip = !T("applyFont").Equals("1");
																																														
																																														if (!skip) {
																																															this.currentXf.K = true;
																																														}
																																														
																																														skip = !T("applyFill").Equals("1");
																																														
																																														if (!skip) {
																																															this.currentXf.o = true;
																																														}
																																														
																																														skip = !T("applyBorder").Equals("1");
																																														
																																														if (!skip) {
																																															this.currentXf.M = true;
																																														}
																																														
																																														skip = !T("applyAlignment").Equals("1");
																																														
																																														if (!skip) {
																																															this.currentXf.a = true;
																																														}
																																														
																																														skip = !T("applyProtection").Equals("1");
																																														
																																														if (!skip) {
																																															this.currentXf.L = true;
																																														}
																																														
																																														// The section decides the target list: 1 goes to
																																														// cellStyleXfs and 2 to cellXfs.
																																														skip = !(section == 1);
																																														
																																														if (!skip) {
																																															cellStyleXfs.Add(this.currentXf);
																																														} else {
																																															cellXfs.C(this.currentXf);
																																														}
																																														
																																														this.currentXf = null;
																																													} else {
																																														// Alignment values write into currentXf, so the
																																														// alignment element must close inside an open xf.
																																														skip = !name.Equals("alignment") || section != 1 && !(section == 2);
																																														
																																														if (!skip) {
																																															skip = !T("wrapText").Equals("1");
																																															
																																															if (!skip) {
																																																this.currentXf.X = true;
																																															}
																																															
																																															skip = !T("justifyLastLine").Equals("1");
																																															
																																															if (!skip) {
																																																this.currentXf.w = true;
																																															}
																																															
																																															skip = !T("shrinkToFit").Equals("1");
																																															
																																															if (!skip) {
																																																this.currentXf.h = true;
																																															}
																																															
																																															this.currentXf.Q = T("textRotation");
																																															
																																															this.currentXf.t = T("horizontal");
																																															
																																															this.currentXf.g = T("vertical");
																																															
																																															this.currentXf.D = T("indent");
																																															
																																															this.currentXf.m = T("relativeIndent");
																																															
																																															this.currentXf.V = T("readingOrder");
																																														} else {
																																															skip = !name.Equals("protection") || section != 1 && !(section == 2);
																																															
																																															if (!skip) {
																																																this.currentXf.l = q();
																																															} else {
																																																skip = !name.Equals("extLst") || section != 1 && !(section == 2);
																																																
																																																if (!skip) {
																																																	this.currentXf.x = q();
																																																} else {
																																																	// Builds defaultStyle from cellStyleXfs entry 0. The
																																																	// font, fill and border are looked up by that
																																																	// entry's ids, so those lists must already be filled
																																																	// when cellStyles closes, which matches the order X
																																																	// writes them in. cellStylesXml is captured even
																																																	// when no entry exists.
																																																	skip = !name.Equals("cellStyles");
																																																	
																																																	if (!skip) {
																																																		skip = cellStyleXfs.h() <= 0;
																																																		
																																																		if (!skip) {
																																																			firstXf = (CfS)cellStyleXfs.m(0);
																																																			style = new CxH();
																																																			formatCode = this.numberFormats.L(firstXf.f);
																																																			style.rW(formatCode);
																																																			font = (CfC)fonts.u(Okb.m(firstXf.u));
																																																			style.K(font.w);
																																																			// The one-element array receives the parsed size;
																																																			// the size is applied only when CMJ.q returns true,
																																																			// otherwise the style keeps its own value.
																																																			double[] sizeBuffer = new double[1];
																																																			size = sizeBuffer;
																																																			skip = !CMJ.q(font.x, size);
																																																			
																																																			if (!skip) {
																																																				style.i(size[0]);
																																																			}
																																																			
																																																			style.rc(CMJ.G(font.C, font.F));
																																																			style.N(CMJ.i(font.s, font.b));
																																																			style.Z(font.i);
																																																			style.rQ(CMJ.r(font.L));
																																																			fill = (CfW)fills.V(Okb.m(firstXf.P));
																																																			style.P(fill.k);
																																																			style.rr(fill.M);
																																																			// An empty pattern type leaves the style's pattern
																																																			// unchanged.
																																																			skip = fill.E.Equals("");
																																																			
																																																			if (!skip) {
																																																				style.rv(fill.E);
																																																			}
																																																			
																																																			border = (CfI)borders.G(Okb.m(firstXf.b));
																																																			style.rt(CMJ.V(border.n.o));
																																																			style.rM(border.n.N);
																																																			style.rA(CMJ.V(border.e.o));
																																																			style.rG(border.e.N);
																																																			style.rB(CMJ.V(border.U.o));
																																																			style.re(border.U.N);
																																																			style.X(CMJ.V(border.v.o));
																																																			style.h(border.v.N);
																																																			style.rP(firstXf.X);
																																																			style.rJ(firstXf.Q.Equals("") ? 0 : Okb.m(firstXf.Q));
																																																			style.rh(firstXf.l);
																																																			style.G(CMJ.w(firstXf.t));
																																																			style.r(CMJ.S(firstXf.g));
																																																			// defaultStyle is assigned only when rf(CxH.U)
																																																			// returns false for the built style.
																																																			skip = style.rf(CxH.U);
																																																			
																																																			if (!skip) {
																																																				defaultStyle = style;
																																																			}
																																																		}
																																																		
																																																		cellStylesXml = q();
																																																	} else {
																																																		// colors, dxfs, tableStyles and extLst are captured
																																																		// only at section 0; an extLst inside an xf was
																																																		// already taken by the branch above.
																																																		skip = !name.Equals("colors") || section != 0;
																																																		
																																																		if (!skip) {
																																																			colorsXml = q();
																																																		} else {
																																																			skip = !name.Equals("dxfs") || section != 0;
																																																			
																																																			if (!skip) {
																																																				dxfsXml = q();
																																																			} else {
																																																				skip = !name.Equals("tableStyles") || section != 0;
																																																				
																																																				if (!skip) {
																																																					tableStylesXml = q();
																																																				} else {
																																																					skip = !name.Equals("extLst") || section != 0;
																																																					
																																																					if (!skip) {
																																																						extLstXml = q();
																																																					}
																																																				}
																																																			}
																																																		}
																																																	}
																																																}
																																															}
																																														}
																																													}
																																												}
																																											}
																																										}
																																									}
																																								}
																																							}
																																						}
																																					}
																																				}
																																			}
																																		}
																																	}
																																}
																															}
																														}
																													}
																												}
																											}
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Inverse of the border parse: n, e, U and v take the left, right, top and bottom values,
		/// with the side style passed through CMJ.o and the colour string copied as it is.
		/// </summary>
		private CfI BuildBorder(CxH style) {
			CfI border = new CfI();  
			border.n.o = CMJ.o(style.tw());
			border.n.N = style.tQ();
			border.e.o = CMJ.o(style.tO());
			border.e.N = style.tD();
			border.U.o = CMJ.o(style.tg());
			border.U.N = style.ty();
			border.v.o = CMJ.o(style.r());
			border.v.N = style.u();
			CfI result;
			result = border;
			return result;
		}
		
		/// <summary>
		/// Inverse of the font parse. j() values 0 to 5 set s and b as follows: 0 gives "0", 1
		/// gives "1", 2 gives "0" with superscript, 3 gives "0" with subscript, 4 gives "1" with
		/// superscript, and 5 gives "1" with subscript. Any other value leaves both at the CfC
		/// defaults.
		/// </summary>
		private CfC BuildFont(CxH style) {
			CfC font = new CfC();  
			font.w = style.b();
			font.x = string.Concat(style.V());
			CfC result;
			bool notMatched;
			notMatched = !(style.j() == 0);
			
			if (!notMatched) {
				font.s = "0";
			} else {
				notMatched = !(style.j() == 1);
				
				if (!notMatched) {
					font.s = "1";
				} else {
					notMatched = !(style.j() == 5);
					
					if (!notMatched) {
						font.s = "1";
						
						font.b = "subscript";
					} else {
						notMatched = !(style.j() == 4);
						
						if (!notMatched) {
							font.s = "1";
							
							font.b = "superscript";
						} else {
							notMatched = !(style.j() == 2);
							
							if (!notMatched) {
								font.s = "0";
								
								font.b = "superscript";
							} else {
								notMatched = !(style.j() == 3);
								
								if (!notMatched) {
									font.s = "0";
									
									font.b = "subscript";
								}
							}
						}
					}
				}
			}
			
			// P() is read as two bits: bit 0 sets C (the b element) and bit 1 sets F (the i
			// element). So 3 sets both to "1", and values outside 0 to 3 leave the defaults.
			notMatched = !(style.P() == 0);
			
			if (!notMatched) {
				font.C = "0";
				
				font.F = "0";
			} else {
				notMatched = !(style.P() == 1);
				
				if (!notMatched) {
					font.C = "1";
					
					font.F = "0";
				} else {
					notMatched = !(style.P() == 2);
					
					if (!notMatched) {
						font.C = "0";
						
						font.F = "1";
					} else {
						notMatched = !(style.P() == 3);
						
						if (!notMatched) {
							font.C = "1";
							
							font.F = "1";
						}
					}
				}
			}
			
			// te() values 0 to 4 map to none, single, double, singleAccounting and
			// doubleAccounting; any other value leaves L unchanged.
			notMatched = !(style.te() == 0);
			
			if (!notMatched) {
				font.L = "none";
			} else {
				notMatched = !(style.te() == 1);
				
				if (!notMatched) {
					font.L = "single";
				} else {
					notMatched = !(style.te() == 2);
					
					if (!notMatched) {
						font.L = "double";
					} else {
						notMatched = !(style.te() == 3);
						
						if (!notMatched) {
							font.L = "singleAccounting";
						} else {
							notMatched = !(style.te() == 4);
							
							if (!notMatched) {
								font.L = "doubleAccounting";
							}
						}
					}
				}
			}
			
			font.i = style.a();
			result = font;
			return result;
		}
		
		/// <summary>
		/// A pattern of "none" is raised to "solid" when either colour differs from the all-empty
		/// colour string. For example, "none" with an rgb foreground becomes "solid", while "none"
		/// with both colours empty stays "none".
		/// </summary>
		private CfW BuildFill(CxH style) {
			CfW fill = new CfW();      
			fill.M = style.ti();
			fill.k = style.F();
			fill.E = style.tt();
			CfW result;
			bool flag;
			flag = !fill.E.Equals("none");
			
			if (!flag) {
				flag = fill.k.Equals("auto=;indexed=;rgb=;tint=;theme=") && fill.M.Equals("auto=;indexed=;rgb=;tint=;theme=");
				
				if (!flag) {
					fill.E = "solid";
				}
			}
			
			result = fill;
			return result;
		}
		
		/// <summary>
		/// Empties the lists, the captured cellStyles, dxfs, tableStyles and extLst text, and both
		/// caches, so another stylesheet can be read into this instance.
		/// </summary>
		public void N() {
			fonts.C();
			fills.j();
			borders.V();
			cellXfs.V();
			
			this.numberFormats.P();
			cellStyleXfs.Clear();
			
			cellStylesXml = null;
			dxfsXml = null;
			tableStylesXml = null;
			extLstXml = null;
			cachedIndex = -1;
			cachedStyle = null;
			lastStyleIndex = -1;
			lastStyle = null;
			j = 200;
		}
		
		/// <summary>
		/// Returns null when no cellStyles close has built a default, or when the built style was
		/// rejected by rf(CxH.U).
		/// </summary>
		public CxH o() {
			CxH style = defaultStyle;
			return style;
		}
		
		/// <summary>
		/// Seeds the lists from the default style, or from CxH.U when there is none, and appends
		/// its xf to cellXfs. After that it registers a gray125 fill, which comes after the default
		/// fill. u calls this when cellXfs is empty.
		/// </summary>
		public void G() {
			CxH style = defaultStyle == null ? CxH.U : defaultStyle;
			CfI border = BuildBorder(style);
			CfW fill = BuildFill(style);
			CfC font = BuildFont(style);
			// The id is left empty, and numberFormats.a supplies the id that goes into the xf.
			CfJ numFmt = new CfJ("", style.tS());
			// L, r and m each return the index the entry ends up at, and the xf stores those
			// indexes as strings.
			int borderIndex = borders.L(border);
			int fontIndex = fonts.r(font);
			int fillIndex = fills.m(fill);
			CfS xf = new CfS();
			xf.b = string.Concat(borderIndex);
			xf.P = string.Concat(fillIndex);
			xf.u = string.Concat(fontIndex);
			xf.f = this.numberFormats.a(numFmt);
			
			cellXfs.b(xf);
			
			CfW grayFill = new CfW();
			grayFill.E = "gray125";
			grayFill.M = "auto=;indexed=;rgb=;tint=;theme=";
			grayFill.k = "auto=;indexed=;rgb=;tint=;theme=";
			grayFill.X = "";
			
			fills.m(grayFill);
		}
		
		/// <summary>
		/// Writes the stylesheet in a fixed order: numFmts, fonts, fills, borders, cellStyleXfs,
		/// cellXfs, cellStyles, dxfs, tableStyles, colors and extLst. Each count comes from its
		/// collection, and fallbacks are used where nothing was captured.
		/// </summary>
		public string X() {
			OJa builder = new OJa();
			builder.kO("<styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\">");
			builder.kO(CMJ.m("<numFmts count=\"{0}\">", this.numberFormats.b()));
			builder.kO(this.numberFormats.i());
			builder.kO("</numFmts>");
			builder.kO(CMJ.m("<fonts count=\"{0}\">", fonts.q()));
			builder.kO(fonts.u());
			builder.kO("</fonts>");
			builder.kO(CMJ.m("<fills count=\"{0}\">", fills.N()));
			builder.kO(fills.q());
			builder.kO("</fills>");
			builder.kO(CMJ.m("<borders count=\"{0}\">", borders.a()));
			builder.kO(borders.r());
			builder.kO("</borders>");
			
			int index;
			CfS xf;
			string result;
			// With no cellStyleXfs, one placeholder xf pointing at format, font, fill and border 0
			// is written.
			bool missing = !(cellStyleXfs.h() == 0);
			
			if (!missing) {
				builder.kO("  <cellStyleXfs count=\"1\"> <xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" /></cellStyleXfs>");
			} else {
				builder.kO(CMJ.m("<cellStyleXfs count=\"{0}\">", cellStyleXfs.h()));
				
				for (index = 0; index < cellStyleXfs.h(); index++) {
					xf = (CfS)cellStyleXfs.m(index);
					
					xf.i(builder);
				}
				
				builder.kO("</cellStyleXfs>");
			}
			
			builder.kO(CMJ.m("<cellXfs count=\"{0}\">", cellXfs.E()));
			builder.kO(cellXfs.F());
			builder.kO("</cellXfs>");
			missing = !(cellStylesXml == null);
			
			if (!missing) {
				builder.kO(" <cellStyles count=\"1\"><cellStyle name=\"Normal\" xfId=\"0\" builtinId=\"0\" /></cellStyles>");
			} else {
				builder.kO(cellStylesXml);
			}
			
			// When no dxfs text was captured, the fallback writes both an empty dxfs element and a
			// tableStyles element with default table and pivot styles.
			missing = !(dxfsXml == null);
			
			if (!missing) {
				builder.kO("<dxfs count=\"0\" /><tableStyles count=\"0\" defaultTableStyle=\"TableStyleMedium9\" defaultPivotStyle=\"PivotStyleLight16\" />");
			} else {
				builder.kO(dxfsXml);
			}
			
			// tableStyles, colors and extLst are written only when their text was captured, and in
			// that order.
			missing = tableStylesXml == null;
			
			if (!missing) {
				builder.kO(tableStylesXml);
			}
			
			missing = colorsXml == null;
			
			if (!missing) {
				builder.kO(colorsXml);
			}
			
			missing = extLstXml == null;
			
			if (!missing) {
				builder.kO(extLstXml);
			}
			
			builder.kO("</styleSheet>");
			result = builder.V();
			return result;
		}
		
		/// <summary>
		/// Turns a cellXfs index into a CxH. A cache hit returns cachedStyle.tF(); otherwise the xf
		/// is read and its parts are applied. Font, fill or border id "0" is skipped, so for
		/// example fontId "0" with fillId "2" applies only fill 2 and leaves the CxH defaults for
		/// font and border.
		/// </summary>
		public CxH u(int index) {
			bool skip = !(index == cachedIndex);
			CxH result;
			if (!skip) {
				result = cachedStyle.tF();
			} else {
				// An empty cellXfs list is seeded by G before the lookup.
				skip = !(cellXfs.E() == 0);
				
				if (!skip) {
					this.G();
				}
				
				CfS xf = (CfS)cellXfs.P(index);
				CxH style = new CxH();
				// An id with no format code gives an empty code instead of null.
				string formatCode = this.numberFormats.L(xf.f) ?? "";
				style.rW(formatCode);
				skip = xf.u.Equals("0");
				
				if (!skip) {
					CfC font = (CfC)fonts.u(Okb.m(xf.u));
					style.K(font.w);
					double[] sizeBuffer = new double[1];
					double[] size = sizeBuffer;
					skip = !CMJ.q(font.x, size);
					
					if (!skip) {
						style.i(size[0]);
					}
					
					style.rc(CMJ.G(font.C, font.F));
					style.N(CMJ.i(font.s, font.b));
					style.Z(font.i);
					style.rQ(CMJ.r(font.L));
				}
				
				skip = xf.P.Equals("0");
				
				if (!skip) {
					CfW fill = (CfW)fills.V(Okb.m(xf.P));
					style.P(fill.k);
					style.rr(fill.M);
					skip = fill.E.Equals("");
					
					if (!skip) {
						style.rv(fill.E);
					}
				}
				
				skip = xf.b.Equals("0");
				
				if (!skip) {
					CfI border = (CfI)borders.G(Okb.m(xf.b));
					style.rt(CMJ.V(border.n.o));
					style.rM(border.n.N);
					style.rA(CMJ.V(border.e.o));
					style.rG(border.e.N);
					style.rB(CMJ.V(border.U.o));
					style.re(border.U.N);
					style.X(CMJ.V(border.v.o));
					style.h(border.v.N);
				}
				
				style.rP(xf.X);
				// An empty textRotation is taken as 0.
				style.rJ(xf.Q.Equals("") ? 0 : Okb.m(xf.Q));
				style.rh(xf.l);
				style.G(CMJ.w(xf.t));
				style.r(CMJ.S(xf.g));
				// The cache is updated only after a full build, so a later call with the same
				// index takes the hit path above.
				cachedIndex = index;
				cachedStyle = style.tF();
				result = style;
			}
			
			return result;
		}
		
		/// <summary>
		/// Registers a style and returns its cellXfs index, the inverse of u. The previous result
		/// is reused when rf(lastStyle) returns true. Otherwise only the parts flagged in style.S()
		/// are registered, and the others keep the CfS defaults.
		/// </summary>
		public int r(CxH style) {
			bool skip = !style.rf(this.lastStyle);
			int result;
			if (!skip) {
				result = lastStyleIndex;
			} else {
				int flags = style.S();
				// The six masks split bits 0 to 15 with no overlap: font uses bits 3 to 6, 12 and
				// 13; fill uses 7, 8 and 14; border uses 9; number format uses 2; alignment uses
				// 0, 1, 10 and 11; protection uses 15. For example, flags 516 sets only hasBorder
				// and hasNumberFormat.
				bool hasFont = (12408 & flags) > 0;
				bool hasFill = (16768 & flags) > 0;
				bool hasBorder = (512 & flags) > 0;
				bool hasNumberFormat = (4 & flags) > 0;
				bool hasAlignment = (3075 & flags) > 0;
				bool hasProtection = (32768 & flags) > 0;
				CfS xf = new CfS();
				skip = !hasFont;
				
				if (!skip) {
					int fontIndex = fonts.r(BuildFont(style));
					xf.u = string.Concat(fontIndex);
					// Each apply flag is set only when the registered index is not 0, so a part
					// that lands on entry 0 gets no apply flag; the number format uses id "0" in
					// the same way.
					xf.K = !(fontIndex == 0);
				}
				
				skip = !hasFill;
				
				if (!skip) {
					int fillIndex = fills.m(BuildFill(style));
					xf.P = string.Concat(fillIndex);
					xf.o = !(fillIndex == 0);
				}
				
				skip = !hasBorder;
				
				if (!skip) {
					int borderIndex = borders.L(BuildBorder(style));
					xf.b = string.Concat(borderIndex);
					xf.M = !(borderIndex == 0);
				}
				
				skip = !hasNumberFormat;
				
				if (!skip) {
					string formatId = this.numberFormats.a(new CfJ("", style.tS()));
					xf.f = formatId;
					xf.v = !xf.f.Equals("0");
				}
				
				skip = !hasAlignment;
				
				if (!skip) {
					// Rotation is stored only when tl() is positive; zero or negative values leave
					// Q empty.
					skip = style.tl() <= 0;
					
					if (!skip) {
						xf.Q = string.Concat(style.tl());
					}
					
					xf.X = style.tK();
					xf.t = CMJ.E(style.K());
					xf.g = CMJ.a(style.D());
					// Alignment counts as applied when wrap is on or any of rotation, vertical or
					// horizontal is non-empty.
					xf.a = xf.X || !xf.Q.Equals("") || !xf.g.Equals("") || !xf.t.Equals("");
				}
				
				skip = !hasProtection;
				
				if (!skip) {
					xf.l = style.tH();
				}
				
				// lastStyle and lastStyleIndex are updated together, so the shortcut at the top
				// always returns the index made for the stored style.
				this.lastStyle = style.tF();
				lastStyleIndex = cellXfs.b(xf);
				result = lastStyleIndex;
			}
			
			return result;
		}
	}
}
