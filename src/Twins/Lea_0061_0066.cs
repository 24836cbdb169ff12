/*
 * Asking leaf of the first region, the state that waits for an answer. Entered through 69 from the
 * choice point, it settles with OK so the region stays here. Only port 54 command 3 is accepted.
 * That trigger is cast to the answer trigger and turned into a request for transition 68 back to
 * Idle, flagged as taken and marked visited. Every other trigger yields NOK.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Lea_0061_0066: TsmLeaf {
public  Lea_0061_0066(TsmBase oParent) {
	TsmName = "Asking";
	TsmParent = oParent;
	mNrTransitions = 1;
	mTransitions = new TsmTransition[1];
	mTransitions[0] = new TsmTransition(68, "( ActorFsm >> CompoundState >> Asking ) => ( ActorFsm >> CompoundState >> Idle ) : rp_In->CbAnswer");
	}

public void Tra_0061_0069 (TsmHandler oHandler) {

   AtEntry(oHandler);
   Initial(oHandler);

	} // Tra_0061_0069

public override void Initial(TsmHandler oHandler) {
	oHandler.Action = TsmHandlerAction.OK;
	}

public void rp_In___CbAnswer ( string sAnswer, TsmHandler oHandler) {

    oHandler.Action = TsmHandlerAction.TRANSITION;
    oHandler.Index = 68;
    oHandler.bTaken = true;
    mTransitions[0].bVisit = true;

	} // rp_In___CbAnswer

public override void AtEntry(TsmHandler oHandler) { 

   bVisit = true;

	} // AtEntry

					
/// <summary>
/// Answers OK only for port 54 command 3, the same pair ExecuteTrigger acts on; everything else is
/// NOK.
/// </summary>
public override TsmProspect GetProspect(int PortId, int Command) {

	switch (PortId) {
		case 54:
			switch (Command) {
				case 3:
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
		case 54:
			switch (oHandler.Trigger.Command) {
				case 3:
					// The cast assumes port 54 command 3 always carries this trigger type; any
					// other type here throws InvalidCastException.
					TsmTrigger_ICbTwin___CbAnswer oTrigger = (TsmTrigger_ICbTwin___CbAnswer)oHandler.Trigger;
					rp_In___CbAnswer(oTrigger.sAnswer, oHandler);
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
		case 69:
			Tra_0061_0069(oHandler);
			break;
		case 68:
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
