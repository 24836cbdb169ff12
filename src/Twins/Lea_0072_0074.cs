/*
 * Answered leaf of the second region: it settles with OK when entered and reacts only to port 54
 * command 2. That trigger becomes a request for transition 77 to Thinking, marked taken and
 * visited. The leaf is entered by 76 from the region's initial state or by 78 from Thinking. Both
 * re-entries mark it visited and leave OK. Index 77 ends its loop so the region performs the move.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Lea_0072_0074: TsmLeaf {
public  Lea_0072_0074(TsmBase oParent) {
	TsmName = "Answered";
	TsmParent = oParent;
	mNrTransitions = 1;
	mTransitions = new TsmTransition[1];
	mTransitions[0] = new TsmTransition(77, "( ActorFsm >> CompoundState >> Answered ) => ( ActorFsm >> CompoundState >> Thinking ) : rp_In->CbQuestion");
	}

public void Tra_0072_0076 (TsmHandler oHandler) {

   AtEntry(oHandler);
   Initial(oHandler);

	} // Tra_0072_0076

public override void Initial(TsmHandler oHandler) {
	oHandler.Action = TsmHandlerAction.OK;
	}

public void rp_In___CbQuestion ( string sQuestion, TsmHandler oHandler) {

    oHandler.Action = TsmHandlerAction.TRANSITION;
    oHandler.Index = 77;
    oHandler.bTaken = true;
    mTransitions[0].bVisit = true;

	} // rp_In___CbQuestion

public void Tra_0072_0078 (TsmHandler oHandler) {

   AtEntry(oHandler);
   Initial(oHandler);

	} // Tra_0072_0078

public override void AtEntry(TsmHandler oHandler) { 

   bVisit = true;

	} // AtEntry

					
public override TsmProspect GetProspect(int PortId, int Command) {

	switch (PortId) {
		case 54:
			switch (Command) {
				case 2:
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
				case 2:
					// The cast assumes port 54 command 2 always carries the question trigger; a
					// mismatched type throws InvalidCastException.
					TsmTrigger_ICbTwin___CbQuestion oTrigger = (TsmTrigger_ICbTwin___CbQuestion)oHandler.Trigger;
					rp_In___CbQuestion(oTrigger.sQuestion, oHandler);
					break;
				default:
					// Unknown commands and ports set NOK, so the leaf's and the region's handler
					// loops both stop without a move.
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
		case 76:
			Tra_0072_0076(oHandler);
			break;
		case 77:
			bLoopBreaker = true;
			break;
		case 78:
			Tra_0072_0078(oHandler);
			break;
		default:
			throw new TsmException("Unknown Index " + oHandler.Index);
	} // switch
    return bLoopBreaker;

	} // ExecuteTransition

////////////////////
	} // class
} // namespace
