using System;

namespace DVR2WMVFE
{
	/// <summary>
	/// The priority scale that Reg.ProgramPriority stores, from 1 = Idle to 5 = High.
	/// </summary>
	public enum ProcessPriority
	{
		Lowest = 1,
		BelowNormal = 2,
		Normal = 3,
		AboveNormal = 4,
		Highest = 5
	}
}
