#pragma warning disable 1591

namespace AppCore.Droid
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
    public partial class Resource
    {
        public partial class Color
        {
            public const int button = 0x7f050001;
            public const int darkgray = 0x7f050002;
            public const int gray = 0x7f050003;
            public const int item_background_pressed = 0x7f050004;
            public const int lighterdarkgray = 0x7f050005;
            public const int lightgray = 0x7f050006;
            public const int maincolor = 0x7f050007;
            public const int red = 0x7f050008;
        }

        public partial class Drawable
        {
            public const int actionbar_empty_logo = 0x7f020001;
            public const int crop_notification = 0x7f020002;
            public const int label_item_background = 0x7f020003;
            public const int label_item_background_nopressed = 0x7f020004;
            public const int label_item_background_selected = 0x7f020005;
            public const int menu_item_background_active = 0x7f020006;
            public const int pin_standort = 0x7f020007;
        }

        public partial class Id
        {
            public const int formListContent = 0x7f0a0001;
            public const int empty = 0x7f0a0002;
            public const int bottomToolbar = 0x7f0a0003;
            public const int button_legend = 0x7f0a0004;
            public const int content_frame = 0x7f0a0005;
            public const int drawer_layout = 0x7f0a0006;
            public const int imageViewLogo = 0x7f0a0007;
            public const int imageViewSchriftzug = 0x7f0a0008;
            public const int item_box = 0x7f0a0009;
            public const int item_check = 0x7f0a000a;
            public const int item_date = 0x7f0a000b;
            public const int item_date_text1 = 0x7f0a000c;
            public const int item_date_text2 = 0x7f0a000d;
            public const int item_duration_text1 = 0x7f0a000e;
            public const int item_duration_text2 = 0x7f0a000f;
            public const int item_icon1 = 0x7f0a0010;
            public const int item_icon2 = 0x7f0a0011;
            public const int item_layout_center = 0x7f0a0012;
            public const int item_layout_date = 0x7f0a0013;
            public const int item_layout_duration = 0x7f0a0014;
            public const int item_marker = 0x7f0a0015;
            public const int item_summary = 0x7f0a0016;
            public const int item_summary_short = 0x7f0a0017;
            public const int item_switch = 0x7f0a0018;
            public const int item_title = 0x7f0a0019;
            public const int legend = 0x7f0a001a;
            public const int mainFormAction = 0x7f0a001b;
            public const int main_action = 0x7f0a001c;
            public const int main_action1 = 0x7f0a001d;
            public const int main_action2 = 0x7f0a001e;
            public const int main_action3 = 0x7f0a001f;
            public const int mapWithOverlay = 0x7f0a0020;
            public const int menu_frame = 0x7f0a0021;
            public const int name = 0x7f0a0022;
            public const int refreshContainer = 0x7f0a0023;
            public const int searchbar = 0x7f0a0024;
            public const int seekBar = 0x7f0a0025;
            public const int segmentControlPlaceHolder = 0x7f0a0026;
            public const int title = 0x7f0a0027;
            public const int value = 0x7f0a0028;
            public const int vertical_line = 0x7f0a0029;
        }

        public partial class Layout
        {
            public const int ActionItemMarkable = 0x7f030001;
            public const int ButtonItem = 0x7f030002;
            public const int DateTimeItem = 0x7f030003;
            public const int DatumDauerItem = 0x7f030004;
            public const int DoubleEntryItem = 0x7f030005;
            public const int Form = 0x7f030006;
            public const int HeadlineItem = 0x7f030007;
            public const int HtmlItem = 0x7f030008;
            public const int IconButtonItem = 0x7f030009;
            public const int LabelItem = 0x7f03000a;
            public const int MainLayout = 0x7f03000b;
            public const int MapWithOverlayLayout = 0x7f03000c;
            public const int MarginalItem = 0x7f03000d;
            public const int PickerItem = 0x7f03000e;
            public const int SegmentControlButton = 0x7f03000f;
            public const int SelectableCheckboxItem = 0x7f030010;
            public const int SelectableItem = 0x7f030011;
            public const int SelectableItemMarkable = 0x7f030012;
            public const int SelectableSwitchItem = 0x7f030013;
            public const int SplashScreen = 0x7f030014;
            public const int TextItemMulti = 0x7f030015;
            public const int TextItemSingle = 0x7f030016;
            public const int ToolbarButton = 0x7f030017;
            public const int ToolbarSpacing = 0x7f030018;
        }

        public partial class Menu
        {
            public const int main = 0x7f0d0001;
        }

        public partial class Style
        {
            public const int FormItem_Summary = 0x7f0f0001;
            public const int FormItem_SummaryDisabled = 0x7f0f0002;
            public const int FormItem_Title = 0x7f0f0003;
            public const int FormItem_Touchable = 0x7f0f0004;
            public const int FormItem_TouchableDisabled = 0x7f0f0005;
            public const int Theme_Pelrenia_theme = 0x7f0f0006;
        }
    }
}
#pragma warning restore 1591
