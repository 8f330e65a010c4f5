/*
 * Shows a name with an optional icon glyph and a summary line in a form row. The summary may hold
 * several parts joined by tab characters; Summaries splits them again. The view shows the parts
 * separated by commas, or renders the text as HTML when it contains '<'. SummaryChanged is not
 * serialized, and every constructor and OnDeserialization reset it to an empty handler, so it can
 * be raised without a null check. The protected connector subscribes to summary, name and icon
 * changes and redraws the title and summary on each one.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AppCore.Droid;
using PerpetualEngine.Storage;

namespace AppCore.InputForm
{
    [Serializable]
    public class LabelItem : IconItem
    {
        /// <summary>
        /// This is the name of the font asset without its extension; HeadlineItem uses it too.
        /// </summary>
        public static readonly string IconFont = "AppIcons";
        public const char SummarySeparator = '\t';
        [field: NonSerialized]
        public event Action<string> SummaryChanged;
        public bool LongSummary;

        public LabelItem(string name) : this(name, false) { }

        string label = "";

        public LabelItem(string name, bool longSummary) : base(name)
        {
            SummaryChanged = (a) => { };
            LongSummary = longSummary;
            // A plain LabelItem starts disabled. Any subclass whose class name differs starts
            // enabled.
            Enabled = !GetType().Name.Equals(typeof(LabelItem).Name);
        }

        public LabelItem(string name, string summary) : base(name)
        {
            SummaryChanged = (a) => { };
            Summary = summary;
            Enabled = false;
        }



        /// <summary>
        /// Does not set Enabled, so the base class's value stays.
        /// </summary>
        public LabelItem(string name, object data) : base(name)
        {
            Data = data;
            SummaryChanged = (text) => { };
            LongSummary = false;
        }



        public virtual string Summary
        {
            get
            {
                return label;
            }
            set
            {
                // Values that are unchanged or null are ignored and raise no event. For example,
                // setting "a" twice raises SummaryChanged once, and "" is the only way to clear
                // the summary.
                if (label == value || value == null)
                {
                    return;
                }
                label = value;
                SummaryChanged(label);
            }
        }

        /// <summary>
        /// Rejects any part that contains a tab, because Summaries would split it wrongly. Null
        /// parts pass and join as empty text: ("Mon", null, "Tue") becomes "Mon\t\tTue", which
        /// reads back as three parts. Returns this so calls can be chained.
        /// </summary>
        public LabelItem SetSummaries(params string[] summaries)
        {
            foreach(var s in summaries)
            {
                if(s != null && s.Contains(SummarySeparator))
                {
                    throw new Exception($"Summary {s} contains the forbidden tab separator character {SummarySeparator}");
                }
            }
            Summary = string.Join(SummarySeparator.ToString(), summaries);
            return this;
        }

        public string[] Summaries
        {
            get
            {
                // An empty summary gives an array with one empty string, not an empty array.
                return (Summary ?? "").Split(SummarySeparator);
            }
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            SummaryChanged = (a) => { };
        }

        public override string ToString()
        {
            // TrimEnd removes the spacing when the summary is empty.
            return $"{base.ToString()}         {Summary}".TrimEnd();
        }


        public override int ViewType { get { return ViewTypes.IndexOf(typeof(LabelItem).ToString()); } }

        public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
        {
            var view = inflater.Inflate(Resource.Layout.LabelItem, container, false) as RelativeLayout;
            // The padding is read first and set again afterwards, because setting a background
            // drawable can replace the view's padding with the drawable's own.
            var paddingBottom = view.PaddingBottom;
            var paddingTop = view.PaddingTop;
            var paddingRight = view.PaddingRight;
            var paddingLeft = view.PaddingLeft;
            view.SetBackgroundResource(Resource.Drawable.label_item_background_nopressed);
            view.SetPadding(paddingLeft, paddingTop, paddingRight, paddingBottom);
            return new ViewConnector(view);
        }

        protected class ViewConnector : FormItem.ViewConnector
        {
            protected LabelItem sm;
            protected ViewGroup view;

            public ViewConnector(ViewGroup view)
            {
                this.view = view;
            }
            private Action<string> OnSummaryChanged, OnNameChanged;
            protected override void Attach(FormItem target)
            {
                sm = target as LabelItem;

                // Both lambdas are stored so Detach can unsubscribe them. IconChanged uses the
                // method group, which compares equal when it is removed.
                sm.SummaryChanged += OnSummaryChanged = (s) => UpdateContent();
                sm.NameChanged += OnNameChanged = (s) => UpdateContent();
                sm.IconChanged += UpdateContent;

                UpdateContent();
            }


            protected override void Detach()
            {
                sm.SummaryChanged -= OnSummaryChanged;
                sm.NameChanged -= OnNameChanged;
                sm.IconChanged -= UpdateContent;
                sm = null;
            }

            public override View View
            {
                get
                {
                    return view;
                }
            }

            protected void UpdateContent()
            {
                UpdateTitleAndIcon();
                UpdateSummary();
                // No description of its own, so a screen reader announces the title and summary.
                view.ContentDescription = null;
            }

            private void UpdateTitleAndIcon()
            {
                var itemTitleView = view.FindViewById(Resource.Id.item_title) as TextView;

                // A name that contains '<' is parsed as HTML in legacy mode; any other name is
                // shown as plain text.
                var title = sm.Name.Contains("<") ? new SpannableString(HtmlCompat.FromHtml(sm.Name, HtmlCompat.FromHtmlModeLegacy)) : new SpannableString(sm.Name);

                itemTitleView.TextFormatted = title;

                if (sm.Icon != null)
                {
                    // The glyph and three spaces form a prefix. Only its first character gets the
                    // icon font and 1.3 times the size, and the prefix goes in front of the title.
                    var titleIcon = new SpannableString(sm.Icon.ToString() + "   ");
                    var typeface = Typeface.CreateFromAsset(View.Context.Assets, IconFont + ".ttf");
                    titleIcon.SetSpan(new PelreniaTypefaceSpan(typeface), 0, 1, SpanTypes.ExclusiveExclusive);
                    titleIcon.SetSpan(new RelativeSizeSpan(1.3f), 0, 1, SpanTypes.ExclusiveExclusive);
                    itemTitleView.TextFormatted = TextUtils.ConcatFormatted(titleIcon, title);
                }
            }

            private void UpdateSummary()
            {
                var currentSummaryView = view.FindViewById(Resource.Id.item_summary) as TextView;
                var shortSummaryView = view.FindViewById(Resource.Id.item_summary_short) as TextView;

                // If both summary views exist, the unused one is hidden. If there is no short
                // view, the long one is used no matter what LongSummary says.
                var summaryView = sm.LongSummary ? currentSummaryView : shortSummaryView;
                if (shortSummaryView != null)
                {
                    if (sm.LongSummary)
                        shortSummaryView.Visibility = ViewStates.Gone;
                    else currentSummaryView.Visibility = ViewStates.Gone;
                }
                else summaryView = currentSummaryView;

                // An empty summary hides the chosen view and skips the text update.
                if (string.IsNullOrEmpty(sm.Summary))
                {
                    summaryView.Visibility = ViewStates.Gone;
                    return;
                }

                if (sm.Summary.Contains("<"))
                {
                    summaryView.TextFormatted = new SpannableString(HtmlCompat.FromHtml(sm.Summary, HtmlCompat.FromHtmlModeLegacy));
                }
                else
                {
                    // Plain summaries show their tab-separated parts joined by commas; for example
                    // "Mon\tTue" shows as "Mon, Tue".
                    summaryView.TextFormatted = new SpannableString(string.Join(", ", sm.Summaries));
                }

                summaryView.Visibility = ViewStates.Visible;
            }

            /// <summary>
            /// Sets the clickable or disabled style from sm.Enabled on the title and on each
            /// summary view that exists in the layout.
            /// </summary>
            protected virtual void UpdateEnabled() 
            {
                var title = view.FindViewById<TextView>(Resource.Id.item_title);
                var shortSummaryView = view.FindViewById<TextView>(Resource.Id.item_summary_short);
                var currentSummaryView = view.FindViewById<TextView>(Resource.Id.item_summary);

                if (sm.Enabled)
                {
                    PelreniaTheme.ApplyClickableLook(title);
                    if(shortSummaryView != null)
                    {
                        PelreniaTheme.ApplyClickableLook(shortSummaryView);
                    }
                    if(currentSummaryView != null)
                    {
                        PelreniaTheme.ApplyClickableLook(currentSummaryView);
                    }
                }
                else
                {
                    PelreniaTheme.ApplyClickableDisabledLook(title);
                    if(shortSummaryView != null)
                    {
                        PelreniaTheme.ApplyClickableDisabledLook(shortSummaryView);
                    }
                    if(currentSummaryView != null)
                    {
                        PelreniaTheme.ApplyClickableDisabledLook(currentSummaryView);
                    }
                }
            }
        }

    }
}
