/*
 * Holds one series' rows in an in-memory list and presents them to chart code as XY series data.
 * Internal methods add, insert, remove or replace a row, and each successful change raises
 * DataChanged with the affected index and a count of one. Out-of-range indexes are ignored and
 * raise nothing. Reads look up fields by the argument member, or by the value member mapped to a
 * value type, and convert them on every call.
 */
using System;
using System.Collections.Generic;
using DevExpress.XamarinForms.Core.Internal;
namespace DevExpress.XamarinForms.Charts {
	using DevExpress.XamarinForms.Charts.Internal;
	internal class TemplateSeriesDataAdapter : IXYSeriesData, IChangeableSeriesData {
		/// <summary>
		/// List order is the point index used by every getter and by GetKey.
		/// </summary>
		readonly List<IDataSourceRow> dataSource;
		readonly object seriesDataMemberValue;
		readonly string argumentDataMember;
		readonly ValueDataMemberCollection valueDataMembers;
		readonly ValueType seriesValueTypes;
		event DataChangedEventHandler DataChanged;
		public TemplateSeriesDataAdapter(object seriesDataMember, string argumentDataMember,
			ValueDataMemberCollection valueDataMembers,
			ValueType seriesValueTypes) {
			this.dataSource = new List<IDataSourceRow>();
			this.seriesDataMemberValue = seriesDataMember;
			this.argumentDataMember = argumentDataMember;
			this.valueDataMembers = valueDataMembers;
			this.seriesValueTypes = seriesValueTypes;
		}
		internal object GetSeriesDataMemberValue() {
			return seriesDataMemberValue;
		}
		internal void AddRowToDataCource(IDataSourceRow row) {
			dataSource.Add(row);
			RaiseDataChanged(DataChangedEventArgs.Add(1));
		}
		internal void InsertRowInDataCource(int index, IDataSourceRow row) {
			// Unlike remove and change, index may equal Count, so inserting at Count appends.
			if(index < 0 || index > dataSource.Count)
				return;
			dataSource.Insert(index, row);
			RaiseDataChanged(DataChangedEventArgs.Insert(index, 1));
		}
		internal void RemoveRowFromDataCourceByIndex(int index) {
			if(index < 0 || index >= dataSource.Count)
				return;
			dataSource.RemoveAt(index);
			RaiseDataChanged(DataChangedEventArgs.Remove(index, 1));
		}
		internal void ChangeRowInDataCourceByIndex(int index, IDataSourceRow row) {
			if(index < 0 || index >= dataSource.Count)
				return;
			dataSource[index] = row;
			RaiseDataChanged(DataChangedEventArgs.Change(index, 1));
		}
		/// <summary>
		/// Called only after the list is updated, so handlers already see the new count.
		/// </summary>
		void RaiseDataChanged(DataChangedEventArgs e) {
			if(DataChanged != null)
				DataChanged(this, e);
		}
		int IXYSeriesData.GetDataCount() {
			return dataSource.Count;
		}
		SeriesDataType IXYSeriesData.GetDataType() {
			// The argument type is detected from the current rows on each call, so it can change
			// as rows change.
			DataSourceScaleType detectedArgumentDataType = TypeDetectHelper.DetectArgumentDataType(dataSource, argumentDataMember);
			return TypeDetectHelper.GetSeriesType(seriesValueTypes, detectedArgumentDataType);
		}
		object IXYSeriesData.GetKey(int index) {
			object dataSource = this.dataSource[index].DataObject;
			// The key pairs the row's position with its data object.
			return new DataSourceKey(index, dataSource);
		}
		DateTime IXYSeriesData.GetDateTimeArgument(int index) {
			return Convert.ToDateTime(dataSource[index].GetFieldValue(argumentDataMember));
		}
		double IXYSeriesData.GetNumericArgument(int index) {
			return Convert.ToDouble(dataSource[index].GetFieldValue(argumentDataMember));
		}
		string IXYSeriesData.GetQualitativeArgument(int index) {
			return dataSource[index].GetFieldValue(argumentDataMember).ToString();
		}
		double IXYSeriesData.GetValue(ValueType valueType, int index) {
			string dataMember = valueDataMembers.GetMemberByType(valueType);
			// A value type with no mapped member reads as 0 instead of throwing.
			if(!string.IsNullOrEmpty(dataMember))
				return Convert.ToDouble(dataSource[index].GetFieldValue(dataMember));
			else
				return 0;
		}
		/// <summary>
		/// Subscriptions through the interface go to the private event that RaiseDataChanged fires.
		/// </summary>
		event DataChangedEventHandler IChangeableSeriesData.DataChanged {
			add { DataChanged += value; }
			remove { DataChanged -= value; }
		}
	}
}
