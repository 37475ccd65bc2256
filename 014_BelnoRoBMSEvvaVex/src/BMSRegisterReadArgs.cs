/*
 * Carries a single success flag for a BMS register read event.
 */
using System;

namespace BelnoRo.BMS.EvvaVex
{
	public class BmsRegisterReadArgs : EventArgs
	{
		public BmsRegisterReadArgs(bool success)
		{
			Success = success;
		}

		public bool Success { get; private set; }
	}
}
