/*
 * Initial pseudo-state at the top of the machine: its Initial step always requests transition 79
 * and marks that transition visited. ExecuteTransition accepts only 79 and returns true, so this
 * state's loop stops and the enclosing level performs the move. Any other index throws.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Ini_0058_0059: TsmPseudo {
public  Ini_0058_0059(TsmBase oParent) {
	TsmName = "InitialState";
	TsmParent = oParent;
	mNrTransitions = 1;
	mTransitions = new TsmTransition[1];
	mTransitions[0] = new TsmTransition(79, "( ActorFsm >> InitialState ) => ( ActorFsm >> CompoundState )");
	}
public override void Initial(TsmHandler oHandler) {

    oHandler.Action = TsmHandlerAction.TRANSITION;
    oHandler.Index = 79;
    mTransitions[0].bVisit = true;

	} // Initial

public override void AtEntry(TsmHandler oHandler) { 

   bVisit = true;

	} // AtEntry

					
public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	switch (oHandler.Index) {
		case 79:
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
