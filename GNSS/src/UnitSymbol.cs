/*
 * Attribute carrying a unit symbol string, which can be changed through Symbol after construction.
 */
using System;

namespace GNSS
{
	public class UnitSymbol : Attribute
	{
		#region Member Variables 

		private string symbol;

		#endregion

		#region ControlMethods

		public UnitSymbol(string symbol)
		{
			this.symbol = symbol;
		}

		public string Symbol
		{
			get{return symbol;}
			set{symbol = value;}
		}

		#endregion
	}
}
