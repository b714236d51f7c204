using System;
using System.Security.Cryptography;
using Mono.Math;

namespace TALRANIA.SecureMultiSocket {
	/// <summary>
	/// This structure contains all information that is transmitted between SMC clients
	/// in the Diffie-Hellman key generation.
	/// </summary>
	internal struct DHParameters {
		/// <summary>
		/// Byte array containing parameter P (the modulus/prime) -> see Diffie-Hellman specification
		/// </summary>
		public byte[] P;
		/// <summary>
		/// Byte array containing parameter G (the generator) -> see Diffie-Hellman specification
		/// </summary>
		public byte[] G;
		/// <summary>
		/// Byte array containing parameter X -> see Diffie-Hellman specification
		/// </summary>
		public byte[] X;
	}

	/// <summary>
	/// The way Diffie-Hellman parameters are generated.
	/// </summary>
	internal enum DHKeyGeneration {
		/// <summary>
		/// Generate random.
		/// </summary>
		Random,
	    /// <summary>
		/// Generate static.
		/// </summary>
		Static
	}
}
