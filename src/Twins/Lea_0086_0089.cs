/*
 * Asking state of OracleClientPsm. It is entered by transition 91, which runs AtEntry and then
 * Initial, and left by a CbReply trigger with port 84 and command 4. ExecuteTrigger casts that
 * trigger to TsmTrigger_ICbOracle___CbReply to read sReply and passes it to Port___CbReply.
 * Port___CbReply requests transition 92 back to Idle.
 */
namespace Twins
{
	public class Lea_0086_0089 : TsmRTE.TsmLeaf
	{
		public Lea_0086_0089(TsmRTE.TsmBase oParent)
		{
			TsmName = "Asking";
			TsmParent = oParent;
			mNrTransitions=1;
			mTransitions=new TsmRTE.TsmTransition[1];
			mTransitions[0]=new TsmRTE.TsmTransition(92, "( OracleClientPsm >> Asking ) => ( OracleClientPsm >> Idle ) : CbReply");
		}

		public override void Initial(TsmRTE.TsmHandler oHandler)
		{
			oHandler.Action = TsmRTE.TsmHandlerAction.OK;
		}

		public void Tra_0086_0091(TsmRTE.TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}
		public void Port___CbReply(string sReply,TsmRTE.TsmHandler oHandler)
		{
			oHandler.Action = TsmRTE.TsmHandlerAction.TRANSITION;
			oHandler.Index = 92;
			oHandler.bTaken=true;
			mTransitions[0].bVisit=true;
		}

		public override void AtEntry(TsmRTE.TsmHandler oHandler)
		{
			bVisit=true;
		}
		/// <summary>
		/// Example: GetProspect(84, 4) is OK, while GetProspect(84, 1) or any other port gives NOK.
		/// </summary>
		public override TsmRTE.TsmProspect GetProspect(int PortId, int Command)
		{
			switch(PortId) {
			case 84:
				switch(Command) {
				case 4:
					return TsmRTE.TsmProspect.OK;
				}
				break;
			}
			return TsmRTE.TsmProspect.NOK;
		}
		public override void ExecuteTrigger(TsmRTE.TsmHandler oHandler)
		{

			switch(oHandler.Trigger.PortId) {
			case 84:
				switch(oHandler.Trigger.Command)
				{
				case 4:
					{
						// Command 4 is the code TsmTrigger_ICbOracle___CbReply passes to its base,
						// so this cast matches; another trigger type with the same port and
						// command would throw InvalidCastException.
						TsmTrigger_ICbOracle___CbReply oSpecificTrigger
							=(TsmTrigger_ICbOracle___CbReply)oHandler.Trigger;
						Port___CbReply(oSpecificTrigger.sReply, oHandler);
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
			// Only the outgoing index 92 returns true; the entry index 91 returns false.
			bool bLoopBreaker=false;
			switch(oHandler.Index)
			{
			case 91:
				Tra_0086_0091(oHandler);
				break;
			case 92:
				//( OracleClientPsm >> Asking ) => ( OracleClientPsm >> Idle ) : CbReply
				bLoopBreaker = true;
				break;
			default:
				// Indexes not entering or leaving this state throw.
				throw new TsmRTE.TsmException("Unknown Index "+oHandler.Index);
			}
			return bLoopBreaker;
		}
	}
}
