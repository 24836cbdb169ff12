/*
 * Single region of OracleClientPsm, switching among InitialState, Idle and Asking. Each Tra_
 * method sets mCurrentState and forwards the same handler. The target leaves accept the handler's
 * index in their own ExecuteTransition: 90 and 92 in Idle, 91 in Asking. A full cycle runs like
 * this: 90 enters Idle. Native 91 then runs Function_1009, which sends Ask, and enters Asking.
 * CbReply (port 84, command 4) gives 92 back to Idle.
 */
namespace Twins
{
	public class Reg_0085_0086 : TsmRTE.TsmRegion
	{
		private Ini_0086_0087 oIni_0086_0087;
		private Lea_0086_0088 oLea_0086_0088;
		private Lea_0086_0089 oLea_0086_0089;

		public Reg_0085_0086(TsmRTE.TsmBase oParent)
		{
			TsmName = "";
			TsmParent = oParent;
			oIni_0086_0087 = new Ini_0086_0087(this);
			oLea_0086_0088 = new Lea_0086_0088(this);
			oLea_0086_0089 = new Lea_0086_0089(this);
			mNrStates = 3;
			mStates = new TsmRTE.TsmState[mNrStates];
			mStates[0] = oIni_0086_0087;
			mStates[1] = oLea_0086_0088;
			mStates[2] = oLea_0086_0089;
		}

		public override void Initial(TsmRTE.TsmHandler oHandler)
		{
			// Cleared on each start so the region can be entered again after finishing.
			mbFinal=false;
			oHandler.Action = TsmRTE.TsmHandlerAction.ENTER;
			oIni_0086_0087.ExecuteHandler(oHandler);
		}

		public void Tra_0086_0090(TsmRTE.TsmHandler oHandler)
		{
			//( OracleClientPsm >> InitialState ) => ( OracleClientPsm >> Idle )
			mCurrentState = oLea_0086_0088;
			mCurrentState.ExecuteHandler(oHandler);
		}
		public void Tra_0086_0091(TsmRTE.TsmHandler oHandler)
		{
			//( OracleClientPsm >> Idle ) => ( OracleClientPsm >> Asking )
			((Cla_0082_0083)oHandler.Owner).Function_1009(oHandler);
			mCurrentState = oLea_0086_0089;
			mCurrentState.ExecuteHandler(oHandler);
		}
		public void Tra_0086_0092(TsmRTE.TsmHandler oHandler)
		{
			//( OracleClientPsm >> Asking ) => ( OracleClientPsm >> Idle ) : CbReply
			mCurrentState = oLea_0086_0088;
			mCurrentState.ExecuteHandler(oHandler);
		}
		/// <summary>
		/// The union of what Idle (native command 91) and Asking (port 84, command 4) accept.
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
			case 84:
				switch(Command) {
				case 4:
					return TsmRTE.TsmProspect.OK;
				}
				break;
			}
			return TsmRTE.TsmProspect.NOK;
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
				Tra_0086_0091(oHandler);
				break;
			case 92:
				Tra_0086_0092(oHandler);
				break;
			default:
				throw new TsmRTE.TsmException("Unknown Index "+oHandler.Index);
			}
			// Stays false for every accepted index.
			return bLoopBreaker;
		}
	}
}
