/*
 * Holds a request identifier string, set once in the constructor and read-only afterwards.
 */
namespace Cricket.Messaging {
	class RequestId : IRequestIdentificator {

		public string Id { get; private set; }

		public long GeneratedAt { get { throw new System.NotImplementedException (); } }

		public RequestId (string id) {
			this.Id = id;
		}
	}
}
