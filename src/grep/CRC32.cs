using System;
using System.Security.Cryptography;

namespace TresGrep.src.grep {
	/// <summary>
	/// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) as a HashAlgorithm. The digest is the
	/// 4-byte value in big-endian order, so "123456789" gives cbf43926.
	/// </summary>
	class CRC32 : HashAlgorithm {
		static readonly uint[] Table = CreateTable();
		uint crc;

		static uint[] CreateTable() {
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++) {
				uint c = i;
				for (int k = 0; k < 8; k++) {
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				table[i] = c;
			}
			return table;
		}

		internal CRC32() {
			HashSizeValue = 32;
			Initialize();
		}

		public override void Initialize() {
			crc = 0xFFFFFFFF;
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize) {
			for (int i = ibStart; i < ibStart + cbSize; i++) {
				crc = Table[(crc ^ array[i]) & 0xFF] ^ (crc >> 8);
			}
		}

		protected override byte[] HashFinal() {
			uint value = crc ^ 0xFFFFFFFF;
			return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}
	}
}
