/*
 * Reads the SOAP reply to a Delete request as a state machine driven by HFD's start and end
 * events. oX maps an element under its parent's state to a new state, with 255 for anything off
 * the expected path. Un acts when an element closes: DeleteResponse or Fault sets the success
 * flag, fault code and message text are stored, and closing the Envelope hands the result to the
 * handler.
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
    /// Parses the result or the fault of a Delete request.
    /// </p>
	/// </remarks>
	internal sealed class HFQ : HFD
	{
		private HFe result = new HFe();

		public HFQ(HHC c) : base(c)
		{

		}

		/// <summary>
		/// Example: Envelope &gt; Body &gt; Fault &gt; Detail &gt; OrganizationServiceFault &gt;
		/// Message yields states 1, 2, 4, 5, 6, 8; children of state 3 or 255 keep 255 because no
		/// case matches them.
		/// </summary>
		protected internal override int oX(int a, string s)
		{
			int _tubes = 255;
			switch (a)
			{
				case 0:
				{
					if (s.Equals("Envelope"))
					{
						_tubes = 1;
					}
					break;
				}
				case 1:
				{
					if (s.Equals("Body"))
					{
						_tubes = 2;
					}
					break;
				}
				case 2:
				{
					if (s.Equals("DeleteResponse"))
					{
						_tubes = 3;
					}
					else if (s.Equals("Fault"))
					{
						_tubes = 4;
					}
					break;
				}
				case 4:
				{
					if (s.Equals("Detail"))
					{
						_tubes = 5;
					}
					break;
				}
				case 5:
				{
					if (s.Equals("OrganizationServiceFault"))
					{
						_tubes = 6;
					}
					break;
				}
				case 6:
				{
					if (s.Equals("ErrorCode"))
					{
						_tubes = 7;
					}
					else if (s.Equals("Message"))
					{
						_tubes = 8;
					}
					break;
				}

			}
			int _trains = _tubes;
			return _trains;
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
					// Envelope closes last, so by now every nested element has updated result.
					this.FR(result);
					break;
				}
				case 3:
				{
					result.T = true;
					break;
				}
				case 4:
				{
					result.T = false;
					break;
				}
				case 7:
				{
					result.i = s1;
					break;
				}
				case 8:
				{
					result.x = s1;
					break;
				}
			}
		}
	}
}
