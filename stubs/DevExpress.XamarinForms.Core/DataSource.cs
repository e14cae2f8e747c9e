// Stand-in for DevExpress's data-source rows that the chart adapters read, written from 003's callers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.Core.Utils.Internal;

namespace DevExpress.XamarinForms.Core.Internal {
    public interface IDataSourceRow {
        object DataObject { get; }
        object GetFieldValue(string field);
    }

    /// <summary>
    /// Rows of a bound data source. An IList is read live, so items added to it later are seen;
    /// any other enumerable is copied once.
    /// </summary>
    public class DataSourceHolder {
        readonly IList items;

        public DataSourceHolder(object dataSource) {
            items = dataSource as IList ?? (dataSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
        }
        public int RowCount => items.Count;
        /// <summary>
        /// A row handed back as reuse is pointed at the new item instead of allocating another.
        /// </summary>
        public IDataSourceRow GetRow(int index, IDataSourceRow reuse) {
            if(reuse is DataSourceRow row) {
                row.DataObject = items[index];
                return row;
            }
            return new DataSourceRow(items[index]);
        }

        class DataSourceRow : IDataSourceRow {
            public DataSourceRow(object dataObject) {
                DataObject = dataObject;
            }
            public object DataObject { get; set; }
            /// <summary>
            /// "." names the item itself; any other field is read as a property of the item.
            /// </summary>
            public object GetFieldValue(string field) {
                if(field == ".")
                    return DataObject;
                ReflectionUtils.TryGetPropertyValue(DataObject, field, out object value);
                return value;
            }
        }
    }
}
