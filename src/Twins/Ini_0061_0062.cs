/*
 * Entry pseudo-state of the first region: the region hands it ENTER, so AtEntry marks it visited
 * and Initial requests transition 67. ExecuteTransition stops on 67, leaving TRANSITION 67 on the
 * handler for the region to carry out the move to Idle. Other indexes throw.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Ini_0061_0062: TsmPseudo {
public  Ini_0061_0062(TsmBase oParent) {
	TsmName = "InitialState";
	TsmParent = oParent;
	mNrTransitions = 1;
	mTransitions = new TsmTransition[1];
	mTransitions[0] = new TsmTransition(67, "( ActorFsm >> CompoundState >> InitialState ) => ( ActorFsm >> CompoundState >> Idle )");
	}
public override void Initial(TsmHandler oHandler) {

    oHandler.Action = TsmHandlerAction.TRANSITION;
    oHandler.Index = 67;
    mTransitions[0].bVisit = true;

	} // Initial

public override void AtEntry(TsmHandler oHandler) { 

   bVisit = true;

	} // AtEntry

					
public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	switch (oHandler.Index) {
		case 67:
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
