/*
 * Second region of the compound state, cycling between Answered and Thinking. Initial enters its
 * initial pseudo-state, which leaves transition 76 pending. Transition 76 makes Answered current
 * with no owner action. Transitions 77 and 78 first call an owner action and then switch to
 * Thinking or Answered. The region lets through port 54 command 2 and port 56 command 4, the union
 * of what its two leaves handle.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Reg_0060_0072: TsmRegion {
Ini_0072_0073 oIni_0072_0073;
Lea_0072_0074 oLea_0072_0074;
Lea_0072_0075 oLea_0072_0075;
public  Reg_0060_0072(TsmBase oParent) {
	TsmName = "";
	TsmParent = oParent;
	oIni_0072_0073 = new Ini_0072_0073(this);
	oLea_0072_0074 = new Lea_0072_0074(this);
	oLea_0072_0075 = new Lea_0072_0075(this);
	mNrStates = 3;
	mStates = new TsmState[mNrStates];
	mStates[0] = oIni_0072_0073;
	mStates[1] = oLea_0072_0074;
	mStates[2] = oLea_0072_0075;
	}
public override void Initial(TsmHandler oHandler) {

	mbFinal = false;
	oHandler.Action = TsmHandlerAction.ENTER;
	oIni_0072_0073.ExecuteHandler(oHandler);

	} // Initial

public void Tra_0072_0076 (TsmHandler oHandler) {

	mCurrentState = oLea_0072_0074;
	mCurrentState.ExecuteHandler(oHandler);

	} // Tra_0072_0076

public void Tra_0072_0077 (TsmHandler oHandler) {

	((Cla_0051_0053)oHandler.Owner).Function_1014(oHandler);
	mCurrentState = oLea_0072_0075;
	mCurrentState.ExecuteHandler(oHandler);

	} // Tra_0072_0077

public void Tra_0072_0078 (TsmHandler oHandler) {

	((Cla_0051_0053)oHandler.Owner).Function_1016(oHandler);
	mCurrentState = oLea_0072_0074;
	mCurrentState.ExecuteHandler(oHandler);

	} // Tra_0072_0078

public override TsmProspect GetProspect(int PortId, int Command)  {

	switch (PortId) {
		case 54:
			switch (Command) {
				case 2:
					return TsmProspect.OK;
				default:
					break;
			} // Command
			break;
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

public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	switch (oHandler.Index) {
		case 76:
			Tra_0072_0076(oHandler);
			break;
		case 77:
			Tra_0072_0077(oHandler);
			break;
		case 78:
			Tra_0072_0078(oHandler);
			break;
		default:
			throw new TsmException("Unknown Index " + oHandler.Index);
	} // switch
    // Returning false makes the loop re-read Action; every target here leaves OK, so the next pass
    // stops.
    return bLoopBreaker;

	} // ExecuteTransition
////////////////////
	} // class
} // namespace
