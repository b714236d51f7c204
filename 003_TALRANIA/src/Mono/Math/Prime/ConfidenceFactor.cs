/*
 * Ordered levels from 0 to 5, passed as the confidence argument of PrimalityTest.
 */
namespace Mono.Math.Prime {

	internal enum ConfidenceFactor {

		ExtraLow = 0,
		Low = 1,
		Medium = 2,
		High = 3,
		ExtraHigh = 4,
		Provable = 5
	}
}
