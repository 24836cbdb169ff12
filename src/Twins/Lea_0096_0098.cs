/*
 * Idle state of OracleServerPsm, entered by transition 100 or 102, which run AtEntry and then
 * Initial. It takes an Ask trigger with port 94 and command 1. That trigger is cast to
 * TsmTrigger_IOracle___Ask, and Port___Ask requests transition 101 towards Asked. GetProspect
 * reports OK only for that port and command pair.
 */
namespace Twins
{
	public class Lea_0096_0098 : TsmRTE.TsmLeaf
	{
		public Lea_0096_0098(TsmRTE.TsmBase oParent)
		{
			TsmName = "Idle";
			TsmParent = oParent;
			mNrTransitions=1;
			mTransitions=new TsmRTE.TsmTransition[1];
			mTransitions[0]=new TsmRTE.TsmTransition(101, "( OracleServerPsm >> Idle ) => ( OracleServerPsm >> Asked ) : Ask");
		}

		public void Tra_0096_0100(TsmRTE.TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}
		public override void Initial(TsmRTE.TsmHandler oHandler)
		{
			oHandler.Action = TsmRTE.TsmHandlerAction.OK;
		}

		public void Tra_0096_0102(TsmRTE.TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}
		public void Port___Ask(string sAsk,TsmRTE.TsmHandler oHandler)
		{
			oHandler.Action = TsmRTE.TsmHandlerAction.TRANSITION;
			oHandler.Index = 101;
			oHandler.bTaken=true;
			// The question text is not needed to choose the transition; only the index, bTaken and
			// the visit flag are set.
			mTransitions[0].bVisit=true;
		}

		public override void AtEntry(TsmRTE.TsmHandler oHandler)
		{
			bVisit=true;
		}
		public override TsmRTE.TsmProspect GetProspect(int PortId, int Command)
		{
			switch(PortId) {
			case 94:
				switch(Command) {
				case 1:
					return TsmRTE.TsmProspect.OK;
				}
				break;
			}
			return TsmRTE.TsmProspect.NOK;
		}
		public override void ExecuteTrigger(TsmRTE.TsmHandler oHandler)
		{

			switch(oHandler.Trigger.PortId) {
			case 94:
				switch(oHandler.Trigger.Command)
				{
				case 1:
					{
						TsmTrigger_IOracle___Ask oSpecificTrigger
							=(TsmTrigger_IOracle___Ask)oHandler.Trigger;
						Port___Ask(oSpecificTrigger.sAsk, oHandler);
					}
					break;
				default:
					oHandler.Action = TsmRTE.TsmHandlerAction.NOK;
					break;
				}
				break;
			default:
				oHandler.Action = TsmRTE.TsmHandlerAction.NOK;
				break;
			}
		}
		public override bool ExecuteTransition(TsmRTE.TsmHandler oHandler)
		{
			bool bLoopBreaker=false;
			switch(oHandler.Index)
			{
			case 100:
				Tra_0096_0100(oHandler);
				break;
			case 101:
				// The outgoing index 101 returns true; the entry indexes 100 and 102 return false.
				bLoopBreaker=true;
				break;
			case 102:
				Tra_0096_0102(oHandler);
				break;
			default:
				// Indexes not entering or leaving this state throw.
				throw new TsmRTE.TsmException("Unknown Index "+oHandler.Index);
			}
			return bLoopBreaker;
		}
	}
}
