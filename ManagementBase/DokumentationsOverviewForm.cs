/*
 * Segmented overview screen that lists documentation groups: drafts and planned bookings when
 * those sources exist, and sent documentations in every case. Groups keep a fixed order in
 * dokumentationGroups. A group that is hidden while empty is put back at its ordered position when
 * items arrive, and removed when it empties again. Because displayEmptyGroups starts true and is
 * never changed, every group is added up front. The New action resets navigation to the
 * documentation root and opens a selection form that subclasses create. An empty-list hint is
 * attached while the first tab is active and hidden on the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using AppCore;
using AppCore.InputForm;
using Android.Text;
using Android.Views;
using Android.Widget;
using ManagementBase.Droid;
using Resource = ManagementBase.Droid.Resource;

namespace ManagementBase
{
    public abstract class DokumentationsOverviewForm : SegmentForm
    {
        /// <summary>
        /// All groups in registration order, shown or not; InsertDokumentationGroup uses it to put
        /// a group back in sequence.
        /// </summary>
        readonly List<GroupItem> dokumentationGroups = new List<GroupItem>();
        bool displayEmptyGroups = true;

        protected DokumentationsOverviewForm() : base(Translate.Dokumentationen)
        {
            FinishedDocumentations.Instance.ClearEventDelegates();
            OnRefresh = SharedManagementApp.Instance.DataCenter.ManuellRefresh;
            if (SharedManagementApp.Instance.OpenDocumentations != null)
            {
                var entwuerfe = new DraftGroup();
                entwuerfe.Init();
                // Drafts are re-sorted on every show, so drafts saved from an open documentation
                // form appear in order on return.
                Show += entwuerfe.Sort;
                AddDokumentationGroup(entwuerfe);
            }
            if (SharedManagementApp.Instance.Planbucher != null)
            {
                AddDokumentationGroup(CreatePlanbuchungsGroup());
            }
            AddDokumentationGroup(new SentGroup());

            FormActionItems.Add(new ActionItem(Translate.Neu, OpenNewDokumentation) { Icon = AppIcon.new_task_dark });

            MessageBus.OnNewStammdaten += (obj) => { };
        }

        /// <summary>
        /// Subclasses that have a Planbucher must override this; the base throws.
        /// </summary>
        protected virtual PlanbuchungsGroup CreatePlanbuchungsGroup()
        {
            throw new NotImplementedException();
        }

        public void OpenNewDokumentation()
        {
            SharedApp.Analytics.TrackEvent("documentation", "started");

            Report.UIFlow(this, "switching from [" + SharedApp.Screen.History + "] to " + SharedApp.Screen.GetRootForm(Translate.Dokumentationen).Name + "to Root");
            // Navigation goes back to the documentation root first, so the selection form opens on
            // top of the root rather than on the current stack.
            SharedApp.Screen.SwitchToRoot(Translate.Dokumentationen);
            var dokumentationAuswahlForm = CreateDokumentationAuswahlForm(null);
            SharedApp.Screen.Form.Open(dokumentationAuswahlForm);
        }

        protected void AddDokumentationGroup(DokumentationsGroup dokuGroup)
        {
            dokumentationGroups.Add(dokuGroup);

            dokuGroup.RangeInserted += (a, b) =>
                                       {
                                           // Only reinserts a group that was removed for being
                                           // empty; a group already shown stays where it is.
                                           if (!this.Contains(dokuGroup))
                                           {
                                               InsertDokumentationGroup(dokuGroup);
                                           }
                                       };

            dokuGroup.RangeRemoved += (a, b) =>
                                        {
                                            // Removal happens only when empty groups are hidden
                                            // and the group now has no documentations.
                                            if (!displayEmptyGroups && dokuGroup.DokumentationsCount() <= 0)
                                            {
                                                Remove(dokuGroup);
                                            }
                                        };
            if (displayEmptyGroups || dokuGroup.DokumentationsCount() > 0)
            {
                Add(dokuGroup);
            }
        }

        /// <summary>
        /// Inserts before the first shown item whose registration index is higher. Example: with
        /// drafts 0, plan 1 and sent 2, and only drafts and sent shown, plan goes before sent.
        /// Items that are not groups give index -1 and are never higher. If no item qualifies, the
        /// group is appended.
        /// </summary>
        void InsertDokumentationGroup(GroupItem groupItem)
        {
            var groupIndex = dokumentationGroups.IndexOf(groupItem);

            foreach (var formItem in this)
            {
                if (groupIndex < dokumentationGroups.IndexOf(formItem as GroupItem))
                {
                    Insert(IndexOf(formItem), groupItem);
                    return;
                }
            }
            Add(groupItem);
        }

        public override FormFragment Fragment
        {
            set
            {
                base.Fragment = value;
                if (Fragment == null) return;
        		// A resume handler is attached each time a fragment is set. It adds the hint only
        		// when the view exists and does not yet contain the filler.
        		Fragment.Resume += () =>
        		{
				if (Fragment?.View == null)
				return;
				if (Fragment.View.FindViewById(Resource.Id.emptySpaceFiller) != null)
				    return;
				    AddEmptyView();
        			};
                }
		}
        
        void AddEmptyView()
        {
            // The hint belongs only to the first TightGroup; on any other tab the empty container
            // is hidden instead.
            if (this.OfType<TightGroup>().ToList().IndexOf(ActiveGroup) != 0)
            {
                var view = Fragment.View?.FindViewById<LinearLayout>(Resource.Id.empty);
                if (view != null)
                {
                    view.Visibility = ViewStates.Gone;
                }
                return;
            }
            var emptyListView = Fragment.View.FindViewById<LinearLayout>(Resource.Id.empty);

            var list = Fragment.View.FindViewById<ListView>(Resource.Id.formListContent);
            // EmptyView lets the ListView show this layout by itself whenever it has no rows.
            list.EmptyView = emptyListView;

            // The hint is inflated once per view; coming back to the first tab finds it there.
            if (emptyListView.FindViewById(Resource.Id.emptySpaceFiller) == null)
            {
                var inflated = View.Inflate(Fragment.Activity, Resource.Layout.EmptySpaceInRecentDocumentations, emptyListView) as LinearLayout;
                inflated.FindViewById<TextView>(Resource.Id.info_message).TextFormatted =
                    new SpannableString(Translate.EsSindNochKeineDokumentationenVorhandenÜberTapAufKannEineNeueDokumentationAngelegtWerden);
            }

            Fragment.View.SetBackgroundColor(Android.Graphics.Color.White);
        }
        protected override void PlatformSpecificConstructor()
        {
            base.PlatformSpecificConstructor();
            // Re-evaluates the hint on each tab switch, showing or hiding it for the new group.
            ActiveGroupChanged += GroupChanged;
        }

        void GroupChanged(TightGroup activeGroup)
        {
            AddEmptyView();
        }

        public abstract Form CreateDokumentationAuswahlForm(string schlagId);
    }
}
