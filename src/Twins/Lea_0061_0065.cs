/*
 * Idle leaf of the first region, passed through rather than waited in: its Initial at once
 * requests transition 70 toward the choice point. It is reached by 67 from the initial state or by
 * 68 from Asking. Either way it re-enters itself, which marks it visited and produces that
 * request. Index 70 ends its loop so that the region performs the move.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Lea_0061_0065: TsmLeaf {
public  Lea_0061_0065(TsmBase oParent) {
	TsmName = "Idle";
	TsmParent = oParent;
	mNrTransitions = 1;
	mTransitions = new TsmTransition[1];
	mTransitions[0] = new TsmTransition(70, "( ActorFsm >> CompoundState >> Idle ) => ( ActorFsm >> CompoundState >> ChoiceState )");
	}

public void Tra_0061_0067 (TsmHandler oHandler) {

   AtEntry(oHandler);
   Initial(oHandler);

	} // Tra_0061_0067

public override void Initial(TsmHandler oHandler) {

    oHandler.Action = TsmHandlerAction.TRANSITION;
    oHandler.Index = 70;
    mTransitions[0].bVisit = true;

	} // Initial

public void Tra_0061_0068 (TsmHandler oHandler) {

   AtEntry(oHandler);
   Initial(oHandler);

	} // Tra_0061_0068

public override void AtEntry(TsmHandler oHandler) { 
   bVisit = true;

	} // AtEntry

					
public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	switch (oHandler.Index) {
		case 67:
			Tra_0061_0067(oHandler);
			break;
		case 70:
			bLoopBreaker = true;
			break;
		case 68:
			Tra_0061_0068(oHandler);
			break;
		default:
			throw new TsmException("Unknown Index " + oHandler.Index);
	} // switch
    return bLoopBreaker;

	} // ExecuteTransition

////////////////////
	} // class
} // namespace
