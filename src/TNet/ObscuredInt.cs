namespace TNet {
	/// <summary>
	/// Obscurified integer.
	/// </summary>
	
	public struct ObscuredInt
	{
		/// <summary>
		/// Holds the scrambled bits. A default struct still reveals zero, because the swaps only
		/// move bits around.
		/// </summary>
		public int obscured;
		private const int mask1 = 0x550055;
		private const int d1 = 7;
		private const int mask2 = 0xCCCC;
		private const int d2 = 14;
		
		public ObscuredInt (int val) { obscured = Obfuscate(val); }

		public int revealed { get { return Restore(obscured); } set { obscured = Obfuscate(value); } }

		// Implicit conversion to integer.		
		public static implicit operator int (ObscuredInt o) { return Restore(o.obscured); }
		public override string ToString () { return Restore(obscured).ToString(); }

		/// <summary>
		/// Obfuscate the specified value.
		/// </summary>
		
		static int Obfuscate (int x)
		{
			// Each pair of lines swaps the masked bits with the bits d places higher.
			int z = (x ^ (x >> d1)) & mask1;
			int y = (x ^ z) ^ (z << d1);
			z = (y ^ (y >> d2)) & mask2;
			return (y ^ z) ^ (z << d2);
		}

		/// <summary>
		/// Restore the specified integer.
		/// </summary>

		static int Restore (int y)
		{
			// Undoes the swaps in reverse order, since each swap is its own inverse.
			int z = (y ^ (y >> d2)) & mask2;
			int x = (y ^ z) ^ (z << d2);
			z = (x ^ (x >> d1)) & mask1;
			return (x ^ z) ^ (z << d1);
		}
	}
} // namespace TNet
