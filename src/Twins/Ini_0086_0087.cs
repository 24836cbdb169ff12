/*
 * Initial pseudo-state of OracleClientPsm. Initial turns the handler into a request for transition
 * 90 and marks that transition visited. ExecuteTransition accepts 90 and returns true.
 * Reg_0085_0086 handles index 90 by making Idle the current state.
 */
namespace Twins
{
	public class Ini_0086_0087 : TsmRTE.TsmPseudo
	{
		public Ini_0086_0087(TsmRTE.TsmBase oParent)
		{
			TsmName = "InitialState";
			TsmParent = oParent;
			mNrTransitions=1;
			mTransitions=new TsmRTE.TsmTransition[1];
			mTransitions[0]=new TsmRTE.TsmTransition(90, "( OracleClientPsm >> InitialState ) => ( OracleClientPsm >> Idle )");
		}

		public override void Initial(TsmRTE.TsmHandler oHandler)
		{
			oHandler.Action = TsmRTE.TsmHandlerAction.TRANSITION;
			oHandler.Index = 90;
			mTransitions[0].bVisit=true;
		}
		public override void AtEntry(TsmRTE.TsmHandler oHandler)
		{
			bVisit=true;
		}
		public override bool ExecuteTransition(TsmRTE.TsmHandler oHandler)
		{
			bool bLoopBreaker=false;
			switch(oHandler.Index)
			{
			case 90:
				// ( OracleClientPsm >> InitialState ) => ( OracleClientPsm >> Idle )
				bLoopBreaker = true;
				break;
			default:
				// Indexes other than 90 do not leave this pseudo-state and throw.
				throw new TsmRTE.TsmException("Unknown Index "+oHandler.Index);
			}
			return bLoopBreaker;
		}

	}
}
