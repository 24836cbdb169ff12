/*
 * The top-level machine: it runs a trigger as a compound and records any the regions did not take,
 * while its triggerless step answers QUIT and the resets map to exit and Initial.
 */
using System;

namespace TsmRTE
{
	public class TsmFsm					: TsmCompound
	{
		public 			void			ExecuteTriggerFsm	(TsmHandler oHandler)
		{
			ExecuteTrigger(oHandler);
			if (!oHandler.bTaken)
			{
				// Reached only when no region or fallback set bTaken.
				TsmRecorder.UnhandledFunction(oHandler.Trigger.ToString() + " @ " + TsmName +
					" (" + ToString() + ")");
			}
		}
		public 			override void	ExecuteTriggerless	(TsmHandler oHandler)
		{
			oHandler.Action			= TsmHandlerAction.QUIT;
		}
		public 			void			TsmReset1			(TsmHandler oHandler)
		{
			AtExit(oHandler);
		}
		public 			void			TsmReset2			(TsmHandler oHandler)
		{
			Initial(oHandler);
		}
		public override string TsmSnap						()
		{
			return ":" + base.TsmSnap();
		}

	}
}
