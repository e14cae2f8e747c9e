namespace barberbooking.Droid {
public partial class Resource {
    public partial class Attr {
    }
    public partial class Drawable {
        public const int Iconbarbershop = 0x7f020000;
    }
    public partial class Id {
        public const int Sliding_tabs = 0x7f050000;
        public const int Toolbar = 0x7f050001;
    }
    public partial class Layout {
        public const int Tabbar = 0x7f030000;
        public const int Toolbar = 0x7f030001;
    }
    public partial class Style {
        public const int MainTheme = 0x7f040000;
    }
}
}
