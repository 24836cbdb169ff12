/*
 * Final state of the first region, reached through transition 71: arriving marks it visited. Its
 * inherited Initial sets FINAL, which stops the handler loop and lets the region record that it is
 * finished.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Fin_0061_0063: TsmFinal {
public  Fin_0061_0063(TsmBase oParent) {
	TsmName = "FinalState";
	TsmParent = oParent;
	mNrTransitions = 0;
	}

public void Tra_0061_0071 (TsmHandler oHandler) {

   AtEntry(oHandler);
   Initial(oHandler);

	} // Tra_0061_0071

public override void AtEntry(TsmHandler oHandler) { 
   bVisit = true;

	} // AtEntry

					
public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	switch (oHandler.Index) {
		case 71:
			Tra_0061_0071(oHandler);
			break;
		default:
			throw new TsmException("Unknown Index " + oHandler.Index);
	} // switch
    return bLoopBreaker;

	} // ExecuteTransition

////////////////////
	} // class
} // namespace
