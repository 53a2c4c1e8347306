/*
 * Plain 2D and 3D point structs, each with static helpers that compare two boxed values field by
 * field using exact double equality.
 */
namespace ShpDbfProxy
{
	public struct ECoordinate
	{
		public double x;
		public double y;

		/// <summary>
		/// Each argument is unboxed to ECoordinate, so any other boxed type throws
		/// InvalidCastException; a NaN field makes the result false.
		/// </summary>
		static public bool op_Equality (System.ValueType lhs, System.ValueType rhs)
		{ return (((ECoordinate)lhs).x == ((ECoordinate)rhs).x && ((ECoordinate)lhs).y == ((ECoordinate)rhs).y); }

		static public bool op_Inequality (System.ValueType lhs, System.ValueType rhs)
		{ return (!op_Equality(lhs, rhs)); }
	}

	public struct ECoordinate3D
	{
		public double x;
		public double y;
		public double z;

		static public bool op_Equality (System.ValueType lhs, System.ValueType rhs)
		{ return (((ECoordinate3D)lhs).x == ((ECoordinate3D)rhs).x && ((ECoordinate3D)lhs).y == ((ECoordinate3D)rhs).y && ((ECoordinate3D)lhs).z == ((ECoordinate3D)rhs).z); }

		/// <summary>
		/// Negates op_Equality, so coordinates containing NaN compare as unequal here.
		/// </summary>
		static public bool op_Inequality (System.ValueType lhs, System.ValueType rhs)
		{ return (!op_Equality(lhs, rhs)); }
	}
}
