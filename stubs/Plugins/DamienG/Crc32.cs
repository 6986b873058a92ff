// Stand-in for DamienG's Crc32: the standard CRC-32 (polynomial 0xEDB88320, as zip and PNG use it).
namespace DamienG.Security.Cryptography
{
	public static class Crc32
	{
		static readonly uint[] s_Table = MakeTable();

		static uint[] MakeTable()
		{
			var table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[i] = c;
			}
			return table;
		}

		public static uint Compute(byte[] buffer)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in buffer)
				crc = s_Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return ~crc;
		}
	}
}
