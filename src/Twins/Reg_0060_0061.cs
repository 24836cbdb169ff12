/*
 * First region of the compound state, owning five children; Idle and the choice point are passed
 * through on the way to Asking or the final state. Initial enters the initial pseudo-state, which
 * leaves transition 67 pending. Each Tra method calls an owner action, makes the target current
 * and runs the target's handler loop. The target's next request is then resolved by this region's
 * loop. Triggers pass only for port 54 command 3.
 */
using System;
using TsmRTE;

namespace Twins {
///////////////////////////////////////////////
public class Reg_0060_0061: TsmRegion {
Ini_0061_0062 oIni_0061_0062;
Fin_0061_0063 oFin_0061_0063;
Cho_0061_0064 oCho_0061_0064;
Lea_0061_0065 oLea_0061_0065;
Lea_0061_0066 oLea_0061_0066;
public  Reg_0060_0061(TsmBase oParent) {
	TsmName = "";
	TsmParent = oParent;
	oIni_0061_0062 = new Ini_0061_0062(this);
	oFin_0061_0063 = new Fin_0061_0063(this);
	oCho_0061_0064 = new Cho_0061_0064(this);
	oLea_0061_0065 = new Lea_0061_0065(this);
	oLea_0061_0066 = new Lea_0061_0066(this);
	mNrStates = 5;
	mStates = new TsmState[mNrStates];
	mStates[0] = oIni_0061_0062;
	mStates[1] = oFin_0061_0063;
	mStates[2] = oCho_0061_0064;
	mStates[3] = oLea_0061_0065;
	mStates[4] = oLea_0061_0066;
	}
public override void Initial(TsmHandler oHandler) {

	mbFinal = false;
	oHandler.Action = TsmHandlerAction.ENTER;
	oIni_0061_0062.ExecuteHandler(oHandler);

	} // Initial

public void Tra_0061_0067 (TsmHandler oHandler) {

	((Cla_0051_0053)oHandler.Owner).Function_1002(oHandler);
	mCurrentState = oLea_0061_0065;
	mCurrentState.ExecuteHandler(oHandler);

	} // Tra_0061_0067

public void Tra_0061_0069 (TsmHandler oHandler) {

	((Cla_0051_0053)oHandler.Owner).Function_1004(oHandler);
	mCurrentState = oLea_0061_0066;
	mCurrentState.ExecuteHandler(oHandler);

	} // Tra_0061_0069

public void Tra_0061_0071 (TsmHandler oHandler) {

	((Cla_0051_0053)oHandler.Owner).Function_1005(oHandler);
	mCurrentState = oFin_0061_0063;
	mCurrentState.ExecuteHandler(oHandler);

	} // Tra_0061_0071

public void Tra_0061_0070 (TsmHandler oHandler) {

	((Cla_0051_0053)oHandler.Owner).Function_1006(oHandler);
	mCurrentState = oCho_0061_0064;
	mCurrentState.ExecuteHandler(oHandler);

	} // Tra_0061_0070

public void Tra_0061_0068 (TsmHandler oHandler) {

	((Cla_0051_0053)oHandler.Owner).Function_1015(oHandler);
	mCurrentState = oLea_0061_0065;
	mCurrentState.ExecuteHandler(oHandler);

	} // Tra_0061_0068

public override TsmProspect GetProspect(int PortId, int Command)  {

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

/// <summary>
/// Returns false so the loop continues with what the new current state left. For example, 67 makes
/// Idle current and Idle requests 70; 70 enters the choice, which picks 69 or 71; 69 makes Asking
/// current, and Asking leaves OK, ending the loop.
/// </summary>
public override bool ExecuteTransition(TsmHandler oHandler) {

	bool bLoopBreaker = false;
	switch (oHandler.Index) {
		case 67:
			Tra_0061_0067(oHandler);
			break;
		case 69:
			Tra_0061_0069(oHandler);
			break;
		case 71:
			Tra_0061_0071(oHandler);
			break;
		case 70:
			Tra_0061_0070(oHandler);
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
