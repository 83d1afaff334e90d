/// <summary>
/// CRC-32（IEEE 802.3, 反転多項式 0xEDB88320）
/// </summary>
public static class CRC32
{
	private static uint[] table;

	public static uint getCRC(byte[] data)
	{
		// The table is built on the first call and reused after that.
		if (table == null)
		{
			uint[] t = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				t[i] = c;
			}
			table = t;
		}

		uint crc = 0xFFFFFFFFu;
		foreach (byte b in data)
		{
			crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
		}
		// Empty data gives 0, because the all-ones start is inverted straight back.
		return crc ^ 0xFFFFFFFFu;
	}
}
