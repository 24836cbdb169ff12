/*
 * Idle state of OracleClientPsm, entered by transition 90 from the initial state or 92 from
 * Asking; either entry runs AtEntry and then Initial, which reports OK. Entry sets the visit flag
 * and passes aNatives to TsmSupervisor.NativeEntry; exit passes the same array to NativeExit. The
 * only trigger it takes is command 91 on the native port. That trigger records the native Ask
 * action and requests transition 91 towards Asking.
 */
namespace Twins
{
	public class Lea_0086_0088 : TsmRTE.TsmLeaf
	{
		public Lea_0086_0088(TsmRTE.TsmBase oParent)
		{
			TsmName = "Idle";
			TsmParent = oParent;
			mNrTransitions=1;
			mTransitions=new TsmRTE.TsmTransition[1];
			mTransitions[0]=new TsmRTE.TsmTransition(91, "( OracleClientPsm >> Idle ) => ( OracleClientPsm >> Asking )");
		}

		public void Tra_0086_0090(TsmRTE.TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}
		public override void Initial(TsmRTE.TsmHandler oHandler)
		{
			oHandler.Action = TsmRTE.TsmHandlerAction.OK;
		}

		public void Tra_0086_0092(TsmRTE.TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}
		/// <summary>
		/// Given to TsmSupervisor on both entry and exit of this state.
		/// </summary>
		int[] aNatives = new int[]{-91};

		public override void AtEntry(TsmRTE.TsmHandler oHandler)
		{
			bVisit=true;
			TsmRTE.TsmSupervisor.NativeEntry(oHandler.Owner,aNatives);
		}
		public override void AtExit(TsmRTE.TsmHandler oHandler)
		{
			TsmRTE.TsmSupervisor.NativeExit(oHandler.Owner,aNatives);
		}
		/// <summary>
		/// Answers without side effects: only the native port with command 91 is OK; any other port
		/// or command gives NOK.
		/// </summary>
		public override TsmRTE.TsmProspect GetProspect(int PortId, int Command)
		{
			switch(PortId) {
			case TsmRTE.TsmClass.NativePortId:
				switch(Command) {
				case 91:
					return TsmRTE.TsmProspect.OK;
				}
				break;
			}
			return TsmRTE.TsmProspect.NOK;
		}
		public override void ExecuteTrigger(TsmRTE.TsmHandler oHandler)
		{

			switch(oHandler.Trigger.PortId) {
			case TsmRTE.TsmClass.NativePortId:
				switch(oHandler.Trigger.Command)
				{
				case 91:
					{
						TsmRTE.TsmRecorder.AddNative("( OracleClientPsm >> Idle ) => ( OracleClientPsm >> Asking ) # Ask( sAsk );");
						oHandler.Action = TsmRTE.TsmHandlerAction.TRANSITION;
						oHandler.Index = 91;
						// bTaken and the visit flag record that the trigger was consumed and which
						// transition fired; the state change itself happens when the region
						// handles index 91.
						oHandler.bTaken=true;
						mTransitions[0].bVisit=true;
					}
					break;
				default:
					// An unknown command on the native port is refused the same way as an unknown
					// port.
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
			case 90:
				Tra_0086_0090(oHandler);
				break;
			case 91:
				// Leaving Idle runs its exit here; the Ask action and entry into Asking follow in
				// Reg_0085_0086.Tra_0086_0091. Only this outgoing case returns true; the entry
				// cases 90 and 92 return false.
				AtExit(oHandler);
				bLoopBreaker=true;
				break;
			case 92:
				Tra_0086_0092(oHandler);
				break;
			default:
				throw new TsmRTE.TsmException("Unknown Index "+oHandler.Index);
			}
			return bLoopBreaker;
		}
	}
}
