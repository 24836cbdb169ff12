/*
 * A state made of parallel regions. Initial enters every region, and ExecuteTrigger offers a
 * trigger to every region. The per-region results are merged into one handler, and
 * ExecuteTriggerCompound is the fallback when no region took the trigger. The merge lets at most
 * one region request a transition. HandlerTakeOver then picks one action by priority. AtExit exits
 * the regions before the compound's own exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TsmRTE
{
	public class TsmCompound : TsmState
	{
		public 				override void	Initial						(TsmHandler oHandler)
		{
			ExecuteRegions(oHandler, false);
		}
		public				override void	ExecuteTrigger				(TsmHandler oHandler)
		{
			// The prospect is ORed into the caller's handler first, because each region's handler
			// copies it below.
			oHandler.Prospect |= GetProspect(oHandler.Trigger.PortId, oHandler.Trigger.Command);
			ExecuteTriggerRegions(oHandler);
			if (!oHandler.bTaken)
			{
				ExecuteTriggerCompound(oHandler);
			}
		}
		protected				List<TsmRegion> mRegions		= new List<TsmRegion>();		

		private void			ExecuteTriggerRegions		(TsmHandler oHandler)
		{
			ExecuteRegions(oHandler, true);
		}
		private	void			ExecuteRegions(TsmHandler oHandler, bool bTrigger)
		{
			// Accumulator for all regions: their Action flags and bTaken are ORed into it, while
			// Index and TacSubFsm come from the one transitioning region.
			TsmHandler					oAll		= new TsmHandler();
			foreach (TsmRegion oR in mRegions)
			{
				TsmHandler				oRcvd;
				if (bTrigger)
				{
					// Each region gets its own handler, so one region's result cannot overwrite
					// another's before the merge.
					oRcvd				= new TsmHandler(oHandler.Owner, oHandler.Trigger);
					oRcvd.Prospect		= oHandler.Prospect;
					oR.ExecuteTrigger(oRcvd);
				}
				else
				{
					oRcvd				= new TsmHandler(oHandler.Owner);
					oRcvd.Action		= TsmHandlerAction.ENTER;
					oR.ExecuteHandler(oRcvd);
				}
				switch (oRcvd.Action)
				{
				case TsmHandlerAction.TRANSITION:
					// A second region asking for any kind of transition throws, since the compound
					// can follow only one.
					if ((oAll.Action & (TsmHandlerAction.TACTRANSITION | TsmHandlerAction.TRANSITION)) != 0)
					{
						throw new TsmException(string.Format("9610: Multiple region transitions @ {0}", this));
					}
					oAll.Index			= oRcvd.Index;
					break;
				case TsmHandlerAction.TACTRANSITION:
					if ((oAll.Action & (TsmHandlerAction.TACTRANSITION | TsmHandlerAction.TRANSITION)) != 0)
					{
						throw new TsmException(string.Format("9611: Multiple region transitions @ {0}", this));
					}
					oAll.Index			= oRcvd.Index;
					oAll.TacSubFsm		= oRcvd.TacSubFsm;
					break;
				}
				oAll.Action				|= oRcvd.Action;
				oAll.bTaken				|= oRcvd.bTaken;
			}
			HandlerTakeOver(oHandler, oAll);
			oHandler.bTaken				|= oAll.bTaken;
		}


		private void				HandlerTakeOver				(TsmHandler oHandler, TsmHandler hAll)
		{
			// Priority is TACTRANSITION, then TRANSITION, OK, GUARD, FINAL, NOK. For example, if
			// one region gives OK and another gives TRANSITION with index 5, the flags hold both,
			// so the caller gets TRANSITION with index 5.
			if ((hAll.Action & TsmHandlerAction.TACTRANSITION) != 0)
			{
				oHandler.Action		= TsmHandlerAction.TACTRANSITION;
				oHandler.Index		= hAll.Index;
				oHandler.TacSubFsm	= hAll.TacSubFsm;
			}
			else if ((hAll.Action & TsmHandlerAction.TRANSITION) != 0)
			{
				oHandler.Action		= TsmHandlerAction.TRANSITION;
				oHandler.Index		= hAll.Index;
			}
			else if ((hAll.Action & TsmHandlerAction.OK) != 0)
			{
				oHandler.Action		= TsmHandlerAction.OK;
			}
			else if ((hAll.Action & TsmHandlerAction.GUARD) != 0)
			{
				oHandler.Action		= TsmHandlerAction.GUARD;
			}
			else if (hAll.Action == TsmHandlerAction.FINAL)
			{
				oHandler.Action		= TsmHandlerAction.FINAL;
			}
			else if (hAll.Action == TsmHandlerAction.NOK)
			{
				oHandler.Action		= TsmHandlerAction.NOK;
			}
			else if (hAll.Action == TsmHandlerAction.NOK + TsmHandlerAction.FINAL)
			{
				oHandler.Action		= TsmHandlerAction.NOK;
			}
			else
			{
				oHandler.Action		= TsmHandlerAction.NOK;
				throw new TsmException(string.Format("TismBUG, HandlerTakeOver action @ {0}", this));
			}
		}

		public virtual void			ExecuteTriggerCompound		(TsmHandler oHandler)
		{
			// By default the compound itself handles no trigger.
			oHandler.Action			= TsmHandlerAction.NOK;
		}
		public virtual void			AtMyExit					(TsmHandler oHandler)
		{
		}
		public 				void	ExitRegions						(TsmHandler oHandler)
		{
			foreach (TsmRegion oR in mRegions)
			{
				oR.AtExit(oHandler);
			}
		}
		public 				override void	AtExit						(TsmHandler oHandler)
		{
			// Inner regions exit first, then the compound's own exit.
			ExitRegions(oHandler);
			AtMyExit(oHandler);
		}
		public 				override string	TsmSnap						()
		{
			// The result has the form "[Name:|region1|region2]".
			StringBuilder			str			= new StringBuilder();
			str.Append("[" + TsmName + ":");
			foreach (TsmRegion oR in mRegions)
			{
				str.Append("|" + oR.TsmSnap());
			}
			return str.ToString() + "]";
		}
		public 				override void	TsmCheckVisit				()
		{
			foreach (TsmRegion oR in mRegions)
			{
				oR.TsmCheckVisit();
			}
		}
	}
}
