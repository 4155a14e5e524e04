/*
 * Lists the two login modes that Pop3Client stores in its AuthType property and serializes with
 * it.
 */
using System;

namespace Garvalia.Net.Pop3
{
	[Serializable()]
	public enum Pop3AuthType
	{
		Normal,
		Apop
	}
}
