/*
 * Field kinds that ExchangeFormatField picks from a format code; Unknown marks an unrecognized
 * code.
 */
using System;

namespace GNSS
{
	public enum ExchangeFormatValueTypeEnum
	{
		Unknown = 0,
		Float = 1,
		FloatArray = 2,
		Integer = 3,
		IntegerArray = 4,
		ASCII = 5,
		Undefined = 6,
		Double = 7
	}
}
