/*
 * Defines a collection of named values and a managed class for it that keeps entries in a list, in
 * the order they were added. Each value is stored as its ToString text.
 */
using System.Collections.Generic;

namespace Interop.ExtractBaseClassLib
{
    /// <summary>
    /// A collection of named values.
    /// </summary>
    public interface ExPropertys
    {
        uint GetCount();
        ExProperty GetPropertyValueByIndex(uint index);
        void AddPropertyOrig(string name, ref object value);
    }

    /// <summary>
    /// One named value of an ExPropertys collection.
    /// </summary>
    public interface ExProperty
    {
        string GetName();
        string GetValue();
    }

    /// <summary>
    /// The property collection as a managed class, in insertion order.
    /// </summary>
    public class ExPropertysClass : ExPropertys
    {
        private readonly List<ExProperty> items = new List<ExProperty>();

        public uint GetCount()
        {
            // The count is returned as uint to match the interface.
            return (uint)items.Count;
        }

        public ExProperty GetPropertyValueByIndex(uint index)
        {
            // An index at or past the count makes the List throw ArgumentOutOfRangeException.
            return items[(int)index];
        }

        public void AddPropertyOrig(string name, ref object value)
        {
            // A null value is stored as null. A name that is already present is added again rather
            // than replaced.
            items.Add(new ExPropertyClass(name, value == null ? null : value.ToString()));
        }
    }

    public class ExPropertyClass : ExProperty
    {
        private readonly string name;
        private readonly string value;

        public ExPropertyClass(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string GetName()
        {
            return name;
        }

        public string GetValue()
        {
            return value;
        }
    }
}
