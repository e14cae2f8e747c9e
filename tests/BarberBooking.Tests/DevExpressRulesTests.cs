/*
 * Checks the behaviour the app's callers expect from the DevExpress calendar, date edit, check
 * edit and chart adapters. It covers date limits, cell styles, change notifications, format
 * conversion, colour lookups, the legend and row handling. Each fact builds its own objects and
 * shares no state with the others. The chart facts feed Voce rows to adapters that read properties
 * by member name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.Charts;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;
using Xunit;
using ValueType = DevExpress.XamarinForms.Charts.ValueType;

namespace BarberBooking.Tests
{
    // The rules of 003's and 004's own code (DevExpress Charts and Editors parts) that their callers rest on.
    public class DevExpressRulesTests
    {
        /// <summary>
        /// Row type for the chart adapters, which read Nome and Valore through the member names
        /// given as strings, so renaming these properties breaks both chart facts.
        /// </summary>
        public class Voce
        {
            public Voce(string nome, object valore) { Nome = nome; Valore = valore; }
            public string Nome { get; }
            public object Valore { get; }
        }

        // Editors (004)

        [Fact]
        public void DXCalendar_TieneLeDateNelloIntervallo()
        {
            var calendar = new DXCalendar { MinDate = new DateTime(2030, 1, 10), MaxDate = new DateTime(2030, 1, 20) };
            // A date five days before MinDate is expected to be clamped up to MinDate.
            calendar.SelectedDate = new DateTime(2030, 1, 5);
            Assert.Equal(new DateTime(2030, 1, 10), calendar.SelectedDate);

            calendar.SelectedDate = new DateTime(2030, 1, 15);
            // Raising MinDate past MaxDate is expected to pull MaxDate up to it and to move the
            // earlier selection onto it as well; the day before the new MinDate then counts as
            // disabled.
            calendar.MinDate = new DateTime(2030, 1, 25);
            Assert.Equal(new DateTime(2030, 1, 25), calendar.MaxDate);
            Assert.Equal(new DateTime(2030, 1, 25), calendar.SelectedDate);
            Assert.True(calendar.IsDisabledDate(0, new DateTime(2030, 1, 24)));
        }

        [Fact]
        public void DXCalendar_StileCellaRicadeSulTema()
        {
            var style = new CalendarDayCellStyle { SelectedTextColor = Color.Blue };
            ((CalendarDayCellStyle)style.DefaultStyle).TextColor = Color.Gray;
            var calendar = new DXCalendar { DayCellStyle = style, SelectedDate = new DateTime(2030, 3, 12) };
            // Finds which of the 42 month-grid cells holds the selected day, so that cell + 1 can
            // serve as a cell holding another date.
            int cell = Enumerable.Range(0, 42).First(i => calendar.GetDateFromCellIndex(2030, 3, i) == new DateTime(2030, 3, 12));

            // The style set on the calendar is expected to be the one the theme reports. The
            // selected cell takes SelectedTextColor, and the next cell falls back to the TextColor
            // set on the style's DefaultStyle.
            Assert.Same(style, calendar.DefaultThemeStyle.ActualDayCellStyle);
            Assert.Equal(Color.Blue, calendar.GetDayCellViewInfo(calendar.CreateDayCellData(2030, 3, cell)).TextColor);
            Assert.Equal(Color.Gray, calendar.GetDayCellViewInfo(calendar.CreateDayCellData(2030, 3, cell + 1)).TextColor);
        }

        [Fact]
        public void DateEdit_LimitiEFormato()
        {
            var edit = new DateEdit { MaxDate = new DateTime(2030, 1, 1) };
            // Only MaxDate is set, so MinDate keeps DateTime.MinValue and DisplayFormat is "D". A
            // Date a year after MaxDate is expected to be kept as given, not clamped.
            Assert.Equal(DateTime.MinValue, edit.MinDate);
            Assert.Equal("D", edit.DisplayFormat);
            edit.Date = new DateTime(2031, 1, 1);
            Assert.Equal(new DateTime(2031, 1, 1), edit.Date);

            var calls = new List<string>();
            edit.DateChanged += (s, e) => calls.Add("event");
            edit.DateChangedCommand = new Command(() => calls.Add("command"));
            // Setting Date to null is expected to raise DateChanged first and then run
            // DateChangedCommand, in that order.
            edit.Date = null;
            Assert.Equal(new[] { "event", "command" }, calls);

            // The standard format g maps to the date-only d, s maps to yyyy-MM-dd, and a custom
            // pattern comes back unchanged.
            Assert.Equal("d", DateTimeConverter.ConvertToDateFormat("g"));
            Assert.Equal("yyyy-MM-dd", DateTimeConverter.ConvertToDateFormat("s"));
            Assert.Equal("dd/MM", DateTimeConverter.ConvertToDateFormat("dd/MM"));
        }

        [Fact]
        public void CheckEdit_TreStati()
        {
            var check = new CheckEdit();
            int changes = 0;
            check.CheckedChanged += (s, e) => changes++;
            // IsChecked starts false. The change to true and the change to null each raise
            // CheckedChanged, and the repeated null raises nothing, which gives 2.
            Assert.Equal(false, check.IsChecked);

            check.IsChecked = true;
            check.IsChecked = null;
            check.IsChecked = null;
            Assert.Null(check.IsChecked);
            Assert.Equal(2, changes);
            Assert.Equal(BindingMode.TwoWay, CheckEdit.IsCheckedProperty.DefaultBindingMode);
        }

        // Charts (003)

        [Fact]
        public void ColorDataAdapter_ColoriELegenda()
        {
            var adapter = new ColorDataAdapter { ColorDataMember = "Valore", LegendTextDataMember = "Nome" };
            adapter.DataSource = new List<Voce>
            {
                new Voce("Rosso", Color.Red), new Voce("Blu", Color.Blue), new Voce("Testo", "Blue"), new Voce(null, Color.Red), new Voce("Rosso", Color.Red),
            };
            ICustomPointColorizer colorizer = adapter;

            // Row 0 gives Red, and index 6, past the five rows, is expected to give row 1's Blue.
            // Row 2 holds the string "Blue" rather than a Color and gives Transparent. Indices 0
            // and 1 together give (0.5, 0, 0.5, 1), the channel-by-channel average of Red and
            // Blue.
            Assert.Equal(Color.Red, colorizer.GetColor(new ColoredPointInfo(new[] { 0 })));
            Assert.Equal(Color.Blue, colorizer.GetColor(new ColoredPointInfo(new[] { 6 })));
            Assert.Equal(Color.Transparent, colorizer.GetColor(new ColoredPointInfo(new[] { 2 })));
            Assert.Equal(Color.FromRgba(0.5, 0, 0.5, 1), colorizer.GetColor(new ColoredPointInfo(new[] { 0, 1 })));

            // The legend is expected to hold four items. The repeated Rosso/Red row adds none, the
            // row with a null name shows its index "3", and the string-valued row keeps its name
            // but gets a Transparent colour.
            ILegendItemProvider legend = colorizer.GetLegendItemProvider();
            var items = Enumerable.Range(0, legend.GetLegendItemCount()).Select(legend.GetLegendItem).ToList();
            Assert.Equal(new[] { "Rosso", "Blu", "Testo", "3" }, items.Select(it => it.Text));
            Assert.Equal(Color.Transparent, items[2].Color);
        }

        [Fact]
        public void TemplateSeriesDataAdapter_Serie()
        {
            // The adapter reads arguments from Nome and the Value series from Valore.
            var members = new ValueDataMemberCollection { new ValueDataMember { Type = ValueType.Value, Member = "Valore" } };
            var adapter = new TemplateSeriesDataAdapter("serie", "Nome", members, ValueType.Value);
            var changes = new List<DataChangeType>();
            ((IChangeableSeriesData)adapter).DataChanged += (s, e) => changes.Add(e.ChangeType);
            var rows = new DataSourceHolder(new List<Voce> { new Voce("Lun", 10), new Voce("Mar", 20.5), new Voce("Mer", 3) });

            // Lun and Mer are added, then Mar is inserted at 1, giving Lun, Mar, Mer. The insert
            // at 9 and the removal at -1 are expected to change nothing and raise no event, so
            // only Add, Add, Insert are recorded.
            adapter.AddRowToDataCource(rows.GetRow(0, null));
            adapter.AddRowToDataCource(rows.GetRow(2, null));
            adapter.InsertRowInDataCource(1, rows.GetRow(1, null));
            adapter.InsertRowInDataCource(9, rows.GetRow(1, null));
            adapter.RemoveRowFromDataCourceByIndex(-1);

            IXYSeriesData data = adapter;
            Assert.Equal(new[] { "Lun", "Mar", "Mer" }, Enumerable.Range(0, data.GetDataCount()).Select(data.GetQualitativeArgument));
            Assert.Equal(SeriesDataType.Qualitative, data.GetDataType());
            // Mar's 20.5 sits at index 1. High, which no member supplies, is expected to read as
            // 0, and point 1's key carries index 1.
            Assert.Equal(20.5, data.GetValue(ValueType.Value, 1));
            Assert.Equal(0, data.GetValue(ValueType.High, 1));
            Assert.Equal(1, ((DataSourceKey)data.GetKey(1)).Index);
            Assert.Equal(new[] { DataChangeType.Add, DataChangeType.Add, DataChangeType.Insert }, changes);
        }
    }
}
