/*
 * Define numeric evaluation results that expose one value as int, long, float and double, with
 * byte and short narrowed from the int form. GvA derives every accessor, the hash, equality and
 * text from ea(), and Gvp does the same from ed(). Two results are equal only when their runtime
 * types match exactly and their int values are equal.
 */
namespace dcp170D
{
	using System;
	using System.Runtime;
	using System.Collections;
	using System.Collections.Generic;
	using EvdeFen.Sql;
	
	// 
	// Abstract class representing a result of expression evaluation
	//
	
	internal abstract class Gvc
	{
		public abstract int eV();
		public abstract long eN();
		public abstract float eQ();
		public abstract double eu();
		
		public virtual byte eb()
		{
			// In an unchecked context the cast keeps only the low 8 bits. For example, 300 becomes
			// 44.
			byte value = (byte) eV();

			return value;
		}
		
		public virtual short eF()
		{
			short value = (short) eV();
			
			return value;
		}
	}
	
	// 
	// Evaluation result whose numeric value is given by ea()
	// 
	internal abstract class GvA : Gvc
	{
		private static long versionStamp = 20130319;

		/// <summary>
		/// The single source value behind every numeric accessor, GetHashCode, Equals and ToString
		/// in this class.
		/// </summary>
		public abstract int ea();
		public abstract GdQ ex();
		public abstract Gvf eG();
		public abstract int em();
		public abstract NNI<GvN> eS();
		public abstract NNI<Gvs> et();
		public abstract NNI<GvG> ep();
		public abstract NNI<GvT> er();
		public abstract NNI<GvH> ew();
		public abstract void ee();
		public abstract Gvs mp(string p0);
		public abstract Gvs NO(string p0, System.DateTime p1);
		public abstract GvG mr(byte[] p0);
		public abstract GvG O(string p0, string p1, string p2, byte[] p3, System.DateTime p4, int p5);
		public abstract GvG mw(byte[] p0);
		public abstract GvG V(string p0, string p1, string p2, byte[] p3, System.DateTime p4, int p5);
		public abstract GvG me(GvG p0);
		public abstract GvG mc(GvG p0);
		public abstract GvT md(Object p0);
		public abstract GvT my(GvT p0);
		public abstract GvT ml(GvT p0);
		public abstract GvH mZ(System.Collections.Generic.IDictionary<string, Object> p0);
		public abstract GvH Sj(GvH p0);
		public abstract GvH SK(GvH p0);
		public abstract void ec();
		
		public override byte eb()
		{
			byte value = (byte) ea();
			
			return value;
		}
		
		public override short eF()
		{
			short value = (short) ea();
			
			return value;
		}
		
		public override int eV()
		{
			int value = ea();
			
			return value;
		}
		
		public override long eN()
		{
			long value = ea();
			
			return value;
		}
		
		public override float eQ()
		{
			// An int above 2^24 may not fit a float exactly. For example, 16777217 becomes
			// 16777216.
			float value = ea();
			
			return value;
		}
		
		public override double eu()
		{
			double value = ea();
			
			return value;
		}
		
		public override int GetHashCode()
		{
			int hash = ea();
			
			return hash;
		}
		
		public override bool Equals(Object other)
		{
			// The exact type check makes two different subclasses unequal even when their ea()
			// values match.
			bool result = this == other || other != null && GetType() == other.GetType() && ea() == ((GvA) other).ea();
			
			return result;
		}
		
		public override string ToString()
		{
			string text = System.Convert.ToString(ea());
			
			return text;
		}
	}
	
	// 
	// Evaluation result which represents an integer value
	// 
	internal abstract class Gvp : Gvc
	{
		private static long versionStamp = 20130318;

		/// <summary>
		/// Plays the same role for Gvp that ea() plays for GvA.
		/// </summary>
		public abstract int ed();
		public abstract GNI ey();
		
		public override int eV()
		{
			int value = ed();
			
			return value;
		}
		
		public override long eN()
		{
			long value = ed();
			
			return value;
		}
		
		public override float eQ()
		{
			float value = ed();
			
			return value;
		}
		
		public override double eu()
		{
			double value = ed();
			
			return value;
		}
		
		public override int GetHashCode()
		{
			int hash = ed();
			
			return hash;
		}
		
		public override bool Equals(Object other)
		{
			// As in GvA, equality needs the same runtime type and the same ed() value.
			bool result = this == other || other != null&& GetType() == other.GetType() && ed() == ((Gvp) other).ed();
			
			return result;
		}
		
		public override string ToString()
		{
			string text = System.Convert.ToString(ed());
			
			return text;
		}
	}
}
