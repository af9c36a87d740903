/*
 * Models an RSA key as separate big-integer fields and turns them into provider key objects. Each
 * subclass decodes one input layout into the fields: ASN.1 private or public structures, bit- or
 * byte-length-prefixed Jrf records, or .NET RSAParameters. It then calls x. x checks the fields,
 * fills any missing values it can derive, and builds the public key into H and the private key
 * into j through the RSA factory. Every decode or validation error surfaces as JYJ code 280.
 */
using System;

namespace rfo170L
{
    internal abstract class Jro : JtZ {
    protected internal Jwt I = null;
    protected internal Jwt G = null;
    protected internal Jwt Y = null;
    protected internal Jwt F = null;
    protected internal Jwt V = null;
    protected internal Jwt S = null;
    protected internal Jwt X = null;
    protected internal Jwt o = null;
        protected internal Jro()
        {
            // Type code 1 marks RSA keys.
            t = 1;
        }

        protected internal void x(string providerName)
        {
            string text;
            if (!(I != null))
			{
				text = "RSA key data contained no modulus.";
				throw new JYJ(280, text);
			}
			// A key needs the modulus and at least one exponent. G alone gives public only, Y
			// alone gives private only.
			if (!(G != null || Y != null))
			{
				text = "RSA key data contained no public or private values.";
				throw new JYJ(280, text);
			}
			try
			{
				Jwu factory = JtZ.J("RSA", providerName);
				if (G != null)
				{
					this.H = factory.jS(new Jwf(this.I, this.G));
				}
				if (this.Y != null)
				{
					if (this.G != null && this.F != null && this.V != null)
					{
						if (this.S == null)
						{
							this.S = this.Y.J(this.F.o(Jwt.w));
						}
						if (this.X == null)
						{
							this.X = this.Y.J(this.V.o(Jwt.w));
						}
						if (this.o == null)
						{
							this.o = this.V.d(this.F);
						}
						this.j = factory.jD(new JwN(this.I, this.G, this.Y, this.F, this.V, this.S, this.X, this.o));
					}
					else
					{
						this.j = factory.jD(new Jwl(this.I, this.Y));
					}
				}
			}
			catch (Exception)
			{
			  // Any factory or arithmetic failure is replaced by the generic 280 error.
			  text = "Could not validate RSA key data.";
			  throw new JYJ(280, text);
			}
        }
        public override int uQ()
        {
            // The size is taken from the modulus. With none set it is 0.
            return (this.I != null ? this.I.J() : 0);
        }
    }

    internal sealed class Jrc : Jro
    {
        /// <summary>
        /// Accepts a bare private structure or a wrapped one. When the element after the leading
        /// values has bit 16, it is an algorithm identifier that is skipped. The key then comes
        /// from the next element, which is reparsed as its own structure when bit 4 is set. After
        /// that come eight integers in order, starting with the modulus.
        /// </summary>
        public Jrc(byte[] keyData, string providerName)
        {
            Jtw reader = new Jtw(keyData);
			try
			{
			  reader.P();
			  reader.r();
			}
			catch (Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
			byte[] array = reader.M();
			if ((reader.y() & 16) == 16)
			{
			  Jtw algorithmReader = new Jtw(array);
			  algorithmReader.g();
			  algorithmReader.o();
			  array = reader.M();
			  if ((reader.y() & 4) == 4)
			  {
			    reader = new Jtw(array);
			    reader.P();
			    reader.r();
			    array = reader.M();
			  }
			}
			// The element that becomes the modulus must have bit 2 set in y().
			if ((reader.y() & 2) != 2)
			{
			  string text = "Unknown ASN.1 format for RSA key.";
			  throw new JYJ(280, text);
			}
			try
			{
                I = new Jwt(1, array);
                G = new Jwt(1, reader.M());
                Y = new Jwt(1, reader.M());
                F = new Jwt(1, reader.M());
                V = new Jwt(1, reader.M());
                S = new Jwt(1, reader.M());
                X = new Jwt(1, reader.M());
                o = new Jwt(1, reader.M());
			}
			catch (Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            x(providerName);
        }
    }

    internal sealed class JrJ : Jro
    {
        /// <summary>
        /// Public key layout: an optional algorithm identifier, then an element that, when y()
        /// &amp; 3 == 3, is reparsed after its first byte is dropped. It yields the modulus and G.
        /// </summary>
        public JrJ(byte[] keyData, string providerName)
        {
            Jtw reader = new Jtw(keyData);
            byte[] array = null;
			try
			{
			  reader.P();
			  array = reader.M();
			}
			catch (Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
			if ((reader.y() & 16) == 16)
			{
				Jtw algorithmReader = new Jtw(array);
				algorithmReader.g();
				algorithmReader.o();
				array = reader.M();
			}
			if ((reader.y() & 3) == 3)
			{
			  reader = new Jtw(JYo.b(array, 1, array.Length - 1));
			  reader.P();
			  array = reader.M();
			}
			if ((reader.y() & 2) != 2)
			{
			  string text = "Unknown ASN.1 format for RSA key.";
			  throw new JYJ(280, text);
			}
			try
			{
                I = new Jwt(1, array);
                G = new Jwt(1, reader.M());
			}
			catch (Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            x(providerName);
        }
    }

    internal sealed class Jrm : Jro {
        /// <summary>
        /// Skips one 4-byte integer, then reads six bit-length-prefixed values in the order G, Y,
        /// I, o, V, F. Note that the second prime comes before the first. S and X are left for x to
        /// derive.
        /// </summary>
        public Jrm(byte[] keyData, string providerName)
        {
            try
			{
				Jrf reader = new Jrf(keyData);
				reader.r();
                G = new Jwt(1, reader.NY());
                Y = new Jwt(1, reader.NY());
                I = new Jwt(1, reader.NY());
                o = new Jwt(1, reader.NY());
                V = new Jwt(1, reader.NY());
                F = new Jwt(1, reader.NY());
			}
			catch (Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            x(providerName);
        }
    }

    internal sealed class Jrp : Jro
    {
        /// <summary>
        /// Length-prefixed G, then the modulus: a public key only.
        /// </summary>
        public Jrp(Jrf reader, string providerName)
        {
			try
			{
                G = new Jwt(1, reader.NN());
                I = new Jwt(1, reader.NN());
			}
			catch (Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            x(providerName);
        }
    }

    internal sealed class JrH : Jro
    {
        /// <summary>
        /// The public reader supplies G and the modulus; the private reader supplies Y, F, V and o.
        /// x derives S and X because they are never read here.
        /// </summary>
        public JrH(Jrf publicReader, Jrf privateReader, string providerName)
        {
			try
			{
                G = new Jwt(1, publicReader.NN());
                I = new Jwt(1, publicReader.NN());
                Y = new Jwt(1, privateReader.NN());
                F = new Jwt(1, privateReader.NN());
                V = new Jwt(1, privateReader.NN());
                o = new Jwt(1, privateReader.NN());
			}
			catch (Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            x(providerName);
        }
    }

    internal sealed class Jrx : Jro
    {
        /// <summary>
        /// Copies only non-empty RSAParameters fields. DP and DQ are not read, so S and X are
        /// computed in x whenever Exponent, P and Q are present.
        /// </summary>
        public Jrx(System.Security.Cryptography.RSAParameters parameters, string providerName)
        {
			try
			{
				if (parameters.Exponent != null && parameters.Exponent.Length > 0)
				{
                    G = new Jwt(1, parameters.Exponent);
				}
				if (parameters.Modulus != null && parameters.Modulus.Length > 0)
				{
                    I = new Jwt(1, parameters.Modulus);
				}
				if (parameters.D != null && parameters.D.Length > 0)
				{
                    Y = new Jwt(1, parameters.D);
				}
				if (parameters.P != null && parameters.P.Length > 0)
				{
                    F = new Jwt(1, parameters.P);
				}
				if (parameters.Q != null && parameters.Q.Length > 0)
				{
                    V = new Jwt(1, parameters.Q);
				}
				if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
				{
                    o = new Jwt(1, parameters.InverseQ);
				}
			}
			catch (Exception)
			{
                string text = "Error decoding key: password was incorrect.";
				throw new JYJ(280, text);
			}
            x(providerName);
        }
    }
}
