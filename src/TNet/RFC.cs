namespace TNet {
	/// <summary>
	/// Attach this attribute to a function in order for it to become a recognized RFC.
	/// </summary>

	[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false)]
	public sealed class RFC : System.Attribute
	{
		/// <summary>
		/// Stored as a byte, so there are at most 256 distinct ids.
		/// </summary>
		public byte id;
		public RFC () { }
		public RFC (byte rid) { id = rid; }
	}
}
