// Stand-in of the maker's Eclair library: Security.Sa1faEIE, a reversible cipher for local files (AES-128 in counter mode with a fixed key).
using System;
using System.Security.Cryptography;

namespace Eclair.Security
{
	public static class Sa1faEIE
	{
		static readonly byte[] KEY = { 0x53, 0x61, 0x31, 0x66, 0x61, 0x45, 0x49, 0x45, 0x2d, 0x6b, 0x65, 0x79, 0x2d, 0x30, 0x31, 0x21 };

		public static byte[] Encrypt(byte[] _data)
		{
			return Transform(_data);
		}

		public static byte[] Decrypt(byte[] _data)
		{
			return Transform(_data);
		}

		// Counter mode: the same XOR with the key stream both ways; the length is kept as is (any length, trailing zeros too).
		static byte[] Transform(byte[] _data)
		{
			if (_data == null) {
				return null;
			}
			byte[] result = new byte[_data.Length];
			byte[] counter = new byte[16];
			byte[] stream = new byte[16];
			using (Aes aes = Aes.Create()) {
				aes.Key = KEY;
				for (int block = 0; block * 16 < _data.Length; block++) {
					BitConverter.TryWriteBytes(counter, (long)block);
					aes.EncryptEcb(counter, stream, PaddingMode.None);
					for (int i = block * 16, end = Math.Min(i + 16, _data.Length); i < end; i++) {
						result[i] = (byte)(_data[i] ^ stream[i - block * 16]);
					}
				}
			}
			return result;
		}
	}
}
