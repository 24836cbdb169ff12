/*
 * Thinking leaf of the second region: entered through 77, it settles with OK and waits for a
 * reply. Only port 56 command 4 is handled. That trigger requests transition 78 back to Answered,
 * sets bTaken and marks the transition visited. Index 78 returns true so that the region, not this
 * leaf, switches the current state.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Lea_0072_0075: TsmLeaf {
public  Lea_0072_0075(TsmBase oParent) {
	TsmName = "Thinking";
	TsmParent = oParent;
	mNrTransitions = 1;
	mTransitions = new TsmTransition[1];
	mTransitions[0] = new TsmTransition(78, "( ActorFsm >> CompoundState >> Thinking ) => ( ActorFsm >> CompoundState >> Answered ) : rp_Oracle->CbReply");
	}
public override void Initial(TsmHandler oHandler) {
	oHandler.Action = TsmHandlerAction.OK;
	}
public void Tra_0072_0077 (TsmHandler oHandler) {

   AtEntry(oHandler);
   Initial(oHandler);

	} // Tra_0072_0077
public void rp_Oracle___CbReply ( string sReply, TsmHandler oHandler) {

    oHandler.Action = TsmHandlerAction.TRANSITION;
    oHandler.Index = 78;
    oHandler.bTaken = true;
    mTransitions[0].bVisit = true;

	} // rp_Oracle___CbReply

public override void AtEntry(TsmHandler oHandler) { 

   bVisit = true;

	} // AtEntry

					
/// <summary>
/// Reports OK for exactly the port and command that ExecuteTrigger accepts, 56 and 4; the two
/// switches must stay in step.
/// </summary>
public override TsmProspect GetProspect(int PortId, int Command) {

	switch (PortId) {
		case 56:
			switch (Command) {
				case 4:
					return TsmProspect.OK;
				default:
					break;
			} // Command
			break;
		default:
			break;
	} // PortId	
	return TsmProspect.NOK;
	} // GetProspect

public override void ExecuteTrigger(TsmHandler oHandler) {

	switch (oHandler.Trigger.PortId) {
		case 56:
			switch (oHandler.Trigger.Command) {
				case 4:
					// Port 56 command 4 must carry the reply trigger type, or the cast throws
					// InvalidCastException.
					TsmTrigger_ICbOracle___CbReply oTrigger = (TsmTrigger_ICbOracle___CbReply)oHandler.Trigger;
					rp_Oracle___CbReply(oTrigger.sReply, oHandler);
					break;
				default:
					oHandler.Action = TsmHandlerAction.NOK;
					break;
			} // Command
			break;
		default:
			oHandler.Action = TsmHandlerAction.NOK;
			break;
	} // PortId	
	return;
	} // ExecuteTrigger

public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	switch (oHandler.Index) {
		case 77:
			Tra_0072_0077(oHandler);
			break;
		case 78:
			bLoopBreaker = true;
			break;
		default:
			throw new TsmException("Unknown Index " + oHandler.Index);
	} // switch
    return bLoopBreaker;

	} // ExecuteTransition

////////////////////
	} // class
} // namespace
