/* How gravity falls off with distance */
public enum GravityForceType {
	Linear,
	Squared
}
