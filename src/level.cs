namespace foruminaspnet {
	public enum level{
		NO=365,
		HALF=365,
		YES=365
	}
}
