/*
 * Entry pseudo-state of the second region: given ENTER by the region, AtEntry marks it visited and
 * Initial requests transition 76. ExecuteTransition stops on 76, leaving TRANSITION 76 on the
 * handler for the region to perform the move to Answered. Any other index throws.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Ini_0072_0073: TsmPseudo {
public  Ini_0072_0073(TsmBase oParent) {
	TsmName = "InitialState";
	TsmParent = oParent;
	mNrTransitions = 1;
	mTransitions = new TsmTransition[1];
	mTransitions[0] = new TsmTransition(76, "( ActorFsm >> CompoundState >> InitialState ) => ( ActorFsm >> CompoundState >> Answered )");
	}
public override void Initial(TsmHandler oHandler) {

    oHandler.Action = TsmHandlerAction.TRANSITION;
    oHandler.Index = 76;
    mTransitions[0].bVisit = true;

	} // Initial

public override void AtEntry(TsmHandler oHandler) { 

   bVisit = true;

	} // AtEntry

					
public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	switch (oHandler.Index) {
		case 76:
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
