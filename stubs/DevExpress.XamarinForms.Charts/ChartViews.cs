// Stand-in for DevExpress's chart views, series and their option objects, written from the app's chart XAML.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/xamarin/2014/forms/charts", "DevExpress.XamarinForms.Charts")]

namespace DevExpress.XamarinForms.Charts {
    public static class Initializer {
        /// <summary>
        /// The app calls this at start so the charts assembly is loaded; nothing else to set up.
        /// </summary>
        public static void Init() {
        }
    }

    /// <summary>
    /// A chart hands its binding context to its series, and each series to its data adapter, so
    /// DataSource and Visible bindings resolve against the page's view model.
    /// </summary>
    public abstract class ChartBaseView : View {
        public HintBase Hint { get; set; }
        public Legend Legend { get; set; }

        protected abstract IEnumerable<SeriesBase> AllSeries { get; }

        /// <summary>
        /// One line per visible series, naming it and listing its points as argument=value, e.g.
        /// "Fatturato: Mario=120, Luca=80". What a text device prints for the chart.
        /// </summary>
        public IList<string> GetPointLines() {
            return AllSeries.Where(series => series.Visible)
                .Select(series => series.Title + ": " + string.Join(", ", series.GetPoints().Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.CurrentCulture))))
                .ToList();
        }
        protected ObservableCollection<T> CreateSeriesCollection<T>() where T : SeriesBase {
            var collection = new ObservableCollection<T>();
            collection.CollectionChanged += (sender, e) => {
                foreach(SeriesBase series in e.NewItems ?? new List<T>())
                    SetInheritedBindingContext(series, BindingContext);
            };
            return collection;
        }
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            foreach(SeriesBase series in AllSeries)
                SetInheritedBindingContext(series, BindingContext);
        }
    }

    public class ChartView : ChartBaseView {
        public ChartView() {
            Series = CreateSeriesCollection<Series>();
        }
        public ObservableCollection<Series> Series { get; }
        public bool Rotated { get; set; }
        public AxisX AxisX { get; set; }
        public AxisY AxisY { get; set; }
        protected override IEnumerable<SeriesBase> AllSeries => Series;
    }

    public class PieChartView : ChartBaseView {
        public PieChartView() {
            Series = CreateSeriesCollection<PieSeries>();
        }
        public ObservableCollection<PieSeries> Series { get; }
        protected override IEnumerable<SeriesBase> AllSeries => Series;
    }

    public abstract class SeriesBase : BindableObject {
        public static readonly BindableProperty VisibleProperty = ChartsBindingUtils.ChartsInstance.CreateBindableProperty<SeriesBase, bool>(o => o.Visible, true);

        public bool Visible {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        public string DisplayName { get; set; }
        /// <summary>
        /// The name a text device shows for the series.
        /// </summary>
        public virtual string Title => DisplayName;

        /// <summary>
        /// The series' points as (argument, value), computed from its data adapter's current rows.
        /// </summary>
        public abstract IList<KeyValuePair<string, double>> GetPoints();

        protected abstract object DataAdapter { get; }
        protected void AdoptDataAdapter() {
            if(DataAdapter is BindableObject adapter)
                SetInheritedBindingContext(adapter, BindingContext);
        }
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            AdoptDataAdapter();
        }
    }

    public abstract class Series : SeriesBase {
        IXYSeriesData data;

        public IXYSeriesData Data {
            get { return data; }
            set {
                data = value;
                AdoptDataAdapter();
            }
        }
        public SeriesHintOptions HintOptions { get; set; }
        protected override object DataAdapter => Data;

        public override IList<KeyValuePair<string, double>> GetPoints() {
            var points = new List<KeyValuePair<string, double>>();
            for(int i = 0; i < (Data?.GetDataCount() ?? 0); i++)
                points.Add(new KeyValuePair<string, double>(GetArgumentText(i), Data.GetValue(ValueType.Value, i)));
            return points;
        }
        string GetArgumentText(int index) {
            switch(Data.GetDataType()) {
                case SeriesDataType.Numeric: return Data.GetNumericArgument(index).ToString(CultureInfo.CurrentCulture);
                case SeriesDataType.DateTime: return Data.GetDateTimeArgument(index).ToString("d", CultureInfo.CurrentCulture);
                default: return Data.GetQualitativeArgument(index);
            }
        }
    }

    public class BarSeries : Series {
        public BarSeriesStyle Style { get; set; }
    }

    public abstract class PieSeries : SeriesBase {
        IPieSeriesData data;

        public IPieSeriesData Data {
            get { return data; }
            set {
                data = value;
                AdoptDataAdapter();
            }
        }
        public PieSeriesLabel Label { get; set; }
        public PieSeriesHintOptions HintOptions { get; set; }
        protected override object DataAdapter => Data;

        public override IList<KeyValuePair<string, double>> GetPoints() {
            var points = new List<KeyValuePair<string, double>>();
            for(int i = 0; i < (Data?.GetDataCount() ?? 0); i++)
                points.Add(new KeyValuePair<string, double>(Data.GetLabel(i), Data.GetValue(i)));
            return points;
        }
    }

    public class DonutSeries : PieSeries {
        public PieCenterLabel CenterLabel { get; set; }
        /// <summary>
        /// An unnamed donut goes by its centre text.
        /// </summary>
        public override string Title => DisplayName ?? (CenterLabel as PieCenterTextLabel)?.TextPattern;
    }

    public abstract class HintBase {
        public bool Enabled { get; set; }
    }
    public class Hint : HintBase { }
    public class PieHint : HintBase { }

    public class SeriesHintOptions {
        public string PointTextPattern { get; set; }
    }
    public class PieSeriesHintOptions : SeriesHintOptions { }

    public class BarSeriesStyle {
        public Color Fill { get; set; }
    }

    public abstract class PieCenterLabel { }
    public class PieCenterTextLabel : PieCenterLabel {
        public string TextPattern { get; set; }
        public double ContentRatio { get; set; }
    }

    public enum PieSeriesLabelPosition { Inside, Outside, TwoColumns }
    public class PieSeriesLabel {
        public PieSeriesLabelPosition Position { get; set; }
        public string TextPattern { get; set; }
        public double Indent { get; set; }
    }

    public abstract class AxisBase {
        public AxisTitle Title { get; set; }
        public AxisLabel Label { get; set; }
        public AxisStyle Style { get; set; }
    }
    public abstract class AxisX : AxisBase { }
    public abstract class AxisY : AxisBase { }
    public class QualitativeAxisX : AxisX { }
    public class NumericAxisY : AxisY { }

    public class AxisTitle {
        public string Text { get; set; }
        public TitleStyle Style { get; set; }
    }
    public class TitleStyle {
        public TextStyle TextStyle { get; set; }
    }
    public class TextStyle {
        public double Size { get; set; }
    }
    public class AxisStyle {
        public bool MajorTickmarksVisible { get; set; }
        public bool MinorTickmarksVisible { get; set; }
    }
    public enum AxisLabelPosition { Outside, Inside }
    public class AxisLabel {
        public string TextFormat { get; set; }
        public AxisLabelPosition Position { get; set; }
    }

    public enum LegendOrientation { TopToBottom, LeftToRight }
    public enum LegendHorizontalPosition { LeftOutside, Left, Center, Right, RightOutside }
    public enum LegendVerticalPosition { TopOutside, Top, Center, Bottom, BottomOutside }
    public class Legend {
        public LegendOrientation Orientation { get; set; }
        public LegendHorizontalPosition HorizontalPosition { get; set; }
        public LegendVerticalPosition VerticalPosition { get; set; }
    }
}
