public class MMC_MD5
{
}

namespace MD5
{
	/// <summary>
	/// Collects text with update and hashes it all at md5final. Each char counts as one byte, so
	/// only its low eight bits are hashed.
	/// </summary>
	public class MD5
	{
		private System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();
		private byte[] digest = null;

		public void init()
		{
			buffer.Clear();
			digest = null;
		}

		public void update(char[] input, ulong length)
		{
			for( ulong i = 0; i < length; i++ )
			{
				buffer.Add( (byte)input[i] );
			}
		}

		public void md5final()
		{
			digest = System.Security.Cryptography.MD5.HashData( buffer.ToArray() );
		}

		/// <summary>
		/// Upper-case hex of the digest, two digits per byte.
		/// </summary>
		public string toHexString()
		{
			return System.Convert.ToHexString( digest );
		}
	}
}
