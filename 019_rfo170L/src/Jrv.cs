/*
 * Models a DSA key as domain values a, C and W, a public value n and a private value H, and builds
 * provider key objects from them. Each subclass decodes one layout into the fields: ASN.1 private
 * or public structures, prefixed Jrf records, or .NET DSAParameters. It then calls U. U checks the
 * fields, derives a missing public value from the private one, and builds the keys through the DSA
 * factory. Every decode or validation error surfaces as JYJ code 280.
 */
using System;

namespace rfo170L
{
    internal abstract class Jrv : JtZ
    {
        /// <summary>
        /// This H hides JtZ.H: inside this class, H is the private value, and the built public key
        /// goes to base.H. Going by JrG's mapping: a is P, C is Q, W is G, n is Y and H is X.
        /// </summary>
        protected internal Jwt H = null;
        protected internal Jwt a = null;
        protected internal Jwt C = null;
        protected internal Jwt W = null;
        protected internal Jwt n = null;
        protected internal Jrv()
        {
            // Type code 2 marks DSA keys.
            t = 2;
        }

        protected internal void U(string providerName)
        {
            string text;
            if (!(a != null && C != null && W != null))
			{
				text = "DSA key data is missing one or more parameters.";
				throw new JYJ(280, text);
			}
			if (!(n != null || H != null))
			{
				text = "DSA key data contained no public or private values.";
				throw new JYJ(280, text);
			}
			if (this.n == null)
			{
				// A missing public value is computed from W, H and a, so a private-only input also
				// gets a public half.
				this.n = this.W.M(this.H, this.a);
			}
			try
			{
				Jwu factory = JtZ.J("DSA", providerName);
				if (this.n != null)
				{
                    base.H = factory.jS(new JSp(this.n, this.a, this.C, this.W));
				}
				// A private key is built only when a private value was decoded.
				if (this.H != null)
				{
                    j = factory.jD(new JSH(this.H, this.a, this.C, this.W));
				}
			}
			catch (Exception)
			{
			  text = "Could not validate DSA key data.";
			  throw new JYJ(280, text);
			}
        }
        public override int uQ()
        {
            // The size is taken from a. With it unset, the size is 0.
            return (this.a != null ? this.a.J() : 0);
        }
    }

    internal sealed class JrQ : Jrv
    {
        /// <summary>
        /// Private key layout: after two leading values comes either P inline with Q and G, or an
        /// algorithm identifier whose parameters hold P, Q and G. Then comes the key element, which
        /// is reparsed as its own structure when bit 4 is set.
        /// </summary>
        internal JrQ(byte[] keyData, string providerName)
        {
			try
			{
			  Jtw reader = new Jtw(keyData);
			  Jtw parameterReader = reader;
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
			    parameterReader = new Jtw(algorithmReader.M());
			    array = parameterReader.M();
			  }
			  if ((parameterReader.y() & 2) != 2)
			  {
			    string text = "Unknown ASN.1 format for DSA key.";
			    throw new JYJ(280, text);
			  }
			  a = new Jwt(1, array);
			  C = new Jwt(1, parameterReader.M());
			  W = new Jwt(1, parameterReader.M());
			  array = reader.M();
			  if ((reader.y() & 4) == 4)
			  {
			    reader = new Jtw(array);
			    array = reader.M();
			  }
			  if ((reader.y() & 2) != 2)
			  {
                  string text = "Unknown ASN.1 format for DSA key.";
			      throw new JYJ(280, text);
			  }
				// When k() reports another element, the current one is the public value and the
				// next one is the private value. Otherwise the single value is private.
				if (reader.k())
				{
				  n = new Jwt(1, array);
				  array = reader.M();
				  if ((reader.y() & 2) != 2)
				  {
					string text = "Unknown ASN.1 format for DSA key.";
					throw new JYJ(280, text);
				  }
				}
			  H = new Jwt(1, array);
			}
			catch (System.Exception)
			{
              string text = "Error decoding key: password was incorrect.";
			  throw new JYJ(280, text);
			}
            U(providerName);
        }
    }

    internal sealed class Jrw : Jrv
    {
        /// <summary>
        /// Public key layout: parameters as in JrQ, then an element reparsed after dropping its
        /// first byte when y() &amp; 3 == 3. It yields only the public value n.
        /// </summary>
        internal Jrw(byte[] keyData, string providerName)
        {
		  byte[] array;
		  try
		  {
			Jtw reader = new Jtw(keyData);
			Jtw parameterReader = reader;
			array = null;
		    try
			{
			  reader.P();
			  array = reader.M();
			}
		    catch (System.Exception)
			{
			  string text = "Error decoding key: password was incorrect.";
			  throw new JYJ(280, text);
			}
			if ((reader.y() & 16) == 16)
			{
			  Jtw algorithmReader = new Jtw(array);
			  algorithmReader.g();
			  parameterReader = new Jtw(algorithmReader.M());
			  array = parameterReader.M();
			}
			if ((parameterReader.y() & 2) != 2)
			{
			  string text = "Unknown ASN.1 format for DSA key.";
			  throw new JYJ(280, text);
			}
			a = new Jwt(1, array);
			C = new Jwt(1, parameterReader.M());
			W = new Jwt(1, parameterReader.M());
			array = reader.M();
			if ((reader.y() & 3) == 3)
			{
			  reader = new Jtw(JYo.b(array, 1, array.Length - 1));
			  array = reader.M();
			}
			if ((reader.y() & 2) != 2)
			{
			  string text = "Unknown ASN.1 format for DSA key.";
			  throw new JYJ(280, text);
			}
			n = new Jwt(1, array);
		  }
		  catch (System.Exception)
		  {
            string text = "Error decoding key: password was incorrect.";
			throw new JYJ(280, text);
		  }
            U(providerName);
        }
    }

    internal sealed class JrS : Jrv
    {
        /// <summary>
        /// Skips two 4-byte integers, then reads five bit-length-prefixed values in the order P, G,
        /// Q, Y, X. Note that G comes before Q.
        /// </summary>
        public JrS(byte[] keyData, string providerName)
        {
            Jrf reader = new Jrf(keyData);
			try
			{
				reader.r();
				reader.r();
                a = new Jwt(1, reader.NY());
                W = new Jwt(1, reader.NY());
                C = new Jwt(1, reader.NY());
                n = new Jwt(1, reader.NY());
                H = new Jwt(1, reader.NY());
			}
			catch (System.Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            U(providerName);
        }
    }

    internal sealed class Jrt : Jrv
    {
        internal static byte[] L;
        /// <summary>
        /// Length-prefixed P, Q, G, Y: a public key only, so H stays null.
        /// </summary>
        public Jrt(Jrf reader, string providerName)
        {
			try
			{
                a = new Jwt(1, reader.NN());
                C = new Jwt(1, reader.NN());
                W = new Jwt(1, reader.NN());
                n = new Jwt(1, reader.NN());
			}
			catch (System.Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            U(providerName);
        }
    }

    internal sealed class Jrr : Jrv
    {
        /// <summary>
        /// The public reader gives P, Q, G and Y; the private reader gives only X.
        /// </summary>
        public Jrr(Jrf publicReader, Jrf privateReader, string providerName)
        {
			try
			{
                a = new Jwt(1, publicReader.NN());
                C = new Jwt(1, publicReader.NN());
                W = new Jwt(1, publicReader.NN());
                n = new Jwt(1, publicReader.NN());
                H = new Jwt(1, privateReader.NN());
			}
			catch (System.Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            U(providerName);
        }
    }

    internal sealed class JrG : Jrv
    {
        /// <summary>
        /// Copies non-empty DSAParameters fields. If Y is absent but X is present, U derives Y.
        /// </summary>
        public JrG(System.Security.Cryptography.DSAParameters parameters, string providerName)
        {
			try
			{
				if (parameters.P != null && parameters.P.Length > 0)
				{
                    a = new Jwt(1, parameters.P);
				}
				if (parameters.Q != null && parameters.Q.Length > 0)
				{
                    C = new Jwt(1, parameters.Q);
				}
				if (parameters.G != null && parameters.G.Length > 0)
				{
                    W = new Jwt(1, parameters.G);
				}
				if (parameters.Y != null && parameters.Y.Length > 0)
				{
                    n = new Jwt(1, parameters.Y);
				}
				if (parameters.X != null && parameters.X.Length > 0)
				{
                    H = new Jwt(1, parameters.X);
				}
			}
			catch (System.Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            U(providerName);
        }
    }
}
