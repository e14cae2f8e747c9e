// Stand-in for DevExpress's chart data layer (adapters, data interfaces, change events), written from 003's and 001's callers.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Charts {
    public enum SeriesDataType { Numeric, DateTime, Qualitative }

    [Flags]
    public enum ValueType { Value = 1, Weight = 2, High = 4, Low = 8, Open = 16, Close = 32 }

    public enum DataChangeType { Reset, Add, Insert, Remove, Change }

    public class DataChangedEventArgs : EventArgs {
        DataChangedEventArgs(DataChangeType changeType, int index, int count) {
            ChangeType = changeType;
            Index = index;
            Count = count;
        }
        public DataChangeType ChangeType { get; }
        public int Index { get; }
        public int Count { get; }

        public static DataChangedEventArgs Reset() => new DataChangedEventArgs(DataChangeType.Reset, -1, 0);
        public static DataChangedEventArgs Add(int count) => new DataChangedEventArgs(DataChangeType.Add, -1, count);
        public static DataChangedEventArgs Insert(int index, int count) => new DataChangedEventArgs(DataChangeType.Insert, index, count);
        public static DataChangedEventArgs Remove(int index, int count) => new DataChangedEventArgs(DataChangeType.Remove, index, count);
        public static DataChangedEventArgs Change(int index, int count) => new DataChangedEventArgs(DataChangeType.Change, index, count);
    }

    public delegate void DataChangedEventHandler(object sender, DataChangedEventArgs e);

    public interface IChangeableSeriesData {
        event DataChangedEventHandler DataChanged;
    }

    public interface IXYSeriesData {
        int GetDataCount();
        SeriesDataType GetDataType();
        object GetKey(int index);
        DateTime GetDateTimeArgument(int index);
        double GetNumericArgument(int index);
        string GetQualitativeArgument(int index);
        double GetValue(ValueType valueType, int index);
    }

    public interface IPieSeriesData {
        int GetDataCount();
        string GetLabel(int index);
        double GetValue(int index);
    }

    public interface ICustomPointColorizer {
        Color GetColor(ColoredPointInfo info);
        ILegendItemProvider GetLegendItemProvider();
    }

    public interface ILegendItemProvider {
        int GetLegendItemCount();
        CustomLegendItem GetLegendItem(int index);
    }

    public class ColoredPointInfo {
        public ColoredPointInfo(int[] pointIndexes) {
            PointIndexes = pointIndexes;
        }
        public int[] PointIndexes { get; }
    }

    /// <summary>
    /// Two items with the same text and colour are the same legend entry.
    /// </summary>
    public class CustomLegendItem {
        public CustomLegendItem(string text, Color color) {
            Text = text;
            Color = color;
        }
        public string Text { get; }
        public Color Color { get; }
        public override bool Equals(object obj) => obj is CustomLegendItem item && item.Text == Text && item.Color == Color;
        public override int GetHashCode() => (Text, Color).GetHashCode();
    }

    public class DataSourceKey {
        public DataSourceKey(int index, object dataObject) {
            Index = index;
            DataObject = dataObject;
        }
        public int Index { get; }
        public object DataObject { get; }
    }

    public class ChartsBindingUtils : BindingUtils {
        public static ChartsBindingUtils ChartsInstance { get; } = new ChartsBindingUtils();
    }

    /// <summary>
    /// Reads its rows from DataSource. A source that reports its own changes passes each one on as
    /// DataChanged; a new source is announced as a reset.
    /// </summary>
    public abstract class DataSourceAdapterBase : BindableObject, IChangeableSeriesData, IDisposable {
        public static readonly BindableProperty DataSourceProperty = ChartsBindingUtils.ChartsInstance.CreateBindableProperty<DataSourceAdapterBase, object>(o => o.DataSource,
            propertyChanged: (obj, oldValue, newValue) => ((DataSourceAdapterBase)obj).OnDataSourceChanged(oldValue, newValue));

        DataChangedEventHandler dataChanged;

        public object DataSource {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }
        internal DataSourceHolder DataSourceHolder { get; private set; }

        void OnDataSourceChanged(object oldValue, object newValue) {
            if(oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if(newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
            DataSourceHolder = newValue == null ? null : new DataSourceHolder(newValue);
            OnDataSourceChanged();
        }
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            DataSourceHolder = new DataSourceHolder(DataSource);
            DataSourceCollectionChanged(sender, ToDataChangedEventArgs(e));
        }
        static DataChangedEventArgs ToDataChangedEventArgs(NotifyCollectionChangedEventArgs e) {
            switch(e.Action) {
                case NotifyCollectionChangedAction.Add: return DataChangedEventArgs.Insert(e.NewStartingIndex, e.NewItems.Count);
                case NotifyCollectionChangedAction.Remove: return DataChangedEventArgs.Remove(e.OldStartingIndex, e.OldItems.Count);
                case NotifyCollectionChangedAction.Replace: return DataChangedEventArgs.Change(e.NewStartingIndex, e.NewItems.Count);
                default: return DataChangedEventArgs.Reset();
            }
        }
        protected virtual void DataSourceCollectionChanged(object sender, DataChangedEventArgs e) {
            RaiseDataChanged(e);
        }
        protected virtual void OnDataSourceChanged() {
            RaiseDataChanged(DataChangedEventArgs.Reset());
        }
        protected void RaiseDataChanged(DataChangedEventArgs e) {
            dataChanged?.Invoke(this, e);
        }
        event DataChangedEventHandler IChangeableSeriesData.DataChanged {
            add { dataChanged += value; }
            remove { dataChanged -= value; }
        }
        public void Dispose() {
            if(DataSource is INotifyCollectionChanged collection)
                collection.CollectionChanged -= OnCollectionChanged;
        }
    }

    public class ValueDataMember {
        public ValueType Type { get; set; }
        public string Member { get; set; }
    }

    public class ValueDataMemberCollection : ObservableCollection<ValueDataMember> {
        /// <summary>
        /// The data member mapped to the value type, or null when none is.
        /// </summary>
        public string GetMemberByType(ValueType valueType) {
            return this.FirstOrDefault(it => it.Type == valueType)?.Member;
        }
    }

    /// <summary>
    /// An XY series' points: the argument of each row read from ArgumentDataMember and its values
    /// from ValueDataMembers. The rows are gathered again after each data change.
    /// </summary>
    [ContentProperty(nameof(ValueDataMembers))]
    public class SeriesDataAdapter : DataSourceAdapterBase, IXYSeriesData {
        IXYSeriesData rows;

        public string ArgumentDataMember { get; set; }
        public ValueDataMemberCollection ValueDataMembers { get; } = new ValueDataMemberCollection();

        IXYSeriesData Rows => rows ?? (rows = CreateRows());
        IXYSeriesData CreateRows() {
            var adapter = new TemplateSeriesDataAdapter(null, ArgumentDataMember, ValueDataMembers, ValueType.Value);
            for(int i = 0; i < (DataSourceHolder?.RowCount ?? 0); i++)
                adapter.AddRowToDataCource(DataSourceHolder.GetRow(i, null));
            return adapter;
        }
        protected override void OnDataSourceChanged() {
            rows = null;
            base.OnDataSourceChanged();
        }
        protected override void DataSourceCollectionChanged(object sender, DataChangedEventArgs e) {
            rows = null;
            base.DataSourceCollectionChanged(sender, e);
        }

        int IXYSeriesData.GetDataCount() => Rows.GetDataCount();
        SeriesDataType IXYSeriesData.GetDataType() => Rows.GetDataType();
        object IXYSeriesData.GetKey(int index) => Rows.GetKey(index);
        DateTime IXYSeriesData.GetDateTimeArgument(int index) => Rows.GetDateTimeArgument(index);
        double IXYSeriesData.GetNumericArgument(int index) => Rows.GetNumericArgument(index);
        string IXYSeriesData.GetQualitativeArgument(int index) => Rows.GetQualitativeArgument(index);
        double IXYSeriesData.GetValue(ValueType valueType, int index) => Rows.GetValue(valueType, index);
    }

    /// <summary>
    /// A pie series' points: each row's label from LabelDataMember and value from ValueDataMember.
    /// </summary>
    public class PieSeriesDataAdapter : DataSourceAdapterBase, IPieSeriesData {
        public string LabelDataMember { get; set; }
        public string ValueDataMember { get; set; }

        IDataSourceRow GetRow(int index) => DataSourceHolder.GetRow(index, null);
        int IPieSeriesData.GetDataCount() => DataSourceHolder?.RowCount ?? 0;
        string IPieSeriesData.GetLabel(int index) => GetRow(index).GetFieldValue(LabelDataMember)?.ToString();
        double IPieSeriesData.GetValue(int index) => Convert.ToDouble(GetRow(index).GetFieldValue(ValueDataMember));
    }
}

namespace DevExpress.XamarinForms.Charts.Internal {
    using System.Collections.Generic;

    public enum DataSourceScaleType { Numeric, DateTime, Qualitative }

    internal static class TypeDetectHelper {
        /// <summary>
        /// DateTime when every non-null argument is a date, Numeric when every one is a number,
        /// otherwise (including no arguments at all) Qualitative.
        /// </summary>
        public static DataSourceScaleType DetectArgumentDataType(List<IDataSourceRow> rows, string argumentDataMember) {
            var arguments = rows.Select(row => row.GetFieldValue(argumentDataMember)).Where(it => it != null).ToList();
            if(arguments.Count == 0)
                return DataSourceScaleType.Qualitative;
            if(arguments.All(it => it is DateTime))
                return DataSourceScaleType.DateTime;
            if(arguments.All(it => it is sbyte || it is byte || it is short || it is ushort || it is int || it is uint || it is long || it is ulong || it is float || it is double || it is decimal))
                return DataSourceScaleType.Numeric;
            return DataSourceScaleType.Qualitative;
        }
        /// <summary>
        /// The series is laid out along its argument scale, whatever values it carries.
        /// </summary>
        public static SeriesDataType GetSeriesType(ValueType valueTypes, DataSourceScaleType argumentType) {
            switch(argumentType) {
                case DataSourceScaleType.Numeric: return SeriesDataType.Numeric;
                case DataSourceScaleType.DateTime: return SeriesDataType.DateTime;
                default: return SeriesDataType.Qualitative;
            }
        }
    }
}
