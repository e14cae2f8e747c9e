using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using DevExpress.Utils;
using DevExpress.XamarinForms.Core.Internal;

namespace DevExpress.XamarinForms.Charts {
	/// <summary>
	/// A class that allows you to dynamically set series point colors based on the data in the input data source.
	/// </summary>
	public class ColorDataAdapter : DataSourceAdapterBase, ICustomPointColorizer, ILegendItemProvider {
		public static readonly BindableProperty ColorDataMemberProperty = ChartsBindingUtils.ChartsInstance.CreateBindableProperty<ColorDataAdapter, string>(o => o.ColorDataMember, ".", BindingMode.OneWay, null, OnDataChanged, null, null, null);
		public static readonly BindableProperty LegendTextDataMemberProperty = ChartsBindingUtils.ChartsInstance.CreateBindableProperty<ColorDataAdapter, string>(o => o.LegendTextDataMember, string.Empty, BindingMode.OneWay, null, OnDataChanged, null, null, null);
		static void OnDataChanged(BindableObject obj, object oldValue, object newValue) {
			((ColorDataAdapter)obj).OnDataChanged();
		}

		List<CustomLegendItem> legendItems = new List<CustomLegendItem>();
		IDataSourceRow dataSourceRow;

		/// <summary>
		///  Gets or sets the data field containing colors.
		/// </summary>
		/// <value>The string that specifies the color data field.</value>
		public string ColorDataMember {
			get { return (string)GetValue(ColorDataMemberProperty); }
			set { SetValue(ColorDataMemberProperty, value); }
		}

		/// <summary>
		/// Gets or sets the name of a data source column used to specify the Color Legend item's text.
		/// </summary>
		/// <value>The name of a data source column used to specify the Color Legend item's text.</value>
		public string LegendTextDataMember {
			get { return (string)GetValue(LegendTextDataMemberProperty); }
			set { SetValue(LegendTextDataMemberProperty, value); }
		}

		/// <summary>
		/// Both property changes come through here: the chart is told to redraw everything, then
		/// the legend is rebuilt from the current data.
		/// </summary>
		void OnDataChanged() {
			RaiseDataChanged(DataChangedEventArgs.Reset());
			GenerateLegendItems();
		}

		Color GetColorByIndex(int index) {
			// Wraps the index into the row range, so with 4 rows index 5 reads row 1. Zero rows
			// would throw here.
			index %= DataSourceHolder.RowCount;
			// Reuses the previous row object across calls, so the cached row is shared state and
			// not safe for concurrent calls.
			dataSourceRow = DataSourceHolder.GetRow(index, dataSourceRow);
			if(!string.IsNullOrEmpty(ColorDataMember)) {
				object obj = dataSourceRow.GetFieldValue(ColorDataMember);
				// Values that are not a Color, including strings naming a color, fall through to
				// transparent.
				if(obj != null && obj is Color) {
					Color color = (Color)obj;
					return color;
				}
			}
			return DXColor.Transparent;
		}
		/// <summary>
		/// Averages each channel over every point sharing the marker. Example: red (1,0,0,1) and
		/// transparent (0,0,0,0) give (0.5,0,0,0.5), so a point without a color fades the average.
		/// </summary>
		Color CalculateAverageColor(int[] pointIndexes) {
			if(pointIndexes.Length == 0) {
				return DXColor.Transparent;
			}
			if(pointIndexes.Length == 1) {
				return GetColorByIndex(pointIndexes[0]);
			}
			double r = 0, g = 0, b = 0, a = 0;
			foreach(int index in pointIndexes) {
				Color newColor = GetColorByIndex(index);
				r += newColor.R;
				g += newColor.G;
				b += newColor.B;
				a += newColor.A;
			}
			int count = pointIndexes.Length;
			r /= count;
			g /= count;
			b /= count;
			a /= count;
			return Color.FromRgba(r, g, b, a);
		}

		void GenerateLegendItems() {
			legendItems.Clear();
			if (DataSourceHolder == null) {
				return;
			}
			// Duplicate text and color pairs collapse into one entry only if CustomLegendItem
			// defines value equality; the resulting order is not guaranteed to follow the rows.
			HashSet<CustomLegendItem> items = new HashSet<CustomLegendItem>();
			for (int i = 0; i < DataSourceHolder.RowCount; i++) {
				IDataSourceRow row = DataSourceHolder.GetRow(i, null);
				// Falls back to the zero-based row number when no text member is set or the field
				// is null.
				string itemText = i.ToString();
				if (!string.IsNullOrEmpty(LegendTextDataMember)) {
					object obj = row.GetFieldValue(LegendTextDataMember);
					if (obj != null)
						itemText = obj.ToString();
				}
				Color color = DXColor.Transparent;
				if (!string.IsNullOrEmpty(ColorDataMember)) {
					object obj = row.GetFieldValue(ColorDataMember);
					if (obj != null && obj is Color) {
						Color newColor = (Color)obj;
						color = newColor;
					}
				}
				items.Add(new CustomLegendItem(itemText, color));
			}
			legendItems = items.ToList();
		}

		/// <summary>
		/// Item changes in the collection rebuild the legend and then forward the event.
		/// </summary>
		protected override void DataSourceCollectionChanged(object sender, DataChangedEventArgs e) {
			GenerateLegendItems();
			RaiseDataChanged(e);
		}

		protected override void OnDataSourceChanged() {
			base.OnDataSourceChanged();
			GenerateLegendItems();
		}

		Color ICustomPointColorizer.GetColor(ColoredPointInfo info) {
			return CalculateAverageColor(info.PointIndexes);
		}

		ILegendItemProvider ICustomPointColorizer.GetLegendItemProvider() {
			return this;
		}

		/// <summary>
		/// Throws when the index is outside the current legend list.
		/// </summary>
		CustomLegendItem ILegendItemProvider.GetLegendItem(int index) {
			return legendItems[index];
		}

		int ILegendItemProvider.GetLegendItemCount() {
			return legendItems.Count;
		}
	}
}
