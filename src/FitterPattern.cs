/// <summary>
/// Visible only within its assembly; six values, Default 0 through Max 5.
/// </summary>
internal enum FitterPattern {
	Default,
	Full,
	Width,
	Height,
	Min,
	Max
}
