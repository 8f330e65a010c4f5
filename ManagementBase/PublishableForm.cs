/*
 * A finished documentation form that can be serialized. It carries its content as JSON together
 * with the content's type name, a GUID, a time string and a publish status. A static constructor
 * registers the type as a list view type. Its view connector shows a sent or pending icon and
 * switches to sent when Published fires while the row is attached. Sharing through FormSharer is
 * the only action. The event and the actions are rebuilt after deserialization, because the event
 * is not serialized.
 */
using System;
using System.Collections.ObjectModel;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCore.InputForm;
using ManagementBase.Data;
using Newtonsoft.Json;
using PerpetualEngine.Storage;
using ManagementBase.Droid;
using Resource = ManagementBase.Droid.Resource;

namespace ManagementBase
{
    [Serializable]
    public class PublishableForm : Form, IPublishableItem, IIdentifiable
    {
        static PublishableForm()
        {
            // Registered once per process; ViewType is the index of this entry in that shared
            // list.
            ViewTypes.Add(typeof(PublishableForm).ToString());
        }
        public override int ViewType => ViewTypes.IndexOf(typeof(PublishableForm).ToString());

        public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
        {
            return new ViewConnector(inflater.Inflate(Resource.Layout.PublishableForm, container, false) as RelativeLayout);
        }

        public string Id { get; set; }
        public string Time { get; set; }

        /// <summary>
        /// Excluded from serialization, so OnDeserialization reassigns a no-op handler to keep
        /// raising it from hitting null.
        /// </summary>
        [field: NonSerialized]
        public event Action Published = ()=> { };

        public PublishableForm(string name, DokumentationBase content, string time) : base(name)
        {
            LongSummary = true;
            Time = time;
            // A null content serializes to JSON null but then throws at GetType on the next line.
            Content = JsonConvert.SerializeObject(content);
            ContentType = content.GetType().Name;
            Id = Guid.NewGuid().ToString();
            InitFormActionItems();
        }

        public string ContentType { get; set; }
        public string Content { get; set; }
        public DateTime LastFaildPublishing { get; set; }

        bool isPublished;
        public bool IsPublished
        {
            get { return isPublished; }
            set
            {
                // Publishing is one-way: setting false throws, while setting true, even again,
                // raises Published on the UI thread.
                if (!value)
                {
                    throw new NotImplementedException("\"isPublished\" can't be set back to false");
                }
                isPublished = value;
                UIThread.Run(Published);
            }
        }
        public bool ProblemsDuringPublishing { get; set; }

        protected class ViewConnector : Form.ViewConnector
        {
            private PublishableForm item;
            private RelativeLayout layout;

            public ViewConnector(RelativeLayout layout) : base(layout)
            {
                this.layout = layout;
            }

            protected override void Attach(FormItem target)
            {
                base.Attach(target as Form);
                item = target as PublishableForm;

                var statusIconView = layout.FindViewById<ImageView>(Resource.Id.statusIcon);
                if (item.IsPublished)
                {
                    statusIconView.SetImageResource(Resource.Drawable.nachricht_versandt);
                }
                else
                {
                    statusIconView.SetImageResource(Resource.Drawable.nachricht_versenden);
                    // Only pending rows listen, so the icon switches to sent when publishing
                    // finishes while the row is visible.
                    item.Published += MarkPublished;
                }

                // Datum
                layout.FindViewById<TextView>(Resource.Id.date).Text = item.Time;
            }

            protected override void Detach()
            {
                // Unsubscribing before clearing item keeps a reused view from being updated by a
                // form it no longer shows.
                item.Published -= MarkPublished;
                item = null;
                base.Detach();
            }

            public override View View => layout;

            public void MarkPublished()
            {
                layout.FindViewById<ImageView>(Resource.Id.statusIcon).SetImageResource(Resource.Drawable.nachricht_versandt);
            }
        }

        public override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            Published = () => {};
            InitFormActionItems();
        }

        void InitFormActionItems()
        {
            // Replaces any existing collection, so sharing becomes the form's only action.
            FormActionItems = new ObservableCollection<ActionItem>
                                    {
                                        {new ActionItem(Translate.Teilen, Share) {Icon = AppIcon.share_dark}},
                                    };
        }

        void Share()
        {
            var sharer = new FormSharer(this);
            sharer.Share();
        }
    }
}
