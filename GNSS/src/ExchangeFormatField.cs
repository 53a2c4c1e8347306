/*
 * Reads one fixed-width field out of a text line, typed by a format code such as F10.4, 3I6, A20,
 * 5X or D19.12. The constructor stores the start column and turns the code into a value type, a
 * total length and, for arrays, a count and a column width. SetLine supplies the text, and
 * ReadValue cuts Substring(startIndex, length) from it and converts it, so one instance can be
 * reused line after line.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace GNSS
{
	public class ExchangeFormatField
	{
		/// <summary>
		/// The digits after the point in F and D codes are captured but not used; the decimal point
		/// in the text itself decides the value.
		/// </summary>
		private static Regex floatRegex = new Regex("^F(\\d+).(\\d+)$");
		private static Regex floatArrayRegex = new Regex("^(\\d+)F(\\d+).(\\d+)$");
		private static Regex integerRegex = new Regex("^I(\\d+)$");
		private static Regex integerArrayRegex = new Regex("^(\\d+)I(\\d+)$");
		private static Regex asciiRegex = new Regex("^A(\\d+)$");
		private static Regex undefinedRegex = new Regex("^(\\d+)X$");
		private static Regex doubleRegex = new Regex("^D(\\d+).(\\d+)$");
		
		#region Member Variables

		int startIndex;
		
		int length;

		string line = string.Empty;		

		ExchangeFormatValueTypeEnum valueType;

		int arraySize;
		
		int arrayColumnLength;
		
		#endregion
		
		#region Control Methods
				
		public ExchangeFormatField(int startIndex, string format)
		{
			this.startIndex = startIndex;	
			Initialize(format);
		}
		
		public string Line
		{
			get {return line;}
		}

		public int StartIndex
		{
			get {return startIndex;}
		}

		public int Length
		{
			get {return length;}
		}

		public ExchangeFormatValueTypeEnum ValueType
		{
			get {return valueType;}
		}

		public int ArraySize
		{
			get {return arraySize;}
		}

		public int ArrayColumnLength
		{
			get {return arrayColumnLength;}
		}		
		#endregion
		
		/// <summary>
		/// Must be called before ReadValue; until then the line is empty and any field with nonzero
		/// length fails.
		/// </summary>
		public void SetLine(string line)
		{
			this.line = line;	
		}

		/// <summary>
		/// Returns false rather than throwing when the line is too short, the text does not parse
		/// or the code was unknown. Value is then null, except that an array field may keep its
		/// partly filled array.
		/// </summary>
		public bool ReadValue(out object value)
		{
			value = null;
			int index = 0;

			try
			{
				string item = line.Substring(startIndex,length);

				switch(valueType)
				{
					case ExchangeFormatValueTypeEnum.Float:
						value = double.Parse(item.Trim(), CultureInfo.InvariantCulture);
						break;

					case ExchangeFormatValueTypeEnum.FloatArray:
						value = new double[arraySize];
						index = 0;
						for(int i=0; i<arraySize; i++)
						{
							// For 3F10.4, the 30-character item yields elements from offsets 0, 10
							// and 20.
							string entry = item.Substring(index, arrayColumnLength);
							((double[])value)[i] = double.Parse(entry.Trim(), CultureInfo.InvariantCulture);
							index += arrayColumnLength;
						}
						break;
				
					case ExchangeFormatValueTypeEnum.Integer:
						// Integers parse with the current culture, floats with the invariant one.
						value = int.Parse(item.Trim());
						break;
					case ExchangeFormatValueTypeEnum.IntegerArray:
						value = new Int32[arraySize];
						index = 0;
						for(int i=0; i<arraySize; i++)
						{
							string entry = item.Substring(index, arrayColumnLength);
							((int[])value)[i] = int.Parse(entry.Trim());
							index += arrayColumnLength;
						}
						break;
					
					case ExchangeFormatValueTypeEnum.ASCII:
					// nX fields come back as trimmed text, like ASCII ones.
					case ExchangeFormatValueTypeEnum.Undefined:
						value = item.Trim();
						break;

					case ExchangeFormatValueTypeEnum.Double:
						// Only an uppercase D exponent is rewritten, so "0.1234D+02" reads as
						// 12.34.
						item = item.Replace('D','E');
						value = double.Parse(item.Trim(), System.Globalization.CultureInfo.InvariantCulture);
						break;

					case ExchangeFormatValueTypeEnum.Unknown:
					default:
						return false;
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The first matching pattern wins, and an unmatched code stays Unknown with length 0.
		/// Array lengths are count times width, e.g. 2I6 gives 12.
		/// </summary>
		private void Initialize(string format)
		{
			valueType = ExchangeFormatValueTypeEnum.Unknown;

			arraySize = 0;

			arrayColumnLength = 0;
			
			length = 0;
						
			if(floatRegex.IsMatch(format))
			{
				valueType = ExchangeFormatValueTypeEnum.Float;
				length = int.Parse(floatRegex.Replace(format,"$1"));
			}
			else
				if(floatArrayRegex.IsMatch(format))
			{
				valueType = ExchangeFormatValueTypeEnum.FloatArray;
				arraySize = int.Parse(floatArrayRegex.Replace(format,"$1"));
				arrayColumnLength = int.Parse(floatArrayRegex.Replace(format,"$2"));
				length = arraySize * arrayColumnLength;
			}
			else
				if(integerRegex.IsMatch(format))
			{
				valueType = ExchangeFormatValueTypeEnum.Integer;
				length = int.Parse(integerRegex.Replace(format,"$1"));
			}
			else
				if(integerArrayRegex.IsMatch(format))
			{
				valueType = ExchangeFormatValueTypeEnum.IntegerArray;				
				arraySize = int.Parse(integerArrayRegex.Replace(format,"$1"));
				arrayColumnLength = int.Parse(integerArrayRegex.Replace(format,"$2"));
				length = arraySize * arrayColumnLength;
			}
			else
				if(asciiRegex.IsMatch(format))
			{
				valueType = ExchangeFormatValueTypeEnum.ASCII;
				length = int.Parse(asciiRegex.Replace(format,"$1"));
			}
			else
				if(undefinedRegex.IsMatch(format))
			{
				valueType = ExchangeFormatValueTypeEnum.Undefined;
				length = int.Parse(undefinedRegex.Replace(format,"$1"));
			}
			else
				if(doubleRegex.IsMatch(format))
			{
				valueType = ExchangeFormatValueTypeEnum.Double;
				length = int.Parse(doubleRegex.Replace(format,"$1"));
			}
		}	
	}
}
