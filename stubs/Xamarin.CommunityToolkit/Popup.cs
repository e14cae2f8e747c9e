// Stand-in for Xamarin.CommunityToolkit's Popup, written from the app's callers.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// What the device registers with DependencyService to show popups: Show puts the popup over the
    /// current page, Dismissed takes it away again.
    /// </summary>
    public interface IPopupHost
    {
        void Show(Popup popup);
        void Dismissed(Popup popup);
    }

    public class PopupDismissedEventArgs : EventArgs
    {
        public PopupDismissedEventArgs(object result) => Result = result;

        public object Result { get; }
    }

    /// <summary>
    /// A view shown over the current page until it is dismissed with a result.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Popup : VisualElement
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup),
            propertyChanged: (b, o, n) => ((Popup)b).OnContentChanged((View)o, (View)n));

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Color.Default);

        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));

        readonly TaskCompletionSource<object> result = new TaskCompletionSource<object>();
        bool dismissed;

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        [TypeConverter(typeof(SizeTypeConverter))]
        public Size Size
        {
            get => (Size)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>Completes with the value given to Dismiss.</summary>
        public Task<object> Result => result.Task;

        public event EventHandler<PopupDismissedEventArgs> Dismissed;

        /// <summary>
        /// Closes the popup once: the device takes it away, Dismissed is raised and Result completes with
        /// the given value. A tap outside the popup dismisses it with null.
        /// </summary>
        public void Dismiss(object result)
        {
            if (dismissed)
                return;
            dismissed = true;
            DependencyService.Get<IPopupHost>()?.Dismissed(this);
            Dismissed?.Invoke(this, new PopupDismissedEventArgs(result));
            this.result.SetResult(result);
        }

        void OnContentChanged(View oldContent, View newContent)
        {
            if (oldContent != null)
                oldContent.Parent = null;
            if (newContent != null)
            {
                newContent.Parent = this;
                SetInheritedBindingContext(newContent, BindingContext);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null)
                SetInheritedBindingContext(Content, BindingContext);
        }
    }
}
