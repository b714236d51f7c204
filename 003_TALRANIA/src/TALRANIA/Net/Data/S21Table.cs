using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace TALRANIA.Net.Data
{
    /// <summary>
    /// A typed row: each column is a typed property of the row class, read and written under the
    /// property's name.
    /// </summary>
    public abstract class S21Row : DataRow
    {
        protected S21Row(DataRowBuilder builder)
            : base(builder)
        {
        }

        protected T Get<T>([CallerMemberName] string column = null)
        {
            return (T)this[column];
        }

        protected void Set<T>(T value, [CallerMemberName] string column = null)
        {
            this[column] = value == null ? (object)"" : value;
        }
    }

    /// <summary>
    /// A typed table whose columns are the public properties of its row class, each with a
    /// default value ("", 0 or false), so that a row made with a few fields set reads in full.
    /// </summary>
    public abstract class S21Table<TRow> : TypedTableBase<TRow> where TRow : S21Row
    {
        private Func<DataRowBuilder, TRow> _newRow;

        protected S21Table(string name, Func<DataRowBuilder, TRow> newRow, params string[] key)
        {
            TableName = name;
            _newRow = newRow;
            foreach (PropertyInfo property in typeof(TRow).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                DataColumn column = Columns.Add(property.Name, property.PropertyType);
                column.DefaultValue = property.PropertyType == typeof(string) ? "" : Activator.CreateInstance(property.PropertyType);
            }
            if (key.Length > 0)
                PrimaryKey = key.Select(k => Columns[k]).ToArray();
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        public TRow this[int index]
        {
            get { return (TRow)Rows[index]; }
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return _newRow(builder);
        }

        protected TRow FindByKey(params object[] key)
        {
            return (TRow)Rows.Find(key);
        }
    }
}
