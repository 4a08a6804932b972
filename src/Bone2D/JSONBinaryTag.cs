/*
 * Tag values for binary JSON nodes, numbered upward from Array at 1.
 */
using System;
using UnityEngine;

namespace Bone2D{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class,
		Value,
		IntValue,
		DoubleValue,
		BoolValue,
		FloatValue,
	};
}    
