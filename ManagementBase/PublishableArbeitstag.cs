/*
 * Wraps a workday for the publishing queue, with a fresh GUID id and content type "Arbeitstag".
 * Content serializes the referenced day each time it is read, so later edits are included.
 * IsPublished always reports false and ProblemsDuringPublishing always reports true; both setters
 * ignore their value.
 */
using System;
using Newtonsoft.Json;
using PerpetualEngine.Storage;


namespace ManagementBase {
	[Serializable]
	public class PublishableArbeitstag : IPublishableItem, IIdentifiable {
		[JsonProperty] private Data.Arbeitstag arbeitstag;
		public string Id { get; set;  }
		public string ContentType { get; set; }
		public string Content { get { return JsonConvert.SerializeObject (arbeitstag);  } set { } }

		public PublishableArbeitstag(Data.Arbeitstag arbeitstag) {
			Id = Guid.NewGuid ().ToString ();
			this.arbeitstag = arbeitstag;
			ContentType = "Arbeitstag";
		}

		public bool IsPublished { get { return false; } set { } }

		public DateTime LastFaildPublishing { get; set; }

		public bool ProblemsDuringPublishing { get { return true; } set { } }
	}
}
