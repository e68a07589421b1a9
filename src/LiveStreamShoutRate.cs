/*
 * Four shout intervals numbered 0 to 3, then Count, equal to 4.
 */
using UnityEngine;

public enum LiveStreamShoutRate : int
{
	_30secs,
	_1min,
	_5mins,
	_15mins,
	Count
}
