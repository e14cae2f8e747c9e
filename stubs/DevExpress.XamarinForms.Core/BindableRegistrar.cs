// Stand-in for DevExpress's BindableRegistrar and BindingUtils, written from their callers in 003 and 004.
using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Core.Internal {
    public static class BindableRegistrar {
        public static BindableRegistrar<TOwner> New<TOwner>() where TOwner : BindableObject {
            return new BindableRegistrar<TOwner>();
        }
        /// <summary>
        /// The registered name is the member the getter lambda names, so XAML and bindings find the
        /// property under its CLR name.
        /// </summary>
        internal static string GetName(LambdaExpression getter) {
            Expression body = getter.Body is UnaryExpression unary ? unary.Operand : getter.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }

    public class BindableRegistrar<TOwner> where TOwner : BindableObject {
        public static BindablePropertyBuilder<TOwner, TProp> Register<TProp>(Expression<Func<TOwner, TProp>> getter) {
            return new BindablePropertyBuilder<TOwner, TProp>(BindableRegistrar.GetName(getter));
        }
        public BindablePropertyBuilder<TOwner, TProp> Create<TProp>(Expression<Func<TOwner, TProp>> getter, TProp defaultValue = default(TProp),
            BindingMode defaultBindingMode = BindingMode.OneWay, Action<TOwner, TProp, TProp> changed = null) {
            return Register(getter).WithDefaultValue(defaultValue).WithDefaultBinding(defaultBindingMode).WhenChanged(changed);
        }
        public BindablePropertyBuilder<TOwner, TProp> Create<TProp>(Expression<Func<TOwner, TProp>> getter, Action<TOwner> changed,
            TProp defaultValue = default(TProp), BindingMode defaultBindingMode = BindingMode.OneWay) {
            return Register(getter).WithDefaultValue(defaultValue).WithDefaultBinding(defaultBindingMode).WhenChanged(changed);
        }
    }

    public class BindablePropertyBuilder<TOwner, TProp> where TOwner : BindableObject {
        readonly string name;
        TProp defaultValue;
        BindingMode defaultBindingMode = BindingMode.OneWay;
        Func<TOwner, TProp, TProp> coerce;
        Action<TOwner> changed;
        Action<TOwner, TProp, TProp> changedWithValues;

        internal BindablePropertyBuilder(string name) {
            this.name = name;
        }
        public BindablePropertyBuilder<TOwner, TProp> WithDefaultValue(TProp value) {
            defaultValue = value;
            return this;
        }
        public BindablePropertyBuilder<TOwner, TProp> WithDefaultBinding(BindingMode mode) {
            defaultBindingMode = mode;
            return this;
        }
        public BindablePropertyBuilder<TOwner, TProp> WithCoerce(Func<TOwner, TProp, TProp> coerce) {
            this.coerce = coerce;
            return this;
        }
        public BindablePropertyBuilder<TOwner, TProp> WhenChanged(Action<TOwner> changed) {
            this.changed = changed;
            return this;
        }
        public BindablePropertyBuilder<TOwner, TProp> WhenChanged(Action<TOwner, TProp, TProp> changed) {
            changedWithValues = changed;
            return this;
        }
        public BindableProperty AsProperty() {
            Action<TOwner> changed = this.changed;
            Action<TOwner, TProp, TProp> changedWithValues = this.changedWithValues;
            Func<TOwner, TProp, TProp> coerce = this.coerce;
            return BindableProperty.Create(name, typeof(TProp), typeof(TOwner), defaultValue, defaultBindingMode,
                propertyChanged: changed == null && changedWithValues == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => {
                    changed?.Invoke((TOwner)b);
                    changedWithValues?.Invoke((TOwner)b, (TProp)o, (TProp)n);
                }),
                coerceValue: coerce == null ? null : (BindableProperty.CoerceValueDelegate)((b, v) => coerce((TOwner)b, (TProp)v)));
        }
    }

    public class BindingUtils {
        public static BindingUtils Instance { get; } = new BindingUtils();
        protected BindingUtils() { }
        public BindableProperty CreateBindableProperty<TOwner, TProp>(Expression<Func<TOwner, TProp>> getter, TProp defaultValue = default(TProp),
            BindingMode defaultBindingMode = BindingMode.OneWay, BindableProperty.ValidateValueDelegate validateValue = null,
            BindableProperty.BindingPropertyChangedDelegate propertyChanged = null, BindableProperty.BindingPropertyChangingDelegate propertyChanging = null,
            BindableProperty.CoerceValueDelegate coerceValue = null, BindableProperty.CreateDefaultValueDelegate defaultValueCreator = null) {
            return BindableProperty.Create(BindableRegistrar.GetName(getter), typeof(TProp), typeof(TOwner), defaultValue, defaultBindingMode,
                validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
        }
    }
}
