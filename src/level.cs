/*
 * level numbers NO as 365, so HALF is 366 and YES is 367.
 */
namespace foruminaspnet {
	public enum level{
		NO=365,
		HALF,
		YES
	}
}
