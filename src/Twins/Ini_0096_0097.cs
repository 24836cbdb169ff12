/*
 * Initial pseudo-state of OracleServerPsm. Initial turns the handler into a request for transition
 * 100 and marks that transition visited. ExecuteTransition accepts 100 and returns true.
 * Lea_0096_0098 takes index 100 as its entry, running AtEntry and then Initial.
 */
namespace Twins
{
	public class Ini_0096_0097 : TsmRTE.TsmPseudo
	{
		public Ini_0096_0097(TsmRTE.TsmBase oParent)
		{
			TsmName = "InitialState";
			TsmParent = oParent;
			mNrTransitions=1;
			mTransitions=new TsmRTE.TsmTransition[1];
			mTransitions[0]=new TsmRTE.TsmTransition(100, "( OracleServerPsm >> InitialState ) => ( OracleServerPsm >> Idle )");
		}

		public override void Initial(TsmRTE.TsmHandler oHandler)
		{
			oHandler.Action = TsmRTE.TsmHandlerAction.TRANSITION;
			oHandler.Index = 100;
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
			case 100:
				// ( OracleServerPsm >> InitialState ) => ( OracleServerPsm >> Idle )
				bLoopBreaker = true;
				break;
			default:
				// Indexes other than 100 do not leave this pseudo-state and throw.
				throw new TsmRTE.TsmException("Unknown Index "+oHandler.Index);
			}
			return bLoopBreaker;
		}

	}
}
