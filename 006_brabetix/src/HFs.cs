/*
 * Reads the SOAP reply to an Execute request with HFD's element-state machine. oX walks Envelope,
 * Body, then either ExecuteResponse/ExecuteResult or Fault/Detail/OrganizationServiceFault. Un
 * copies the closing element's text into r and reports r to the handler when the Envelope closes.
 */
using System;
using System.Data.SqlTypes;
using EvdeFen.DynamicsCRM;
using MelmeTro;
using CSOAP;
using CSoap;
using DynamicsCRMWebServices;
using CSJSON;
using System.Web;
namespace brabetix
{
	/// <remarks>
    /// <p>
    /// Parses the result or the fault of an Execute request.
    /// </p>
	/// </remarks>
	internal sealed class HFs : HFD
	{
		internal HFe r = new HFe();

		public HFs(HHC c) : base(c)
		{
			// Success is not assumed: only a closing Results element sets the flag, so a reply
			// that is a Fault keeps it false.
			r.T = false;
		}

		/// <summary>
		/// State numbers are not sequential per depth: Detail is 8, OrganizationServiceFault 9, and
		/// ErrorCode and Message 16 and 17.
		/// </summary>
		protected internal override int oX(int a, string s)
		{
			int _float = 255;
			switch (a)
			{
				case 0:
				{
					if (s.Equals("Envelope"))
					{
						_float = 1;
					}
					break;
				}
				case 1:
				{
					if (s.Equals("Body"))
					{
						_float = 2;
					}
					break;
				}
				case 2:
				{
					if (s.Equals("ExecuteResponse"))
					{
						_float = 3;
					}
					else if (s.Equals("Fault"))
					{
						_float = 4;
					}
					break;
				}
				case 3:
				{
					if (s.Equals("ExecuteResult"))
					{
						_float = 5;
					}
					break;
				}
				case 4:
				{
					if (s.Equals("Detail"))
					{
						_float = 8;
					}
					break;
				}
				case 5:
				{
					if (s.Equals("ResponseName"))
					{
						_float = 6;
					}
					else if (s.Equals("Results"))
					{
						_float = 7;
					}
					break;
				}
				case 8:
				{
					if (s.Equals("OrganizationServiceFault"))
					{
						_float = 9;
					}
					break;
				}
				case 9:
				{
					if (s.Equals("ErrorCode"))
					{
						_float = 16;
					}
					else if (s.Equals("Message"))
					{
						_float = 17;
					}
					break;
				}

			}
			int _lends = _float;
			return _lends;
		}

		protected internal override void oC(int a, string s)
		{

		}

		protected internal override void Un(int a, string s, string s1)
		{
			switch (a)
			{
				case 1:
				{
					this.FR(r);
					break;
				}
				case 6:
				{
					r.t = s1;
					break;
				}
				case 7:
				{
					// Trace: Envelope 1, Body 2, ExecuteResponse 3, ExecuteResult 5, Results 7;
					// closing Results sets success before Envelope's end reports r.
					r.T = true;
					break;
				}
				case 16:
				{
					r.i = s1;
					break;
				}
				case 17:
				{
					r.x = s1;
					break;
				}
			}
		}
	}
}
