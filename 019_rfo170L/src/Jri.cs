using System;

namespace rfo170L
{
    internal abstract class Jri : JtZ
    {
        protected internal JSS I = null;
        protected internal Jwt v = null;
        protected internal JSt o = null;
        protected internal Jri()
        {
            // Type code 3 marks EC keys; the RSA model uses 1 and the DSA model 2.
            base.t = 3;
        }

        protected internal void t(string providerName)
        {
            string text;
            if (!(this.o != null))
			{
				text = "EC key data contained no EC parameter.";
				throw new JYJ(280, text);
			}
			if (!(I != null || this.v != null))
			{
				text = "EC key data contained no public or private values.";
				throw new JYJ(280, text);
			}
			try
			{
				Jwu factory = JtZ.J("EC", providerName);
				if (I != null)
				{
                    H = factory.jS(new JSr(I, o));
				}
				if (this.v != null)
				{
                    j = factory.jD(new JSG(this.v, o));
				}
			}
			catch (Exception)
			{
			  text = "Could not validate EC key data.";
			  throw new JYJ(280, text);
			}
        }
        public override int uQ()
        {
            // The size comes from the private scalar when present, otherwise from the public
            // point's t(). With neither set it is 0.
            if (this.v != null)
			{
				return this.v.J();
			}
			if (this.I != null)
			{
				return this.I.t().J();
			}
			return 0;
        }
  
	    /// <summary>
	    /// Emits byte 4 and then both coordinates. Each coordinate goes through JHi.l with the
	    /// coordinate length that JHi.P gives for curveId.
	    /// </summary>
	    public static byte[] q(byte[] x, byte[] y, int curveId)
		{
			Jbm stream = new Jbm();
			stream.J(4);
			stream.x(JHi.l(x, JHi.P(curveId)));
			stream.x(JHi.l(y, JHi.P(curveId)));
			return stream.s();
		}

		public static JSS w(byte[] encodedPoint, string curveName)
		{
			if (encodedPoint == null)
			{
				return null;
			}
			// After JHc.Nk the point must start with 4 and be 2 × length + 1 bytes long. With
			// 32-byte coordinates that is 65 bytes: x at 1..32 and y at 33..64. A null input
			// returns null, which t treats as no public value.
			encodedPoint = JHc.Nk(encodedPoint);
			int length = JHi.P(JHi.r(curveName));
			// A negative coordinate length means the curve name is not in the JHi table.
			if (length < 0)
			{
				throw new JYJ(280, "Error decoding key: unknown curve information.");
			}
			if (encodedPoint[0] != 4 || encodedPoint.Length != 2 * length + 1)
			{
				throw new JYJ(280, "Error decoding key: invalid EC public key.");
			}
			return new JSS(new Jwt(1, JYo.b(encodedPoint, 1, length)), new Jwt(1, JYo.b(encodedPoint, length + 1, length)));
		}

		protected internal static JSt s(string curveName)
	    {
		  JSt domainParameters = null;
		  // Fills the field, the coefficients, the generator, the order and the cofactor from the
		  // JHi table entry. The curve gets no seed.
		  JHb curveInfo = JHi.M(JHi.r(curveName));
		  if (curveInfo == null)
		  {
			throw new JYJ(280, "Error decoding key: unsupported EC curve.");
		  }
		  JSi curve = new JSi(new JSb(new Jwt(1, curveInfo.W)), new Jwt(1, curveInfo.ccz), new Jwt(1, curveInfo.Q), null);
		  domainParameters = new JSt(curve, new JSS(new Jwt(1, curveInfo.o), new Jwt(1, curveInfo.a)), new Jwt(1, curveInfo.b), curveInfo.cdg);
		  return domainParameters;
	    }

		/// <summary>
		/// Only nistp256, nistp384 and nistp521 are mapped to JHi identifiers. Any other name, like
		/// null, yields null.
		/// </summary>
		public static string h(string curveName)
		{
			if (curveName == null)
			{
				return null;
			}
			string oid = null;
			if (JYo.HH(curveName, "nistp256"))
			{
				oid = JHi.bzk;
			}
			else
			{
				if (JYo.HH(curveName, "nistp384"))
				{
					oid = JHi.bzl;
				}
				else
				{
					if (JYo.HH(curveName, "nistp521"))
					{
						oid = JHi.F;
					}
				}
			}
			return oid;
		}

	    /// <summary>
	    /// Reverse lookup: rebuilds a JHb from explicit parameters and hands it to JHi.J. Null
	    /// parameters give -1.
	    /// </summary>
	    public static int M(JSt domainParameters)
	    {
		  if (domainParameters == null)
		  {
			return -1;
		  }
		  JSb field = (JSb)domainParameters.d().h();
		  JHb curveInfo = new JHb(r(field.w()), r(domainParameters.d().r()), r(domainParameters.d().x()), r(domainParameters.h().t()), r(domainParameters.h().d()), r(domainParameters.l()), domainParameters.d().J(), "");
		  return JHi.J(curveInfo);
	    }

	    protected internal static byte[] r(Jwt value)
	    {
		  if (value == null)
		  {
			return null;
		  }
		  return value.t();
	    }
    }

	internal class JrY : Jri
	{
		protected internal JrY()
		{
		}
		public JrY(byte[] keyData, string providerName)
		{
			this.i(keyData, providerName, null);
		}

		/// <summary>
		/// Reads explicit parameters in order. It skips a leading value, reads the field's prime,
		/// the curve's a and b with an optional seed, the generator, the order, and an optional
		/// cofactor that defaults to 1. The generator is split at (length - 1) / 2, so a 65-byte
		/// point yields 32-byte x and y.
		/// </summary>
		protected internal static JSt q(byte[] data)
		{
		  JSt domainParameters = null;
		  Jtw reader = new Jtw(data);
		  reader.r();
		  Jtw fieldReader = new Jtw(reader.M());
		  fieldReader.d();
		  Jwt prime = new Jwt(1, fieldReader.M());
		  JSb field = new JSb(prime);
		  Jtw curveReader = new Jtw(reader.M());
		  Jwt coefficientA = new Jwt(1, curveReader.M());
		  Jwt coefficientB = new Jwt(1, curveReader.M());
		  byte[] seed = null;
		  bool flag = curveReader.e();
		  if (!flag)
		  {
			seed = curveReader.U();
		  }
		  JSi curve = new JSi(field, coefficientA, coefficientB, seed);
		  byte[] point = reader.M();
		  int length = (point.Length - 1) / 2;
		  byte[] x = new byte[length];
		  byte[] y = new byte[length];
		  JHi.h(point, ref x, ref y);
		  JSS generator = new JSS(new Jwt(1, x), new Jwt(1, y));
		  Jwt order = new Jwt(1, reader.M());
		  int cofactor = 1;
		  flag = reader.e();
		  if (!flag)
		  {
			cofactor = reader.r();
		  }
		  domainParameters = new JSt(curve, generator, order, cofactor);
		  return domainParameters;
		}

		/// <summary>
		/// Reads the private scalar after two leading values, then up to two optional trailing
		/// elements. One has y() low bits 0 and carries curve parameters; one has low bits 1 and
		/// carries the public point. The curveName argument decodes the point when no parameters
		/// element is present. Every decode failure is raised with the wrong-password message.
		/// </summary>
		protected internal void i(byte[] keyData, string providerName, string curveName)
		{
		  Jtw reader = new Jtw(keyData);
		  try
		  {
			reader.P();
			reader.r();
		  }
		  catch (System.Exception)
		  {
            string text = "Error decoding key: password was incorrect.";
            throw new JYJ(280, text);
		  }
		  try
		  {
			base.v = new Jwt(1, reader.M());
		  }
		  catch (System.Exception)
		  {
            string text = "Error decoding key: password was incorrect.";
            throw new JYJ(280, text);
		  }
		  byte[] array = null;
		  bool flag = reader.e();
		  if (!flag)
		  {
			array = reader.M();
		  }
		  if (array != null && (reader.y() & 32) == 32 && (reader.y() & 15) == 0)
		  {
			Jtw parameterReader = new Jtw(array);
			// Bit 16 tells an explicit parameter structure from a named curve. Explicit parameters
			// are matched back to a curve name through M and JHi.d, because w needs a name.
			if ((parameterReader.yy() & 16) == 16)
			{
			  this.o = JrY.q(parameterReader.M());
			  curveName = JHi.d(Jri.M(this.o));
			}
			else
			{
			  curveName = parameterReader.g();
			  this.o = Jri.s(curveName);
			}
			// After the parameters element, the next element, if any, is read so the public-point
			// test below can see it.
			flag = reader.e();
			if (!flag)
			{
			  array = reader.M();
			}
		  }
		  if (array != null && (reader.y() & 32) == 32 && (reader.y() & 15) == 1)
		  {
			Jtw pointReader = new Jtw(array);
			I = Jri.w(pointReader.U(), curveName);
		  }
		  this.t(providerName);
		}
	}

	/// <summary>
	/// Outer wrapper for a private key. The element after the leading values holds an algorithm
	/// identifier and curve parameters, and the element after that holds the inner structure. That
	/// inner structure goes to i together with the curve name found here.
	/// </summary>
	internal sealed class Jrb : JrY
	{
		public Jrb(byte[] keyData, string providerName)
		{
		  Jtw reader = new Jtw(keyData);
		  try
		  {
			reader.P();
			reader.r();
		  }
		  catch (System.Exception)
		  {
            string text = "Error decoding key: password was incorrect.";
            throw new JYJ(280, text);
		  }
		  byte[] array = reader.M();
		  if ((reader.y() & 16) == 16)
		  {
			Jtw algorithmReader = new Jtw(array);
			algorithmReader.g();
			string curveName = null;
			if ((algorithmReader.yy() & 16) == 16)
			{
			  this.o = JrY.q(algorithmReader.M());
			  curveName = JHi.d(Jri.M(this.o));
			}
			else
			{
			  curveName = algorithmReader.g();
			  this.o = Jri.s(curveName);
			}
			array = reader.M();
			// o is already set, but i replaces it if the inner structure carries its own
			// parameters element.
			this.i(array, providerName, curveName);
		  }
		}
	}

	internal sealed class Jru : Jri
	{
		public Jru(byte[] keyData, string providerName)
		{
		  Jtw reader = new Jtw(keyData);
		  try
		  {
			reader.P();
		  }
		  catch (System.Exception)
		  {
            string text = "Error decoding key: password was incorrect.";
            throw new JYJ(280, text);
		  }
		  Jtw algorithmReader = reader.h();
		  // Only the standard id-ecPublicKey algorithm identifier is accepted.
		  bool flag = !"1.2.840.10045.2.1".Equals(algorithmReader.g());
		  if (flag)
		  {
			throw new JYJ(280, "Unknown EC public key format.");
		  }
		  string curveName = null;
		  flag = (algorithmReader.yy() & 16) == 16;
		  if (flag)
		  {
			this.o = JrY.q(algorithmReader.M());
			curveName = JHi.d(Jri.M(this.o));
		  }
		  else
		  {
			curveName = algorithmReader.g();
			this.o = Jri.s(curveName);
		  }
		  // Public key only: v stays null, so t builds just H.
		  I = Jri.w(reader.U(), curveName);
		  this.t(providerName);
		}
	}

	internal sealed class Jrk : Jri
	{
	    /// <summary>
	    /// Reads two length-prefixed fields from the Jrf: a curve name, then the point. A truncated
	    /// record throws in Qk and is reported with the wrong-password message.
	    /// </summary>
	    public Jrk(Jrf reader, string providerName)
		{
		  string curveName = null;
		  string text;
		  try
		  {
            curveName = Jri.h(reader.Nk());
		  }
		  catch (System.Exception)
		  {
            text = "Error decoding key: password was incorrect.";
			throw new JYJ(280, text);
		  }
		  this.o = Jri.s(curveName);
		  try
		  {
            this.I = Jri.w(reader.NN(), curveName);
		  }
		  catch (System.Exception)
		  {
            text = "Error decoding key: password was incorrect.";
			throw new JYJ(280, text);
		  }
		  this.t(providerName);
		}
	}

	internal sealed class Jra : Jri
	{
		public Jra(byte[] keyData, string providerName)
		{
		  string curveName = null;
		  Jrf reader = null;
		  string text;
		  try
		  {
			reader = new Jrf(keyData);
			// Skips two 4-byte integers before the curve name. The private scalar that follows is
			// bit-length prefixed, so it is read with NY.
			reader.r();
			reader.r();
			curveName = Jri.h(reader.Nk());
		  }
		  catch (System.Exception)
		  {
			text = "Error decoding key: password was incorrect.";
			throw new JYJ(280, text);
		  }
		  this.o = Jri.s(curveName);
		  try
		  {
			this.v = new Jwt(1, reader.NY());
		  }
		  catch (System.Exception)
		  {
			text = "Error decoding key: password was incorrect.";
			throw new JYJ(280, text);
		  }
		  this.t(providerName);
		}
	}
	internal sealed class Jre : Jri
	{
		/// <summary>
		/// Builds from parts that are already decoded. Either publicPoint or privateValue may be
		/// null, as long as t finds the other.
		/// </summary>
		public Jre(string curveName, JSS publicPoint, Jwt privateValue, string providerName)
		{
            this.o = Jri.s(curveName);
            this.I = publicPoint;
            this.v = privateValue;
            this.t(providerName);
		}
	}
}
