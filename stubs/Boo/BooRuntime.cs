// Stand-in for the Boo/UnityScript runtime (Boo.Lang, Boo.Lang.Runtime, UnityScript.Lang) that the
// converted scripts call: ICallable, and the RuntimeServices / UnityBuiltins helpers with their
// usual meaning (string joins, equality across numeric types and arrays, parseInt).
// Boo.Lang declares no List<T> on purpose: Party.cs imports it beside System.Collections.Generic.
using System;
using System.Globalization;

namespace Boo.Lang
{
	public interface ICallable { object Call(object[] args); }
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs) { return string.Concat(lhs, rhs); }
		public static string op_Addition(string lhs, object rhs) { return string.Concat(lhs, rhs); }

		// Equality as the converted scripts mean it: the same object, numbers of any numeric type by
		// value, Unity objects with Unity's null rule (a destroyed object equals null), arrays
		// element by element, otherwise Equals.
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if(ReferenceEquals(lhs, rhs)) return true;
			UnityEngine.Object ul = lhs as UnityEngine.Object, ur = rhs as UnityEngine.Object;
			if(ul is not null && (rhs == null || ur is not null)) return ul == ur;
			if(ur is not null && lhs == null) return ur == null;
			if(lhs == null || rhs == null) return false;
			if(IsNumber(lhs) && IsNumber(rhs))
			{
				if(IsFloating(lhs) || IsFloating(rhs)) return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
				return Convert.ToDecimal(lhs, CultureInfo.InvariantCulture) == Convert.ToDecimal(rhs, CultureInfo.InvariantCulture);
			}
			if(lhs is Array && rhs is Array) return op_Equality((Array)lhs, (Array)rhs);
			return lhs.Equals(rhs);
		}

		// Arrays are equal when both are null, or both have the same length and equal elements.
		public static bool op_Equality(Array lhs, Array rhs)
		{
			if(ReferenceEquals(lhs, rhs)) return true;
			if(lhs == null || rhs == null || lhs.Length != rhs.Length) return false;
			for(int i = 0; i < lhs.Length; i++)
				if(!EqualityOperator(lhs.GetValue(i), rhs.GetValue(i))) return false;
			return true;
		}

		static bool IsNumber(object o)
		{
			switch(Type.GetTypeCode(o.GetType()))
			{
				case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return !o.GetType().IsEnum;
				default: return false;
			}
		}
		static bool IsFloating(object o) { return o is float || o is double; }
	}
}

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		// parseInt of an integer: the integer itself.
		public static int parseInt(int value) { return value; }
	}
}
