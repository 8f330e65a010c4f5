using System;
using System.Linq;
using PerpetualEngine.Storage;
using ManagementBase;
using Newtonsoft.Json;
using AppCore;

namespace ManagementBase
{
	#region postflett model and view

	/// <summary>
	/// Persistent queue of workdays waiting for upload; every change triggers the publisher.
	/// </summary>
	public class QueuedArbeitstag : JsonPersistingList<PublishableArbeitstag>, IPublishingSource
	{
		ContentPublisher publisher;

		public QueuedArbeitstag(ContentPublisher publisher) : base ("QueuedArbeitstag") {
			this.publisher = publisher;
			publisher.Source = this;
			//remove finished postings (we don't throw them away from the list directly so status is identifiable for server)
			publisher.ItemPublished += (i) => Remove ((i as IIdentifiable).Id);
			// Publishing starts straight away so items left over from an earlier run are sent.
			publisher.Publish ();
		}

		public override void Add (PublishableArbeitstag s)
		{
			base.Add (s);
			publisher.Publish ();
		}

		public IPublishableItem NextItemToSend
		{
			get {
				return FindOldestUnsentItem ();
			}
		}

		/// <summary>
		/// The second orderby replaces the first as the primary key, so items are ordered mainly by
		/// their last failed attempt, oldest first.
		/// </summary>
		IPublishableItem FindOldestUnsentItem () {
			return
				(from i in this.Reverse() //traverse from end to start
					where i.IsPublished == false //find non finished
					orderby !i.ProblemsDuringPublishing ascending
					orderby i.LastFaildPublishing ascending //taking less active first
					select i).FirstOrDefault ();
		}

		static SimpleStorage Store { get { return SimpleStorage.EditGroup (nameof (QueuedArbeitstag)); } }
	}
	#endregion
}
