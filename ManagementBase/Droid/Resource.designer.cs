#pragma warning disable 1591

namespace ManagementBase.Droid
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int dokumentation_aktiv = 0x7f020101;
            public const int nachricht_versandt = 0x7f020102;
            public const int nachricht_versenden = 0x7f020103;
        }

        public partial class Id
        {
            public const int formListContent = 0x7f0a0001;
            public const int empty = 0x7f0a0002;
            public const int date = 0x7f0a0101;
            public const int emptySpaceFiller = 0x7f0a0102;
            public const int info_message = 0x7f0a0103;
            public const int statusIcon = 0x7f0a0104;
        }

        public partial class Layout
        {
            public const int PublishableForm = 0x7f030101;
            public const int EmptySpaceInRecentDocumentations = 0x7f030102;
        }
    }
}
#pragma warning restore 1591
