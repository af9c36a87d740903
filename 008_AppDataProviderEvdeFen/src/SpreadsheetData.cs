/*
 * Converts between DateTime values and spreadsheet day serials, supplies rounding and statistics
 * helpers, turns criterion values such as ">5" or "a*b" into matchers, and reads workbook parts as
 * element streams. Each part reader derives from XmlPartHandler and attaches its package to one
 * part path. The package's TrySend drives parsing, which calls back into OnStartElement,
 * AppendText and OnEndElement. A WorksheetReader resolves its part path through WorkbookPartReader
 * (sheet name to relation id) and RelationshipsReader (id to target), so those lookups work only
 * after their parts are read. It then pulls cells in batches, asking StylesReader for format codes
 * and SharedStringsReader for shared text.
 */
using System;

namespace App.DataProvider.EvdeFen {
	/// <summary>
	/// Wraps one mutable DateTime and the invariant culture's calendar. The instance methods read
	/// or change that date. The static converters build their own instance, so they never touch
	/// Instance.
	/// </summary>
	internal sealed class DateSerial {
		private System.Globalization.Calendar calendar;
		private System.DateTime date;

		/// <summary>
		/// Instance is one shared object: SetDate, CreateDate, AddMonths and AddDays change its
		/// date for every caller that holds it, so callers that interleave on it see each other's
		/// changes.
		/// </summary>
		public static DateSerial Instance = new DateSerial();
		private DateSerial() {
			calendar = System.Globalization.CultureInfo.InvariantCulture.Calendar;
		}

		public int Year() {
			int a = this.date.Year;
			return a;
		}

		public int Day() {
			int a = this.date.Day;
			return a;
		}

		public int Month() {
			int a = this.date.Month;
			return a;
		}

		/// <summary>
		/// a and b are cast straight to CalendarWeekRule and DayOfWeek, so callers pass those
		/// enums' numeric values; for example, 0 and 0 mean FirstDay with weeks starting on Sunday.
		/// </summary>
		public int WeekOfYear(int a, int b) {
			int c = this.calendar.GetWeekOfYear(this.date, (System.Globalization.CalendarWeekRule) a, (System.DayOfWeek) b);
			return c;
		}

		public int DayOfWeekNumber() {
			// DayOfWeek counts Sunday as 0, so the +1 gives Sunday 1 through Saturday 7.
			int a = (int) this.date.DayOfWeek + 1;
			return a;
		}

		public System.DateTime SetDate(System.DateTime a) {
			this.date = a;
			System.DateTime b = this.date;
			return b;
		}

		/// <summary>
		/// Arguments are year, month, day, hour, minute and second. Out-of-range values make the
		/// DateTime constructor throw ArgumentOutOfRangeException before the stored date changes.
		/// </summary>
		public System.DateTime CreateDate(int a, int b, int c, int e, int h, int l) {
			this.date = new System.DateTime(a, b, c, e, h, l);
			System.DateTime n = this.date;
			return n;
		}

		/// <summary>
		/// DateTime.AddMonths clamps the day to the target month's length, so one month after the
		/// 31st of January lands on the last day of February.
		/// </summary>
		public void AddMonths(int a) {
			this.date = this.date.AddMonths(a);
		}

		public void AddDays(int a) {
			this.date = this.date.AddDays((double) a);
		}

		/// <summary>
		/// 864000000000 is the number of ticks in one day, so the remainder is the time past
		/// midnight; 06:00 gives 216000000000.
		/// </summary>
		public long TimeOfDayTicks() {
			long a = DateSerial.GetTicks(this.GetDate());
			long b = a % 864000000000L;
			return b;
		}

		public long TotalTicks() {
			long a = DateSerial.GetTicks(this.GetDate());
			return a;
		}

		public System.DateTime GetDate() {
			System.DateTime a = this.date;
			return a;
		}

		/// <summary>
		/// Subtracting the time-of-day ticks from the total leaves midnight of the same day, so
		/// 13:30 on any day becomes 00:00 of that day.
		/// </summary>
		public System.DateTime TruncatedDate() {
			System.DateTime a = DateSerial.FromTicks(this.TotalTicks() - this.TimeOfDayTicks());
			return a;
		}

		public static System.DateTime Now() {
			System.DateTime a = System.DateTime.Now;
			return a;
		}

		public int DaysInMonth() {
			int a = this.calendar.GetDaysInMonth(this.date.Year, this.date.Month);
			return a;
		}

		/// <summary>
		/// Serials above 2.95846599E+06 return DateTime.MaxValue. With b set, 1462 is added first.
		/// Any serial still below 60 is then raised by one before XmlText.sX turns it into a
		/// DateTime, so 59 reaches sX as 60 while 61 passes unchanged.
		/// </summary>
		public static System.DateTime FromSerial(double a, bool b) {
			System.DateTime c;
			bool e = !(a > 2.95846599E+06);
			if (!e) {
				c = System.DateTime.MaxValue;
			}
			else {
				e = !b;
				if (!e) {
					a += 1462d;
				}
				e = !(a < 60d);
				if (!e) {
					a++;
				}
				c = XmlText.sX(a);
			}
			return c;
		}

		/// <summary>
		/// In 1904 mode (b true), the result is the number of days since 1904-01-01 midnight,
		/// fractional for times of day, and -1 for earlier dates.
		/// </summary>
		public static double ToSerial(System.DateTime a, bool b) {
			DateSerial c = new DateSerial();
			long e, h;
			double l;
			System.DateTime n;
			long q, r;
			double s, v;
			bool w = !b;
			if (!w) {
				e = DateSerial.GetTicks(c.CreateDate(1904, 1, 1, 0, 0, 0));
				h = DateSerial.GetTicks(a);
				l = DateSerial.TicksToDays(h - e);
				w = !(l < 0d);
				if (!w) {
					v = -1d;
				}
				else {
					v = l;
				}
			}
			else {
				// Dates after 1900-03-01 midnight are counted from 1899-12-30 and earlier ones
				// from 1899-12-31, so serial 60 is never produced: 1900-02-28 gives 59 and
				// 1900-03-02 gives 62.
				e = DateSerial.GetTicks(c.CreateDate(1900, 3, 1, 0, 0, 0));
				h = DateSerial.GetTicks(a);
				l = DateSerial.TicksToDays(h - e);
				w = !(l > 0d);
				if (!w) {
					n = c.CreateDate(1899, 12, 30, 0, 0, 0);
				}
				else {
					n = c.CreateDate(1899, 12, 31, 0, 0, 0);
				}
				// Anything later than 9999-12-31 23:59:59, which is only the last fraction of a
				// second DateTime can hold, returns -1.
				q = DateSerial.GetTicks(c.CreateDate(9999, 12, 31, 23, 59, 59));
				l = DateSerial.TicksToDays(q - h);
				w = !(l < 0d);
				if (!w) {
					v = -1d;
				}
				else {
					r = h - DateSerial.GetTicks(n);
					l = DateSerial.TicksToDays(r);
					// Dates before 1899-12-31 give a negative day count here and return -1.
					w = !(l < 0d);
					if (!w) {
						v = -1d;
					}
					else {
						s = l;
						c.SetDate(a);
						// At exactly 1900-03-01 midnight the earlier base applies and gives 60.
						// This step raises it to 61, so it follows 59 and precedes 62.
						w = c.Year() != 1900 || c.Month() != 3 || !(c.Day() == 1);
						if (!w) {
							s++;
						}
						v = s;
					}
				}
			}
			return v;
		}

		/// <summary>
		/// The factor is 1 / 864000000000, the reciprocal of ticks per day, so 432000000000 ticks
		/// become 0.5 days.
		/// </summary>
		public static double TicksToDays(long a) {
			double b = (double) a * 1.1574074074074074E-12;
			return b;
		}

		private static long GetTicks(System.DateTime a) {
			long b = a.Ticks;
			return b;
		}

		private static System.DateTime FromTicks(long a) {
			System.DateTime b = new System.DateTime(a);
			return b;
		}
	}

	/// <summary>
	/// Static helpers for floating-point rounding, powers of ten, integer GCD, hyperbolic tangent
	/// and variance. The only state they share is the PowersOfTen table.
	/// </summary>
	internal sealed class NumericHelper {
		
		/// <summary>
		/// Holds 10^0 through 10^15. PowerOfTen reads from it and falls back to Math.Pow for
		/// negative exponents or exponents of 16 and above.
		/// </summary>
		public static double[] PowersOfTen = new double[]{1d, 10d, 1e+02, 1e+03, 1e+04, 1e+05, 1e+06, 1e+07, 1e+08, 1.0E+09, 1E+10, 1E+11, 1E+12, 1E+13, 1.0E+14, 1E+15};

		/// <summary>
		/// Exact equality returns true at once. Otherwise the difference must be below |b| /
		/// 2.81474976710656E+14 (2^48), a tolerance relative to b, so when b is 0 only an exact
		/// match counts.
		/// </summary>
		public static bool ApproxEquals(double b, double c) {
			bool e;
			bool h = !(b == c);
			if (!h) {
				e = true;
			}
			else {
				e = System.Math.Abs(b - c) < System.Math.Abs(b) / 2.81474976710656E+14;
			}
			return e;
		}

		/// <summary>
		/// Math.Ceiling jumps to the next integer when rounding error leaves b just above an
		/// integer; if b is within ApproxEquals of ceiling - 1, that lower integer is returned. For
		/// example, 3.0000000000000004 has ceiling 4, but it differs from 3 by about 4.4e-16, below
		/// 3 / 2^48 ≈ 1.07e-14, so 3 is returned.
		/// </summary>
		public static double CeilingSafe(double b) {
			double c = System.Math.Ceiling(b);
			double e;
			bool h = !NumericHelper.ApproxEquals(b, c - 1d);
			if (!h) {
				e = (c - 1d);
			}
			else {
				e = c;
			}
			return e;
		}

		/// <summary>
		/// Mirror of CeilingSafe: 2.9999999999999996 floors to 2 but lies within tolerance of 3, so
		/// 3 is returned.
		/// </summary>
		public static double FloorSafe(double b) {
			double c = System.Math.Floor(b);
			double e;
			bool h = !NumericHelper.ApproxEquals(b, c + 1d);
			if (!h) {
				e = (c + 1d);
			}
			else {
				e = c;
			}
			return e;
		}

		public static double PowerOfTen(int b) {
			double c;
			bool e = b < 0 || !(b < NumericHelper.PowersOfTen.Length);
			if (!e) {
				c = NumericHelper.PowersOfTen[b];
			}
			else {
				c = System.Math.Pow(1e+01, (double) b);
			}
			return c;
		}

		/// <summary>
		/// Euclid's algorithm: Gcd(12, 18) steps through (18, 12), (12, 6) and (6, 0) and returns
		/// 6. A zero first argument returns the second unchanged. Signs follow the % operator, so
		/// negative inputs can give a negative result.
		/// </summary>
		public static int Gcd(int b, int c) {
			int e, h;
			bool j = b != 0;
			if (!j) {
				h = c;
			}
			else {
				while (c != 0) {
					e = c;
					c = b % c;
					b = e;
				}
				h = b;
			}
			return h;
		}

		/// <summary>
		/// Computes (e^b - e^-b) / (e^b + e^-b) from two Math.Pow calls; b = 0 gives 0 / 2 = 0.
		/// </summary>
		public static double Tanh(double b) {
			double c = System.Math.Pow(2.718281828459045, b);
			double e = System.Math.Pow(2.718281828459045, -b);
			double h = (c - e) / (c + e);
			return h;
		}

		/// <summary>
		/// Sample standard deviation: the square root of ScaledVarianceNumerator / (n(n-1)). Null
		/// input or fewer than two values give NaN. For {1, 2, 3} the numerator is 6 and the result
		/// is sqrt(6 / 6) = 1.
		/// </summary>
		public static double SampleStdDev(double[] b) {
			double c = double.NaN;
			int e;
			double h;
			bool j = b == null || !(b.Length > 1);
			if (!j) {
				e = b.Length;
				c = System.Math.Sqrt(System.Math.Max(0d, NumericHelper.ScaledVarianceNumerator(b) / ((double) e * (e - 1))));
			}
			h = c;
			return h;
		}

		/// <summary>
		/// Divides the same numerator by n², so {1, 2, 3} gives sqrt(6 / 9) ≈ 0.816. It also needs
		/// at least two values, whereas PopulationVariance accepts one.
		/// </summary>
		public static double PopulationStdDev(double[] b) {
			double c = double.NaN;
			int e;
			double h;
			bool j = b == null || !(b.Length > 1);
			if (!j) {
				e = b.Length;
				c = System.Math.Sqrt(System.Math.Max(0d, NumericHelper.ScaledVarianceNumerator(b) / ((double) e * e)));
			}
			h = c;
			return h;
		}

		/// <summary>
		/// Returns n·Σx² − (Σx)², which equals n² times the population variance, in a single pass;
		/// for {1, 2, 3} that is 3·14 − 6² = 6. Null or empty input gives NaN.
		/// </summary>
		public static double ScaledVarianceNumerator(double[] b) {
			double c = double.NaN;
			int e;
			double h, j;
			int k;
			double l;
			bool n = b == null || !(b.Length > 0);
			if (!n) {
				e = b.Length;
				h = 0d;
				j = 0d;
				for (k = 0; k < e; k++) {
					h += b[k];
					j += (b[k] * b[k]);
				}
				// For nearly equal data, rounding in this subtraction can go slightly below zero.
				// The callers' Math.Max(0, ...) turns that into 0 instead of a negative variance
				// or a NaN square root.
				c = ((double) e * j - h * h);
			}
			l = c;
			return l;
		}

		/// <summary>
		/// For {1, 2, 3}: 6 / (3·2) = 1.
		/// </summary>
		public static double SampleVariance(double[] b) {
			double c = double.NaN;
			int e;
			double h;
			bool j = b == null || !(b.Length > 1);
			if (!j) {
				e = b.Length;
				c = System.Math.Max(0d, NumericHelper.ScaledVarianceNumerator(b) / ((double) e * (e - 1)));
			}
			h = c;
			return h;
		}

		/// <summary>
		/// Needs only one value; a single value x gives 1·x² − x² = 0, so the result is 0.
		/// </summary>
		public static double PopulationVariance(double[] b) {
			double c = double.NaN;
			int e;
			double h;
			bool j = b == null || !(b.Length > 0);
			if (!j) {
				e = b.Length;
				c = System.Math.Max(0d, NumericHelper.ScaledVarianceNumerator(b) / ((double) e * e));
			}
			h = c;
			return h;
		}
	}

	internal sealed class CriteriaFactory {

		/// <summary>
		/// Typed bool, double and udP values become exact-match criteria with operator None.
		/// Anything else is turned into text by FormulaChars.y and a leading operator is split off.
		/// The rest is tried in order as a boolean, a number and a udP.S value, and otherwise
		/// becomes a case-insensitive, anchored StringCriterion. So "&gt;=10" yields GreaterOrEqual
		/// with text "10", which becomes a NumberCriterion when FormulaChars.p accepts it.
		/// </summary>
		public static udv CreateCriterion(object a, bool b) {
			string c;
			CriteriaOperator e;
			bool[] h;
			double[] i;
			udP j;
			udv k;
			bool l = !(a is bool);
			if (!l) {
				k = new BoolCriterion(CriteriaOperator.None, (bool) a);
			}
			else {
				l = !(a is double);
				if (!l) {
					k = new NumberCriterion(CriteriaOperator.None, (double) a, b);
				}
				else {
					l = !(a is udP);
					if (!l) {
						k = new ErrorValueCriterion(CriteriaOperator.None, (udP) a);
					}
					else {
						c = FormulaChars.y(a);
						e = CriteriaOperator.Parse(c);
						l = object.Equals(e, CriteriaOperator.None);
						if (!l) {
							// The operator's text length is passed to TokenText.z to get the text
							// after the operator, e.g. two characters for "<>".
							c = TokenText.z(c, e.GetText().Length);
						}
						// These one-element arrays serve as out parameters: a parse that returns
						// true leaves its value in element 0.
						bool[] m = new bool[1];
						h = m;
						l = !FormulaChars.B(c, h, b, false, false, false, true);
						if (!l) {
							k = new BoolCriterion(e, h[0]);
						}
						else {
							double[] n = new double[1];
							i = n;
							l = !FormulaChars.p(c, i, b, false, true, false, true, false);
							if (!l) {
								k = new NumberCriterion(e, i[0], b);
							}
							else {
								l = (j = udP.S(c)) == null;
								if (!l) {
									k = new ErrorValueCriterion(e, j);
								}
								else {
									k = new StringCriterion(e, c, true, true);
								}
							}
						}
					}
				}
			}
			return k;
		}
	}

	/// <summary>
	/// A fixed set of seven operators, each a shared instance with a numeric code 0–6 and its text;
	/// None has code 0 and empty text. The Match methods switch on the code.
	/// </summary>
	internal sealed class CriteriaOperator {
		
		public static CriteriaOperator None = new CriteriaOperator(0, "");
		
		public static CriteriaOperator Equal = new CriteriaOperator(1, "=");
		
		public static CriteriaOperator NotEqual = new CriteriaOperator(2, "<>");
		
		public static CriteriaOperator LessOrEqual = new CriteriaOperator(3, "<=");
		
		public static CriteriaOperator Less = new CriteriaOperator(4, "<");
		
		public static CriteriaOperator Greater = new CriteriaOperator(5, ">");
		
		public static CriteriaOperator GreaterOrEqual = new CriteriaOperator(6, ">=");
		private int code;
		private string text;
		private CriteriaOperator(int a, string b) {
			this.code = a;
			this.text = b;
		}

		public int GetCode() {
			int a = this.code;
			return a;
		}

		public string GetText() {
			string a = this.text;
			return a;
		}

		/// <summary>
		/// Codes 0 (None) and 1 (Equal) pass the flag through, 2 (NotEqual) inverts it, and every
		/// ordering operator gives false.
		/// </summary>
		public bool MatchBool(bool a) {
			bool b;
			switch(this.code) {case 0:case 1:
				b = a;
				break;
			case 2:
				b = !a;
				break;
			default:
				b = false;
				break; }
			return b;
		}

		/// <summary>
		/// Receives a signed difference, candidate minus target or a CompareTo result, and tests
		/// its sign: for "&gt;" a difference of 2 gives 2 &gt; 0, true. None acts like Equal.
		/// </summary>
		public bool MatchNumber(double a) {
			bool b;
			switch(this.code) {case 0:case 1:
				b = a == 0d;
				break;
			case 2:
				b = !(a == 0d);
				break;
			case 4:
				b = a < 0d;
				break;
			case 3:
				b = a <= 0d;
				break;
			case 5:
				b = a > 0d;
				break;
			case 6:
				b = a >= 0d;
				break;
			default:
				b = false;
				break; }
			return b;
		}

		/// <summary>
		/// Reads at most two leading characters, and two-character forms win over their
		/// one-character prefixes: "&lt;=3" is LessOrEqual, "&lt;&gt;x" is NotEqual and "&lt;3" is
		/// Less. "=" never combines, so "=&gt;5" is Equal with "&gt;5" left over. Empty text or any
		/// other first character gives None.
		/// </summary>
		public static CriteriaOperator Parse(string a) {
			int b = a.Length;
			CriteriaOperator e;
			bool h = !(b == 0);
			if (!h) {
				e = CriteriaOperator.None;
			}
			else {
				switch (a[0]) {
				case '=':
					e = CriteriaOperator.Equal;
					break;
				case '>':
					h = b > 1 && a[1] == '=';
					if (!h) {
						e = CriteriaOperator.Greater;
					}
					else {
						e = CriteriaOperator.GreaterOrEqual;
					}
					break;
				case '<':
					if (b > 1 && a[1] == '=') {
						e = CriteriaOperator.LessOrEqual;
					}
					else if (b > 1 && a[1] == '>') {
						e = CriteriaOperator.NotEqual;
					}
					else {
						e = CriteriaOperator.Less;
					}
					break;
				default:
					e = CriteriaOperator.None;
					break;
				}
			}
			return e;
		}
	}

	internal sealed class NumberCriterion : udv {
		private bool parseOption;
		private CriteriaOperator op;
		private double value;
		public NumberCriterion(CriteriaOperator a, double b, bool c) {
			this.op = a;
			this.value = b;
			this.parseOption = c;
		}

		/// <summary>
		/// A string candidate is rejected at once by ordering operators and accepted at once by
		/// NotEqual; with None or Equal it still goes through parsing. The candidate must parse as
		/// a number, or the result is false. Criterion "&gt;5" matches 7 because 7 − 5 = 2 is above
		/// zero.
		/// </summary>
		public bool Matches(object a) {
			double[] b;
			bool c;
			double[] e = new double[1];
			b = e;
			bool h = !(a is string);
			if (!h) {
				switch(this.op.GetCode()) {
				case 0:
				case 1:
					break;
				case 2:
					return true;
				default:
					return false;
				}
			}
			h = FormulaChars.p(a, b, this.parseOption, false, true, false, true, false);
			if (!h) {
				c = false;
			}
			else {
				c = this.op.MatchNumber(b[0] - this.value);
			}
			return c;
		}
	}

	internal sealed class BoolCriterion : udv {
		private CriteriaOperator op;
		private int value;
		public BoolCriterion(CriteriaOperator a, bool b) {
			this.op = a;
			this.value = b ? 1 : 0;
		}

		/// <summary>
		/// Both sides are mapped to 0 or 1 so MatchNumber can compare them: criterion "&lt;TRUE"
		/// matches false because 0 − 1 = −1 is below zero. Non-bool candidates never match.
		/// </summary>
		public bool Matches(object a) {
			bool b;
			int c;
			bool e;
			bool h = !(a is bool);
			if (!h) {
				b = (bool) a;
				c = b ? 1 : 0;
				e = this.op.MatchNumber(c - this.value);
			}
			else {
				e = false;
			}
			return e;
		}
	}

	internal sealed class ErrorValueCriterion : udv {
		private CriteriaOperator op;
		private int code;
		public ErrorValueCriterion(CriteriaOperator a, udP b) {
			this.op = a;
			this.code = b.T();
		}

		/// <summary>
		/// Compares error values by the integer codes from udP.T(). Nothing matches when the
		/// criterion's code equals udP.L's or udP.X's code, or when the candidate is the udP.L or
		/// udP.X instance itself. Non-udP candidates never match. Otherwise the code difference
		/// goes through MatchNumber.
		/// </summary>
		public bool Matches(object a) {
			int b;
			bool c;
			bool e = !(a is udP);
			if (!e) {
				e = this.code != udP.L.T() && this.code != udP.X.T() && !object.ReferenceEquals(a, udP.X) && !object.ReferenceEquals(a, udP.L);
				if (!e) {
					c = false;
				}
				else {
					b = ((udP) a).T();
					c = this.op.MatchNumber(b - this.code);
				}
			}
			else {
				c = false;
			}
			return c;
		}
	}

	internal sealed class StringCriterion : udv {
		private CriteriaOperator op;
		private string pattern;
		private System.Text.RegularExpressions.Regex regex;
		private bool anchored;
		private bool ignoreCase;
		/// <summary>
		/// With c set, the pattern is lowercased once here, and Matches and IndexOf lowercase each
		/// candidate, which makes comparison case-insensitive. A regex is considered only for None,
		/// Equal and NotEqual, so ordering operators always compare text directly.
		/// </summary>
		public StringCriterion(CriteriaOperator a, string b, bool c, bool h) {
			this.op = a;
			this.ignoreCase = c;
			bool i = !c;
			if (!i) {
				b = b.ToLower();
			}
			this.pattern = b;
			this.anchored = h;
			switch(a.GetCode()) {
			case 0:
			case 1:
			case 2:
				this.regex = this.BuildRegex();
				break; }
		}

		/// <summary>
		/// Translates the wildcard pattern into a regex. "?" becomes ".", "*" becomes ".*", and
		/// "~?" and "~*" become the literals "\?" and "\*". A "~" before anything else stays a
		/// plain "~", and regex metacharacters are escaped. An anchored "a*b?" becomes "^a.*b.$".
		/// If no wildcard or escape appeared, null is returned and Matches falls back to plain
		/// comparison.
		/// </summary>
		private System.Text.RegularExpressions.Regex BuildRegex() {
			TextBuffer a = new TextBuffer();
			bool b;
			int c;
			char h;
			System.Text.RegularExpressions.Regex i;
			// When anchored, the regex gets "^" here and "$" after the pattern, so the whole
			// text must match.
			bool k = !this.anchored;
			if (!k) {
				a.tI("^");
			}
			// b records whether the regex is needed. An escaped "~?" sets it too, so the "~" is
			// consumed rather than compared literally.
			b = false;
			for (c = 0; c < this.pattern.Length; c++) {
				h = this.pattern[c];
				switch (h) {
				case '?':
					b = true;
					a.tI('.');
					break;
				case '*':
					b = true;
					a.tI(".*");
					break;
				case '~':
					k = c + 1 >= this.pattern.Length;
					if (!k && (this.pattern[c + 1] == '?' || this.pattern[c + 1] == '*')) {
						h = this.pattern[c + 1];
						b = true;
						a.tI("\\").tI(h);
						c++;
					}
					else {
						a.tI("~");
					}
					break;
				case '$': case '(': case ')': case '+': case '.': case '/': case '[': case '\\': case ']': case '^': case '{': case '|': case '}':
					a.tI("\\").tI(h);
					break;
				default:
					a.tI(h);
					break;
				}
			}
			if (this.anchored) {
				a.tI("$");
			}
			k = !b;
			if (!k) {
				// Singleline lets "." and ".*" also cover newline characters in the candidate.
				i = new System.Text.RegularExpressions.Regex(a.m(), System.Text.RegularExpressions.RegexOptions.Singleline);
			}
			else {
				i = null;
			}
			return i;
		}

		/// <summary>
		/// A null candidate matches only None or Equal with an empty pattern. Non-string values
		/// never match.
		/// </summary>
		public bool Matches(object a) {
			string b;
			bool c;
			bool h = !(a == null);
			if (!h) {
				switch(this.op.GetCode()) {
				case 0:
				case 1:
					return this.pattern.Length == 0;
				default:
					return false;
				}
			}
			h = a is string;
			if (!h) {
				c = false;
			}
			else {
				b = (string) a;
				h = !this.ignoreCase;
				if (!h) {
					b = b.ToLower();
				}
				// When both texts are empty, None and NotEqual return true and Equal returns
				// false.
				h = b.Length != 0 || this.pattern.Length != 0;
				if (!h) {
					switch(this.op.GetCode()) {
					case 0:
						return true;
					case 1:
						return false;
					case 2:
						return true;
					default:
						return false;
					}
				}
				h = this.regex != null;
				if (!h) {
					// Without a regex, the sign of CompareTo drives MatchNumber, so "<m" matches
					// texts that sort before "m" under the current culture's string comparison.
					c = this.op.MatchNumber(b.CompareTo(this.pattern));
				}
				else {
					// Only None, Equal and NotEqual reach this point; the first two return the
					// match result and NotEqual inverts it.
					c = this.op.MatchBool(this.regex.IsMatch(b));
				}
			}
			return c;
		}

		/// <summary>
		/// Returns the start of the first occurrence at or after b. It returns -1 when
		/// FormulaChars.o flags the text, b is outside the text, or nothing is found. Without a
		/// regex this is a plain substring search. With one, Regex.Matches starts at b, and "^"
		/// still only matches at position 0, so an anchored pattern finds nothing when b is above
		/// 0.
		/// </summary>
		public int IndexOf(string a, int b) {
			System.Text.RegularExpressions.MatchCollection c;
			int h;
			bool i = !FormulaChars.o(a) && b >= 0 && b < a.Length;
			if (!i) {
				h = -1;
			}
			else {
				i = !this.ignoreCase;
				if (!i) {
					a = a.ToLower();
				}
				i = !(this.regex == null);
				if (!i) {
					h = a.IndexOf(this.pattern, b);
				}
				else {
					c = this.regex.Matches(a, b);
					i = c.Count > 0;
					if (!i) {
						h = -1;
					}
					else {
						h = c[0].Index;
					}
				}
			}
			return h;
		}
	}

	/// <summary>
	/// Base for the part readers. It registers itself as the package's listener and owns a
	/// SourceRecords reader over the same source. Subclasses attach the package to a part path and
	/// override OnStartElement and OnEndElement. While capturing is true, AppendText and
	/// AppendRawText collect character data into textBuffer, which a subclass reads at the end tag.
	/// </summary>
	internal abstract class XmlPartHandler : uZQ, ProgressListener {
		
		protected internal LogWriterBase package;
		
		protected internal SourceRecords reader;
		
		protected internal TextBuffer textBuffer;
		
		protected internal object source;
		
		protected internal bool capturing;
		protected internal XmlPartHandler(LogWriterBase a, object b) {
			this.package = a;
			this.package.SetListener(this);
			this.source = b;
			this.reader = new SourceRecords(this, b);
			this.reader.Q("CacheContent=false");
			this.reader.Q("CheckPendingException=false");
			this.reader.oF(false);
			this.reader.m(false);
			this.reader.oy(false);
			this.textBuffer = new TextBuffer();
			this.capturing = false;
		}

		public virtual void Finish() {
			this.package.TrySend();
		}

		public void AddSetting(string a) {
			this.reader.oN(a);
		}

		void ProgressListener.Un(string a) {
			this.AddSetting(a);
		}

		public virtual void OnStartElement(string a, bool b) {
		}

		public virtual void OnEndElement(string a, bool b) {
		}

		public void OnIgnoredStart(string a) {
		}

		public void OnIgnoredEnd(string a) {
		}

		public void OnIgnoredValue(int a, string b) {
		}

		public void OnIgnoredAttributes(string a, string[] b) {
		}

		public void OnIgnoredText(string a) {
		}

		public void OnIgnoredRaw(string a) {
		}

		public void OnIgnoredPair(string a, string b) {
		}

		public void OnIgnoredTail(string a, string b) {
		}

		/// <summary>
		/// Strips any namespace prefix so subclasses compare bare names: "x:sheet" reaches
		/// OnStartElement as "sheet". The first and third arguments are not used.
		/// </summary>
		public void StartPrefixed(string a, string b, string c, bool e) {
			int h = b.IndexOf(":");
			bool i = h < 0;
			if (!i) {
				b = TokenText.z(b, h + 1);
			}
			this.OnStartElement(b, e);
		}

		public void EndPrefixed(string a, string b, string c, bool e) {
			int h = b.IndexOf(":");
			bool i = h < 0;
			if (!i) {
				b = TokenText.z(b, h + 1);
			}
			this.OnEndElement(b, e);
		}

		public virtual void AppendText(string a) {
			bool b = !this.capturing;
			if (!b) {
				this.textBuffer.tI(a);
			}
		}

		public virtual void AppendRawText(string a) {
			bool b = !this.capturing;
			if (!b) {
				this.textBuffer.tI(a);
			}
		}

		/// <summary>
		/// Disposes the reader before finishing the package.
		/// </summary>
		public void Close() {
			this.reader.Dispose();
			this.package.Finish();
		}
	}

	internal sealed class WorkbookPartReader : XmlPartHandler, uZM, uZX, uZL {
		/// <summary>
		/// sheetNames, sheetIds and relationIds are parallel lists filled together for each sheet
		/// element, so one index addresses all three for the same sheet. Names are stored
		/// uppercased, so lookups ignore case.
		/// </summary>
		private Qdv sheetNames;
		private Qdv sheetIds;
		private Qdv relationIds;
		private QBM definedNames;

		private string definedName;
		private string localSheetId;
		private string hiddenFlag;
		private bool date1904 = false;
		public WorkbookPartReader(LogWriterBase a, object b) : base(a, b) {
			this.package.AttachTo("xl/workbook.xml");
			this.sheetNames = new Qdv();
			this.sheetIds = new Qdv();
			this.relationIds = new Qdv();
			this.definedNames = new QBM(this);
			this.definedNames.dqe = true;
			this.definedNames.r(this);
		}

		/// <summary>
		/// Throws QPX 553 when TokenText.XQ flags the name or when no sheet has that name (index -1
		/// or less). Otherwise returns the relation id stored at the same index.
		/// </summary>
		public string GetRelationId(string a) {
			int b;
			string c;
			bool e = !TokenText.XQ(a);
			if (!e) {
				throw new QPX(553, "You must specify a sheet name");
			}
			b = this.sheetNames.T(a.ToUpper());
			e = b <= -1;
			if (!e) {
				c = this.relationIds.S(b);
			}
			else {
				throw new QPX(553, "Sheet not exist: " + a);
			}
			return c;
		}

		public override void OnStartElement(string a, bool b) {
			bool c = !a.Equals("sheet");
			if (!c) {
				this.sheetNames.W(XmlText.sQ(base.reader.oo("name")).ToUpper());
				this.sheetIds.W(base.reader.oo("sheetId"));
				this.relationIds.W(base.reader.oo("id"));
			}
			else {
				c = !a.Equals("workbookPr");
				if (!c) {
					// Only the exact attribute text "1" switches on 1904 mode; the flag is also
					// set on the defined-name store via dqc.
					c = !"1".Equals(base.reader.oo("date1904"));
					if (!c) {
						this.date1904 = true;
						this.definedNames.dqc = true;
					}
				}
				else {
					c = !a.Equals("definedName");
					if (!c) {
						this.definedName = base.reader.oo("name");
						this.localSheetId = base.reader.oo("localSheetId");
						this.hiddenFlag = base.reader.oo("hidden");
						// The definedName's text content is captured until its end tag.
						this.capturing = true;
					}
				}
			}
		}

		public override void OnEndElement(string a, bool b) {
			bool c = !a.Equals("definedName");
			if (!c) {
				// Names marked hidden="1" are not added. In either case capturing stops here.
				c = "1".Equals(this.hiddenFlag);
				if (!c) {
					this.definedNames.N(XmlText.sQ(this.definedName), XmlText.sQ(this.textBuffer.m()), true, this.localSheetId);
				}
				this.capturing = false;
				this.textBuffer.e(0);
			}
		}

		public string ResolveDefinedName(string a) {
			string b = this.definedNames.K(a);
			return b;
		}

		public bool Is1904() {
			bool a = this.date1904;
			return a;
		}

		/// <summary>
		/// Returns -1 for unknown names; otherwise the sheetId text at the matching index is
		/// converted by sheetIds.i.
		/// </summary>
		public int GetSheetIdByName(string a) {
			int b = this.sheetNames.T(a.ToUpper());
			int c;
			bool e = b <= -1;
			if (!e) {
				c = this.sheetIds.i(b);
			}
			else {
				c = -1;
			}
			return c;
		}

		/// <summary>
		/// Matches the id's decimal text against the stored sheetId strings, so 3 finds "3" but not
		/// "03". Returns "" when absent.
		/// </summary>
		public string GetSheetNameById(int a) {
			int b = this.sheetIds.T("" + a);
			string c;
			bool e = b <= -1;
			if (!e) {
				c = this.sheetNames.S(b);
			}
			else {
				c = "";
			}
			return c;
		}

		/// <summary>
		/// Both limits are fixed values that ignore the sheet argument.
		/// </summary>
		public int MaxRows(int a) {
			int b = 1048575;
			return b;
		}

		public int MaxColumns(int a) {
			int b = 16383;
			return b;
		}

		public object GetCellObject(int a, int b, int c) {
			object e = null;
			return e;
		}

		public void SetCellText(int a, int b, int c, string e) {
		}

		public void SetCellNumber(int a, int b, int c, int e) {
		}

		public object GetArrayFormula(object[] a) {
			object b = null;
			return b;
		}

		public void SetSheetFormula(string a, string b, string[] c) {
		}
	}

	/// <summary>
	/// Pulls the cells of one sheet in batches. Each cell end tag with captured text adds a
	/// CellRecord to cells, and MoveNextCell walks that list and refills it through
	/// package.TrySend. The accessors read currentCell and need a prior successful MoveNextCell.
	/// </summary>
	internal sealed class WorksheetReader : XmlPartHandler {
		private string cellType;
		private string cellStyle;
		private string dimension;
		private ObjectList columnStyles;
		private string sheetName;
		/// <summary>
		/// rowIndex and columnIndex hold the zero-based position of the element being parsed.
		/// cellPosition is the read position within cells; it starts at -1 so the first
		/// MoveNextCell lands on 0.
		/// </summary>
		private int rowIndex = -1;
		private int columnIndex = -1;
		private ObjectList cells = new ObjectList();
		private WorksheetReader.CellRecord currentCell = null;
		private int cellPosition = -1;
		
		/// <summary>
		/// Set to 1 while inside an rPh element, so its t text is not captured as the cell value.
		/// </summary>
		private int phoneticDepth = 0;

		public WorksheetReader(LogWriterBase a, object b, string c, WorkbookPartReader e, RelationshipsReader i) : base(a, b) {
			string j = this.ResolvePartPath(c, e, i);
			this.package.AttachTo(j);
			this.columnStyles = new ObjectList();
			this.sheetName = c;
		}

		/// <summary>
		/// When the batch is used up, a fresh list replaces it and TrySend is called until the
		/// parse callbacks add a cell or TrySend returns false. In the latter case currentCell
		/// becomes null and false is returned. A batch of three cells serves positions 0–2; the
		/// fourth call reloads and returns position 0 of the new batch.
		/// </summary>
		public bool MoveNextCell() {
			this.cellPosition++;
			bool a;
			bool b = this.cellPosition >= this.cells.d();
			if (!b) {
				this.currentCell = (WorksheetReader.CellRecord) this.cells.F(this.cellPosition);
				a = true;
			}
			else {
				this.cells = new ObjectList();
				this.cellPosition = 0;
				do {
					b = this.package.TrySend();
				}
				while (b && this.cells.d() <= 0);
				b = this.cells.d() <= 0;
				if (!b) {
					this.currentCell = (WorksheetReader.CellRecord) this.cells.F(this.cellPosition);
					a = true;
				}
				else {
					this.currentCell = null;
					a = false;
				}
			}
			return a;
		}

		public string GetRelationId() {
			string a = this.sheetName;
			return a;
		}

		/// <summary>
		/// Hides the base Close with new. Through a WorksheetReader reference this returns the
		/// current cell's zero-based column and neither disposes the reader nor finishes the
		/// package. Through an XmlPartHandler reference the base Close runs.
		/// </summary>
		public new int Close() {
			this.EnsureCurrentCell();
			int a = this.currentCell.Column;
			return a;
		}

		public int GetRowIndex() {
			this.EnsureCurrentCell();
			int a = this.currentCell.Row;
			return a;
		}

		/// <summary>
		/// Only "n" cells can be reported as "date". The format code comes from the cell's own s
		/// style or, when that is missing, the column default. If TokenText.XQ does not flag that
		/// code and XmlText.sK accepts it, the result is "date". Otherwise the stored type is
		/// returned, which is "n" when t was absent.
		/// </summary>
		public string GetCellType(StylesReader a) {
			this.EnsureCurrentCell();
			string b;
			object c;
			bool i = !"n".Equals(this.currentCell.Type);
			if (!i) {
				b = null;
				i = TokenText.XQ(this.currentCell.Style);
				if (!i) {
					b = a.GetFormatCode(TokenText.J(this.currentCell.Style));
				}
				else {
					i = this.currentCell.Column >= this.columnStyles.d();
					if (!i) {
						c = this.columnStyles.K(this.currentCell.Column);
						i = c == null;
						if (!i) {
							b = a.GetFormatCode(((int) c));
						}
					}
				}
				i = TokenText.XQ(b);
				if (!i) {
					i = !XmlText.sK(b);
					if (!i) {
						return "date";
					}
				}
			}
			return this.currentCell.Type;
		}

		/// <summary>
		/// For shared-string cells ("s") with a value, the value is an index into
		/// SharedStringsReader. Any other cell returns its stored text as is. GetCellRichText
		/// differs only in calling GetSharedPlainText.
		/// </summary>
		public string GetCellText(SharedStringsReader a) {
			this.EnsureCurrentCell();
			string b;
			bool c = !"s".Equals(this.currentCell.Type) || TokenText.XQ(this.currentCell.Value);
			if (!c) {
				b = a.GetSharedString(TokenText.J(this.currentCell.Value));
			}
			else {
				b = this.currentCell.Value;
			}
			return b;
		}

		public string GetCellRichText(SharedStringsReader a) {
			this.EnsureCurrentCell();
			string b;
			bool c = !"s".Equals(this.currentCell.Type) || TokenText.XQ(this.currentCell.Value);
			if (!c) {
				b = a.GetSharedPlainText(TokenText.J(this.currentCell.Value));
			}
			else {
				b = this.currentCell.Value;
			}
			return b;
		}

		public override void OnStartElement(string a, bool b) {
			string c, e, i;
			int j, l, m, n;
			bool p = !a.Equals("row");
			if (!p) {
				// Row numbers in r are one-based, so r="5" is stored as row 4.
				this.rowIndex = TokenText.e(base.reader.oo("r")) - 1;
			}
			else {
				p = !a.Equals("c");
				if (!p) {
					this.textBuffer.e(0);
					this.columnIndex = XmlText.X(base.reader.oo("r"));
					this.cellType = base.reader.oo("t");
					p = !TokenText.XQ(this.cellType);
					if (!p) {
						this.cellType = "n";
					}
					this.cellStyle = base.reader.oo("s");
				}
				else {
					p = !a.Equals("v");
					if (!p) {
						this.capturing = true;
					}
					else {
						p = !a.Equals("dimension");
						if (!p) {
							this.dimension = base.reader.oo("ref");
						}
						else {
							p = !a.Equals("col");
							if (!p) {
								c = base.reader.oo("style");
								e = base.reader.oo("min");
								i = base.reader.oo("max");
								// Column ranges are one-based and clamped to 1..16384, then stored
								// at zero-based indexes: min="2" max="4" style="7" gives style 7
								// at indexes 1, 2 and 3. XmlText.Q is called for each index before
								// T writes the style.
								p = c.Equals("") || e.Equals("") || i.Equals("");
								if (!p) {
									j = System.Math.Min(int.Parse(i), 16384);
									l = System.Math.Max(int.Parse(e), 1);
									m = int.Parse(c);
									for (n = l - 1; n < j; n++) {
										XmlText.Q(this.columnStyles, n);
										this.columnStyles.T(m, n);
									}
								}
							}
							else {
								p = !a.Equals("rPh");
								if (!p) {
									this.phoneticDepth = 1;
								}
								else {
									// t text is captured only outside phonetic runs. extLst
									// content is captured into the same buffer.
									p = !a.Equals("t") || this.phoneticDepth == 1;
									if (!p) {
										this.capturing = true;
									}
									else {
										p = !a.Equals("extLst");
										if (!p) {
											this.capturing = true;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public override void OnEndElement(string a, bool b) {
			WorksheetReader.CellRecord c;
			bool e = !a.Equals("v") && !a.Equals("t") && !a.Equals("extLst");
			if (!e) {
				this.capturing = false;
			}
			else {
				e = !a.Equals("rPh");
				if (!e) {
					this.phoneticDepth = 0;
				}
				else {
					e = !a.Equals("c");
					if (!e) {
						// A cell whose buffer is empty at its end tag, such as a styled cell with
						// no value, produces no record. Type and style are cleared in either case.
						e = this.textBuffer.d() <= 0;
						if (!e) {
							c = new WorksheetReader.CellRecord();
							c.Row = this.rowIndex;
							c.Column = this.columnIndex;
							c.Value = XmlText.sQ(this.textBuffer.m());
							c.Type = this.cellType;
							c.Style = this.cellStyle;
							this.cells.Add(c);
						}
						this.phoneticDepth = 0;
						this.cellStyle = null;
						this.cellType = null;
					}
				}
			}
		}

		/// <summary>
		/// Keeps calling TrySend until the dimension element has been seen or TrySend returns
		/// false, so a sheet without one gives null. Cells parsed meanwhile are added to cells like
		/// any others.
		/// </summary>
		public string GetDimension() {
			string a;
			bool b;
			do {
				b = this.dimension == null && this.package.TrySend();
			}
			while (b);
			a = this.dimension;
			return a;
		}

		/// <summary>
		/// Returns XmlText.sm of the column's default format code. It returns null when the column
		/// lies beyond the styled columns or has no style.
		/// </summary>
		public string FormatCell(int a, StylesReader b) {
			object c;
			string e, i;
			bool j = a >= this.columnStyles.d();
			i = null;
			if (!j) {
				c = this.columnStyles.K(a);
				j = c == null;
				if (!j) {
					e = b.GetFormatCode(((int) c));
					i = XmlText.sm(e);
				}
			}
			return i;
		}

		private void EnsureCurrentCell() {
			bool a = !(this.currentCell == null);
			if (!a) {
				throw new QPX(551, "CurrentCell is null, please read first");
			}
		}

		/// <summary>
		/// Sheet name → relation id from workbook.xml → part path from workbook.xml.rels.
		/// GetRelationId already throws for unknown names; a relation id that TokenText.XQ flags
		/// throws here.
		/// </summary>
		private string ResolvePartPath(string a, WorkbookPartReader b, RelationshipsReader c) {
			string e = b.GetRelationId(a);
			string i;
			bool j = !TokenText.XQ(e);
			if (!j) {
				throw new QPX(553, "The sheetId could not be found in workbook: " + a + ".");
			}
			i = c.GetTargetPath(e);
			return i;
		}

		/// <summary>
		/// Row and Column are zero-based. Value is the captured text after XmlText.sQ, and Type and
		/// Style are the raw t and s attribute text.
		/// </summary>
		internal sealed class CellRecord {
			public int Row;
			public int Column;
			public string Value;
			public string Type;
			public string Style;
		}
	}

	/// <summary>
	/// Every element start and end goes to SharedStringTable along with the reader. Text is
	/// captured from each start tag to the next end tag and handed over at that end tag.
	/// </summary>
	internal sealed class SharedStringsReader : XmlPartHandler {
		private SharedStringTable table;
		public SharedStringsReader(LogWriterBase a, object b) : base(a, b) {
			base.package.AttachTo("xl/sharedStrings.xml");
			this.table = new SharedStringTable();
		}

		public string GetSharedString(int a) {
			string b = this.table.GetEntry(a).dvq;
			return b;
		}

		public string GetSharedPlainText(int a) {
			string b = this.table.GetEntry(a).d();
			return b;
		}

		/// <summary>
		/// Passes the index unchanged to table.SetCodePage.
		/// </summary>
		public void SelectString(int a) {
			this.table.SetCodePage(a);
		}

		public override void OnStartElement(string a, bool b) {
			this.table.SetSource(this.reader);
			this.table.OnStartElement(a);
			this.capturing = true;
		}

		public override void OnEndElement(string a, bool b) {
			this.table.SetSource(this.reader);
			this.table.OnEndElement(a, this.textBuffer.m());
			this.capturing = false;
			this.textBuffer.e(0);
		}
	}

	internal sealed class RelationshipsReader : XmlPartHandler {
		private System.Collections.Hashtable targets;
		public RelationshipsReader(LogWriterBase a, object b) : base(a, b) {
			this.package.AttachTo("xl/_rels/workbook.xml.rels");
			this.targets = new System.Collections.Hashtable();
		}

		/// <summary>
		/// Each Relationship's Id, uppercased, maps to its Target.
		/// </summary>
		public override void OnStartElement(string a, bool b) {
			bool c = !a.Equals("Relationship");
			if (!c) {
				DictionaryUtil.y(this.targets, this.reader.oo("Id").ToUpper(), this.reader.oo("Target"));
			}
		}

		/// <summary>
		/// Ids are matched case-insensitively. A target starting with "/" goes to TokenText.z with
		/// 1 to drop the slash, so "/xl/worksheets/sheet1.xml" gives "xl/worksheets/sheet1.xml".
		/// Any other target is prefixed with "xl/", so "worksheets/sheet1.xml" gives the same path.
		/// Unknown ids throw QPX 553.
		/// </summary>
		public string GetTargetPath(string a) {
			string b, c;
			bool e = !this.targets.ContainsKey(a.ToUpper());
			if (!e) {
				b = (string) DictionaryUtil.i(this.targets, a.ToUpper());
				e = !b.StartsWith("/");
				if (!e) {
					c = TokenText.z(b, 1);
				}
				else {
					c = "xl/" + b;
				}
			}
			else {
				throw new QPX(553, "Can not find the target in workbook.xml.rels: " + a + ".");
			}
			return c;
		}
	}

	internal sealed class StylesReader : XmlPartHandler {
		private System.Collections.Hashtable numberFormats;
		private ObjectList cellFormatIds;
		/// <summary>
		/// section is 0 outside the tracked lists, 1 inside numFmts and 2 inside cellXfs. numFmt
		/// elements are read only in section 1 and xf elements only in section 2, so xf entries
		/// elsewhere are ignored. Each cellXfs xf appends its numFmtId, so a list index equals the
		/// style index in a cell's s attribute.
		/// </summary>
		private int section = 0;
		public StylesReader(LogWriterBase a, object b) : base(a, b) {
			base.package.AttachTo("xl/styles.xml");
			this.numberFormats = new System.Collections.Hashtable();
			this.cellFormatIds = new ObjectList();
		}

		public override void OnStartElement(string a, bool b) {
			bool c = !a.Equals("cellXfs");
			if (!c) {
				this.section = 2;
			}
			else {
				c = !a.Equals("numFmts");
				if (!c) {
					this.section = 1;
				}
				else {
					c = this.section != 1 || !a.Equals("numFmt");
					if (!c) {
						DictionaryUtil.y(this.numberFormats, this.reader.oo("numFmtId"), this.reader.oo("formatCode"));
					}
					else {
						c = this.section != 2 || !a.Equals("xf");
						if (!c) {
							this.cellFormatIds.Q(this.reader.oo("numFmtId"));
						}
					}
				}
			}
		}

		public override void OnEndElement(string a, bool b) {
			bool c = !a.Equals("cellXfs");
			if (!c) {
				this.section = 0;
			}
			else {
				c = !a.Equals("numFmts");
				if (!c) {
					this.section = 0;
				}
			}
		}

		/// <summary>
		/// Style index → numFmtId → the custom code from numFmts when one is defined, otherwise
		/// QBE.S(numFmtId). Returns null when TokenText.XQ flags the stored id. A style whose xf
		/// has numFmtId "164" returns numFmt 164's formatCode if that entry exists.
		/// </summary>
		public string GetFormatCode(int a) {
			string b = (string) this.cellFormatIds.K(a);
			string c;
			bool h = !TokenText.XQ(b);
			if (!h) {
				c = null;
			}
			else {
				h = !this.numberFormats.ContainsKey(b);
				if (!h) {
					c = (string) DictionaryUtil.i(this.numberFormats, b);
				}
				else {
					c = QBE.S(b);
				}
			}
			return c;
		}
	}

	/// <summary>
	/// Six color/style pairs, each color a key=value descriptor string whose keys all start empty.
	/// Default is one shared instance, and its fields are public and writable.
	/// </summary>
	internal sealed class CellStyle {
		public string Color1 = "auto=;indexed=;rgb=;tint=;theme=";
		public int Style1 = 0;
		public string Color2 = "auto=;indexed=;rgb=;tint=;theme=";
		public int Style2 = 0;
		public string Color3 = "auto=;indexed=;rgb=;tint=;theme=";
		public int Style3 = 0;
		public string Color4 = "auto=;indexed=;rgb=;tint=;theme=";
		public int Style4 = 0;
		public string Color5 = "auto=;indexed=;rgb=;tint=;theme=";
		public int Style5 = 0;
		public string Color6 = "auto=;indexed=;rgb=;tint=;theme=";
		public int Style6 = 0;
		public int Reserved = 0;
		
		public static CellStyle Default = new CellStyle();
		

		/// <summary>
		/// Copies all twelve pair fields. Reserved is not copied and stays 0 in the clone.
		/// </summary>
		public CellStyle Clone() {
			CellStyle a = new CellStyle();
			a.Color1 = this.Color1;
			a.Style1 = this.Style1;
			a.Color2 = this.Color2;
			a.Style2 = this.Style2;
			a.Color3 = this.Color3;
			a.Style3 = this.Style3;
			a.Color4 = this.Color4;
			a.Style4 = this.Style4;
			a.Color5 = this.Color5;
			a.Style5 = this.Style5;
			a.Color6 = this.Color6;
			a.Style6 = this.Style6;
			CellStyle b = a;
			return b;
		}
		
		/// <summary>
		/// Compares the same twelve fields and ignores Reserved; a null argument throws
		/// NullReferenceException.
		/// </summary>
		public bool IsSameAs(CellStyle a) {
			bool b = this.Style1 == a.Style1 && this.Color1.Equals(a.Color1) && this.Style2 == a.Style2 && this.Color2.Equals(a.Color2) && this.Style3 == a.Style3 && this.Color3.Equals(a.Color3) && this.Style4 == a.Style4 && this.Color4.Equals(a.Color4) && this.Color5.Equals(a.Color5) && this.Style5 == a.Style5 && this.Color6.Equals(a.Color6) && this.Style6 == a.Style6;
			return b;
		}
	}
}
