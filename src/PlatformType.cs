/*
 * Serializable, with None as 0 and Facebook as 1.
 */
using System;

[Serializable]
public enum PlatformType {
	None,
	Facebook
}
