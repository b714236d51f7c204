/*
 * Signature for a check that takes a BigInteger and a ConfidenceFactor and returns a bool.
 */
namespace Mono.Math.Prime {

	internal delegate bool PrimalityTest (BigInteger bi, ConfidenceFactor confidence);
}
