namespace com.belvaro {
	/// <summary>
	/// Where structured reports go: properties sent with every event, and named events with
	/// name/value pairs.
	/// </summary>
	public interface ITelemetry {
		void SetProp(string key, string value);
		void Submit(string eventname, params object[] parms);
	}
}
