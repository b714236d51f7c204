using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace TALRANIA.ProtocolFraming
{
    /// <summary>
    /// A data object of the RT, MI and Iqp channels: a set of named text fields, written on the
    /// wire as UTF-8 text, the convention of the Arm channel:
    ///   TypeName \x02 Name=Value \x02 Name=Value ... \x03
    /// Fields are split by char 2 and records end with char 3, so one buffer may hold several
    /// records; a value runs from the first '=' to the next separator. A record is read back
    /// into the type of its name; fields it does not declare stay in Values.
    /// </summary>
    public abstract class FieldRecord
    {
        public const char FieldSeparator = (char)2;
        public const char RecordSeparator = (char)3;

        private static Dictionary<string, Type> recordTypes = typeof(FieldRecord).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(FieldRecord)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            .ToDictionary(t => t.Name);

        private Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// Every field of the record by name; a field never set reads as "".
        /// </summary>
        public IDictionary<string, string> Values
        {
            get { return _values; }
        }

        protected string Get([CallerMemberName] string name = null)
        {
            string value;
            return _values.TryGetValue(name, out value) ? value : "";
        }

        protected void Set(string value, [CallerMemberName] string name = null)
        {
            _values[name] = value ?? "";
        }

        public string ToRecord()
        {
            StringBuilder record = new StringBuilder(GetType().Name);
            foreach (KeyValuePair<string, string> field in _values)
                record.Append(FieldSeparator).Append(field.Key).Append('=').Append(field.Value);
            return record.Append(RecordSeparator).ToString();
        }

        /// <summary>
        /// Reads every record of the text whose type is T or derives from it; records of other
        /// types are passed over.
        /// </summary>
        public static List<T> ReadRecords<T>(string text) where T : FieldRecord
        {
            List<T> records = new List<T>();
            foreach (string record in text.Split(new[] { RecordSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = record.Split(FieldSeparator);
                Type type;
                if (!recordTypes.TryGetValue(fields[0], out type) || !typeof(T).IsAssignableFrom(type))
                    continue;

                T item = (T)Activator.CreateInstance(type);
                for (int i = 1; i < fields.Length; i++)
                {
                    int split = fields[i].IndexOf('=');
                    if (split > 0)
                        item._values[fields[i].Substring(0, split)] = fields[i].Substring(split + 1);
                }
                records.Add(item);
            }
            return records;
        }

        public static List<T> ReadRecords<T>(byte[] buffer) where T : FieldRecord
        {
            return ReadRecords<T>(Encoding.UTF8.GetString(buffer));
        }

        protected void CopyFrom(FieldRecord source)
        {
            foreach (KeyValuePair<string, string> field in source._values)
                _values[field.Key] = field.Value;
        }
    }
}
