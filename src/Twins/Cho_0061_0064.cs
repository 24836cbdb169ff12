/*
 * Choice point of the first region: entering it evaluates a guard on the owner and picks one of
 * two outgoing transitions, 69 or 71, marking the chosen one visited. The region performs the
 * move. This state itself handles only the index it arrives by (70) and the two indexes it
 * chooses.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Cho_0061_0064: TsmPseudo {
public  Cho_0061_0064(TsmBase oParent) {
	TsmName = "ChoiceState";
	TsmParent = oParent;
	mNrTransitions = 2;
	mTransitions = new TsmTransition[2];
	mTransitions[0] = new TsmTransition(69, "( ActorFsm >> CompoundState >> ChoiceState ) => ( ActorFsm >> CompoundState >> Asking )");
	mTransitions[1] = new TsmTransition(71, "( ActorFsm >> CompoundState >> ChoiceState ) => ( ActorFsm >> CompoundState >> FinalState )");
	}
public override void Initial(TsmHandler oHandler) {

	// Owner must be a Cla_0051_0053; a true guard heads to transition 69, otherwise to 71.
	if (((Cla_0051_0053)oHandler.Owner).Guard_1003()) {
        oHandler.Action = TsmHandlerAction.TRANSITION;
        oHandler.Index = 69;
        mTransitions[0].bVisit = true;
	} else {
        oHandler.Action = TsmHandlerAction.TRANSITION;
        oHandler.Index = 71;
        mTransitions[1].bVisit = true;
	}

	} // Initial

public void Tra_0061_0070 (TsmHandler oHandler) {

   AtEntry(oHandler);
   Initial(oHandler);

	} // Tra_0061_0070

public override void AtEntry(TsmHandler oHandler) { 
   bVisit = true;

	} // AtEntry

					
public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	// 70 re-enters this state, which leaves 69 or 71 pending. Returning true for those two hands
	// the new index back to the region's loop, which then performs it.
	switch (oHandler.Index) {
		case 69:
			bLoopBreaker = true;
			break;
		case 71:
			bLoopBreaker = true;
			break;
		case 70:
			Tra_0061_0070(oHandler);
			break;
		default:
			throw new TsmException("Unknown Index " + oHandler.Index);
	} // switch
    return bLoopBreaker;

	} // ExecuteTransition

////////////////////
	} // class
} // namespace
