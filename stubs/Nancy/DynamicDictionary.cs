// A working replacement for Nancy's DynamicDictionary: named values read as x.name or x["name"]
// (case ignored), each converting implicitly to the type it is assigned to.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;

namespace Nancy
{
    public class DynamicDictionary : DynamicObject
    {
        private readonly IDictionary<string, object> dictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public dynamic this[string name]
        {
            get
            {
                object value;
                dictionary.TryGetValue(name, out value);
                return new DynamicDictionaryValue(value);
            }
            set
            {
                dictionary[name] = value is DynamicDictionaryValue ? ((DynamicDictionaryValue)value).Value : value;
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            this[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return dictionary.Keys;
        }
    }

    /// <summary>
    /// Only string and int conversions exist here; Nancy's value also converts to bool, Guid,
    /// DateTime and other types and has HasValue.
    /// </summary>
    public class DynamicDictionaryValue
    {
        public DynamicDictionaryValue(object value)
        {
            this.Value = value;
        }

        public object Value { get; private set; }

        public override string ToString()
        {
            return this.Value == null ? null : Convert.ToString(this.Value, CultureInfo.InvariantCulture);
        }

        public static implicit operator string(DynamicDictionaryValue value)
        {
            return value.ToString();
        }

        public static implicit operator int(DynamicDictionaryValue value)
        {
            return Convert.ToInt32(value.Value, CultureInfo.InvariantCulture);
        }
    }
}
