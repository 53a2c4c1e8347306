/*
 * Stores one feature's values in a list indexed by field number. Every typed setter stores through
 * Set, and every getter reads through Get and converts with Convert in the invariant culture. A
 * value stored as text can therefore be read back typed: "2.5" gives 2.5 from GetNumber, while
 * text that cannot convert makes the getter throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MapData
{
    /// <summary>
    /// The attribute values of one feature, by field index. Setting an index beyond the end grows
    /// the collection; indexes never set read as empty (0, "", false, DateTime.MinValue).
    /// </summary>
    public class AttributeCollection
    {
        private List<object> values = new List<object>();

        public void SetNumber(int index, double value)
        {
            Set(index, value);
        }

        public void SetText(int index, string value)
        {
            Set(index, value);
        }

        public void SetDate(int index, DateTime value)
        {
            Set(index, value);
        }

        public void SetTrue(int index, bool value)
        {
            Set(index, value);
        }

        public double GetNumber(int index)
        {
            return Convert.ToDouble(Get(index), CultureInfo.InvariantCulture);
        }

        public string GetText(int index)
        {
            return Convert.ToString(Get(index), CultureInfo.InvariantCulture);
        }

        public DateTime GetDate(int index)
        {
            return Convert.ToDateTime(Get(index), CultureInfo.InvariantCulture);
        }

        public bool IsTrue(int index)
        {
            return Convert.ToBoolean(Get(index), CultureInfo.InvariantCulture);
        }

        internal object Get(int index)
        {
            // Negative and too-large indexes both give null here rather than throwing.
            return (index >= 0 && index < values.Count) ? values[index] : null;
        }

        internal void Set(int index, object value)
        {
            // Gaps are filled with nulls: Set(3, x) on an empty list adds four entries, three
            // nulls and x at index 3. A negative index adds nothing and makes the assignment throw
            // ArgumentOutOfRangeException.
            while (values.Count <= index)
                values.Add(null);
            values[index] = value;
        }

        internal void Clear()
        {
            values.Clear();
        }
    }
}
