/*
 * Defines two generated state machines that talk over ports. On the oracle side, a region of three
 * states sits in OracleFsm; it is owned by a class that stores each Ask question and replies
 * through its required Pythia port, and a passive component exposes that class as pp_Oracle. The
 * TwinMock side has initial pseudo-states, leaf states and two regions: one cycles Idle to Asking
 * on native 38 and back on CbAnswer (port 27, command 3), and the other cycles Answered to
 * Thinking on CbQuestion (port 27, command 2) and back on native 46. States match triggers through
 * GetProspect and ExecuteTrigger, which set the handler's Action and Index, and a region's
 * ExecuteTransition switches mCurrentState by that Index.
 */
using System;
using TsmRTE;
namespace Twins {
/// <summary>
/// Oracle region with one initial pseudo-state and two leaf states; the handler's Index picks which
/// transition method changes mCurrentState.
/// </summary>
public class Reg_0016_0017 : TsmRegion {
    Ini_0017_0018 oIni_0017_0018;
    Lea_0017_0019 oLea_0017_0019;
    Lea_0017_0020 oLea_0017_0020;
    public Reg_0016_0017 ( TsmBase oParent ) {
        TsmName = "";
        TsmParent = oParent;
        oIni_0017_0018 = new Ini_0017_0018 ( this );
        oLea_0017_0019 = new Lea_0017_0019 ( this );
        oLea_0017_0020 = new Lea_0017_0020 ( this );
        mNrStates = (3);
        mStates = new TsmState[mNrStates];
        mStates [ 0 ] = oIni_0017_0018;
        mStates [ 1 ] = oLea_0017_0019;
        mStates [ 2 ] = oLea_0017_0020;
    }

    /// <summary>
    /// Clears the final flag, then gives the initial pseudo-state an ENTER action, so the region
    /// always starts from oIni_0017_0018.
    /// </summary>
    public override void Initial ( TsmHandler oHandler ) {
        mbFinal = false;
        oHandler.Action=TsmHandlerAction.ENTER;
        oIni_0017_0018.ExecuteHandler(oHandler);
    }

    /// <summary>
    /// Transition 21 changes no data; it only makes oLea_0017_0019 current and runs the handler on
    /// it.
    /// </summary>
    public void Tra_0017_0021 ( TsmHandler oHandler ) {
        mCurrentState = oLea_0017_0019;
        mCurrentState.ExecuteHandler(oHandler);
    }
    /// <summary>
    /// Transition 23 sends the reply before switching state, so the answer quotes the question
    /// stored by an earlier transition 22; it then returns to oLea_0017_0019.
    /// </summary>
    public void Tra_0017_0023 ( TsmHandler oHandler ) {
        ((Cla_0012_0014)oHandler.Owner).Function_1001(oHandler);
        mCurrentState = oLea_0017_0019;
        mCurrentState.ExecuteHandler(oHandler);
    }
    /// <summary>
    /// Transition 22 stores the Ask text before oLea_0017_0020 becomes current, so a later
    /// transition 23 can quote it.
    /// </summary>
    public void Tra_0017_0022 ( TsmHandler oHandler ) {
        ((Cla_0012_0014)oHandler.Owner).Function_1013(oHandler);
        mCurrentState = oLea_0017_0020;
        mCurrentState.ExecuteHandler(oHandler);
    }
    /// <summary>
    /// Only port 15 with command 1 gives OK, and 15 is the PortId that Cla_0012_0014 gives its
    /// provided Pythia port in TsmInitialise; any other pair, such as port 15 with command 2, gives
    /// NOK.
    /// </summary>
    public override TsmProspect GetProspect ( int PortId, int Command ) {
        switch ( PortId ) {
            case 15:
                switch ( Command ) {
                    case  1:
                        return TsmProspect.OK;
                }
                break;
        }
        return TsmProspect.NOK;
    }

    /// <summary>
    /// Every known index returns false, and an index other than 21, 22 or 23 throws TsmException
    /// with the index in its message.
    /// </summary>
    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {
            
            case 21:
                Tra_0017_0021(oHandler);
                break;
            case 23:
                Tra_0017_0023(oHandler);
                break;
            case 22:
                Tra_0017_0022(oHandler);
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }

}// Region
} /* NameSpace */

namespace Twins {
/// <summary>
/// Top-level machine "OracleFsm" with a single region and no transitions of its own; AtEntry only
/// marks it visited.
/// </summary>
public class Fsm_0014_0016 : TsmFsm {
    private Reg_0016_0017 oReg_0016_0017;

    public Fsm_0014_0016 ( TsmBase oParent ) {
        TsmName="OracleFsm";
        TsmParent=oParent;
        oReg_0016_0017 = new Reg_0016_0017(this);
        mRegions.Add(oReg_0016_0017);
        mNrTransitions = 0;
    }
public override void AtEntry(TsmHandler oHandler) {
        bVisit=true;
    }
}

}/* Xmi > Data > Repository > Twin > OracleComponent>OracleClass*/

namespace Twins {
/// <summary>
/// Class driven by OracleFsm: its provided Pythia port uses a TsmPSPort whose target is this class,
/// and it answers through the required Pythia port once that port is wired.
/// </summary>
public class Cla_0012_0014 : TsmClass {
    private Fsm_0014_0016 oFsm_0014_0016;
    /// <summary>
    /// Returned by GetProvidedInterface; its PortId and Messager are set only in TsmInitialise.
    /// </summary>
    private TsmIPort_IOracle TsmPI__Pythia;
    /// <summary>
    /// Required callback port; it is null until SetRequiredInterface("Pythia") runs, so
    /// Function_1001 needs that wiring first.
    /// </summary>
    private TsmIPort_ICbOracle Pythia;
    private TsmPSPort mPSMessager;
    /// <summary>
    /// Last question received. It is null until the first Ask trigger; a reply sent while it is null
    /// quotes an empty string: "This is answer of '' !".
    /// </summary>
    private string MyAsk;

    public Cla_0012_0014 ( TsmBase oParent, string sInstanceName ) {
        TsmName=sInstanceName;
        TsmParent=oParent;
        oFsm_0014_0016 = new Fsm_0014_0016(this);
        TsmPI__Pythia = new TsmIPort_IOracle ( this );
        mPSMessager = new TsmPSPort ();
        oFsms = new TsmFsm[1];
        oFsms [ 0 ] = oFsm_0014_0016;
    }
public override TsmInterfacePort GetProvidedInterface ( string sPortName ) {
    
switch ( sPortName ) {
	case "Pythia":
	    return TsmPI__Pythia;
}
String sError = "No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > OracleComponent > OracleClass )";
throw new TsmException ( sError );
}

/// <summary>
/// The passed port must be a TsmIPort_ICbOracle or the cast throws InvalidCastException; its Source
/// is pointed back at this class.
/// </summary>
public override void SetRequiredInterface ( string sPortName, TsmInterfacePort oProvidedInterface ) {
    
switch ( sPortName ) {
	case "Pythia":
	    Pythia = ((TsmIPort_ICbOracle)oProvidedInterface);
	    Pythia.Source = this;
        return;
}
String sError = "No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > OracleComponent > OracleClass )";
throw new TsmException ( sError );
}

/// <summary>
/// Keeps a snapshot of the trigger in SnapCall for one FSM step, then resets SnapCall to empty and
/// SnapState to null.
/// </summary>
public override void ExecuteTrigger ( TsmTrigger oTrigger ) {
    SnapCall = oTrigger.Snap();
    TsmHandler oHandler = new TsmHandler(this, oTrigger); 
    oFsm_0014_0016.ExecuteTriggerFsm(oHandler);
    SnapCall = "";
    SnapState = null;
}

/// <summary>
/// Builds the reply from the stored question and sends it through the required Pythia port; for
/// example, MyAsk "Why?" gives "This is answer of 'Why?' !".
/// </summary>
public void Function_1001(TsmHandler oHandler) {
    Pythia.CbReply("This is answer of '"+MyAsk+"' !");
}




/// <summary>
/// The handler's trigger must be a TsmTrigger_IOracle___Ask, or the cast throws.
/// </summary>
public void Function_1013(TsmHandler oHandler) {
    TsmTrigger_IOracle___Ask oTrigger = ((TsmTrigger_IOracle___Ask) oHandler.Trigger);
    string sAsk = oTrigger.sAsk;
    MyAsk = sAsk;
}


/// <summary>
/// Port id 15 must match the case in Reg_0016_0017.GetProspect, or that method returns NOK for this
/// port's triggers.
/// </summary>
public override void TsmInitialise ( object oObject ) {
    TsmPI__Pythia.PortId = 15;
    TsmPI__Pythia.Messager = mPSMessager;
}

/// <summary>
/// Makes this class the target of the messager that the provided port uses; TsmInitialise attaches
/// that messager to the port.
/// </summary>
public override void TsmConnect ( object oObject ) {
    mPSMessager.Target = this;
}

/// <summary>
/// Starts the machine by running a fresh handler with the ENTER action on the FSM.
/// </summary>
public override void TsmPrepare ( object oObject ) {
    TsmHandler oHandler = new TsmHandler (this);
	oHandler.Action = TsmHandlerAction.ENTER;
    oFsm_0014_0016.ExecuteHandler(oHandler);
}
}
} /* NameSpace */

namespace Twins {
/// <summary>
/// Passive component whose single class, Delphi, does all the work; the port name pp_Oracle is
/// translated to Delphi's Pythia port in both directions.
/// </summary>
public class Com_0011_0012 : TsmPComponent {
    private Cla_0012_0014 Delphi;

    public Com_0011_0012 ( TsmBase oParent, string sInstanceName ) {
        TsmName=sInstanceName;
        TsmParent=oParent;
        Delphi = new Cla_0012_0014(this, "Delphi");
        mNrClasses = (1);
        mClasses = new TsmClass[1];
        mClasses [ 0 ] = Delphi;
    }
public override TsmInterfacePort GetProvidedInterface ( string sPortName ) {
    
switch ( sPortName ) {
	case "pp_Oracle":
	    return Delphi.GetProvidedInterface("Pythia");
}
String sError = "No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > OracleComponent )";
throw new TsmException ( sError );
}

/// <summary>
/// The name pp_Oracle serves as both the provided and the required port; any other name throws
/// TsmException.
/// </summary>
public override void SetRequiredInterface ( string sPortName, TsmInterfacePort oProvidedInterface ) {
    
switch ( sPortName ) {
	case "pp_Oracle":
	    Delphi.SetRequiredInterface("Pythia",oProvidedInterface);
        return;
}
String sError = "No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > OracleComponent )";
throw new TsmException ( sError );
}
} /* Component */

} /* NameSpace */

namespace Twins {
/// <summary>
/// Top initial pseudo-state of the TwinMock machine: Initial always selects transition 47 into
/// CompoundState, and ExecuteTransition knows only that index.
/// </summary>
public class Ini_0030_0031 : TsmPseudo {

    public Ini_0030_0031 ( TsmBase oParent ) {
        TsmName="InitialState";
        TsmParent=oParent;
        mNrTransitions=1;
        mTransitions = new TsmTransition[1];
        mTransitions [ 0 ] =new TsmTransition(47,"("+" TwinMockFsm "+" >> "+" InitialState "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" )");
    }

	/// <summary>
	/// Moves nothing itself; it sets Action TRANSITION and Index 47 for the caller and marks the
	/// transition visited.
	/// </summary>
	public override void Initial ( TsmHandler oHandler ) {
    	oHandler.Action=TsmHandlerAction.TRANSITION;
    	oHandler.Index=47;
    	mTransitions[0].bVisit = true;
	}

	public override void AtEntry ( TsmHandler oHandler ) {
    	bVisit=true;
	}

    /// <summary>
    /// Returns true only for 47, the one transition that leaves this pseudo-state.
    /// </summary>
    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {

            case 47:
                bContinue=true;
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }
}


/// <summary>
/// Initial pseudo-state of Reg_0032_0033; it always selects transition 37 to Idle.
/// </summary>
public class Ini_0033_0034 : TsmPseudo {

    public Ini_0033_0034 ( TsmBase oParent ) {
        TsmName="InitialState";
        TsmParent=oParent;
        mNrTransitions=1;
        mTransitions = new TsmTransition[1];
        mTransitions [ 0 ] =new TsmTransition(37,"("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" InitialState "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Idle "+" )");
    }

	public override void Initial ( TsmHandler oHandler ) {
    	oHandler.Action=TsmHandlerAction.TRANSITION;
    	oHandler.Index=37;
    	mTransitions[0].bVisit = true;
	}

	public override void AtEntry ( TsmHandler oHandler ) {
    	bVisit=true;
	}

    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {

            case 37:
                bContinue=true;
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }
}// Idle
/// <summary>
/// Idle leaf: entering registers native command 38 and leaving removes it; when native 38 fires,
/// the state records a line naming pp_Out2.CbQuestion and selects transition 38 to Asking.
/// </summary>
public class Lea_0033_0035 : TsmLeaf {

    /// <summary>
    /// Native ids passed to the supervisor on entry and exit; 38 is the only native case in
    /// GetProspect and ExecuteTrigger.
    /// </summary>
    int[] aNatives = new[] { 38 };
    public Lea_0033_0035 ( TsmBase oParent ) {
        TsmName="Idle";
        TsmParent=oParent;
        mNrTransitions=1;
        mTransitions = new TsmTransition[1];
        mTransitions [ 0 ] =new TsmTransition(38,"("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Idle "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Asking "+" )");
    }

	/// <summary>
	/// Target side of transition 37 from the initial state and of transition 39 from Asking; both
	/// run entry and then Initial.
	/// </summary>
	public void Tra_0033_0037 ( TsmHandler oHandler ) {
		AtEntry ( oHandler );
		Initial ( oHandler );
	}

	/// <summary>
	/// Initial only reports OK; there is no nested state to enter.
	/// </summary>
	public override void Initial ( TsmHandler oHandler ) {
	    oHandler.Action = TsmHandlerAction.OK;
	}

	public void Tra_0033_0039 ( TsmHandler oHandler ) {
		AtEntry ( oHandler );
		Initial ( oHandler );
	}
  
	/// <summary>
	/// Registers this state's natives for the owner through the supervisor; AtExit, called when
	/// transition 38 leaves, removes them again.
	/// </summary>
	public override void AtEntry ( TsmHandler oHandler ) {
    	bVisit=true;
		TsmSupervisor.NativeEntry(oHandler.Owner, aNatives);
	}

	public override void AtExit ( TsmHandler oHandler ) {
		TsmSupervisor.NativeExit(oHandler.Owner, aNatives);
	}

	public override TsmProspect GetProspect ( int PortId, int Command ) {
	    switch ( PortId ) {
	    	case TsmClass.NativePortId:
	    	switch ( Command ) {
		        case  38:
		            return TsmProspect.OK;
            }
            break; // case TsmClass.NativePortId
        }
        return TsmProspect.NOK;
    }// Idle

	/// <summary>
	/// Port and command must both match; a native trigger with another command, or any other port,
	/// sets Action NOK and leaves Index and bTaken unchanged.
	/// </summary>
	public override void ExecuteTrigger ( TsmHandler oHandler ) {
	    switch ( oHandler.Trigger.PortId ) {
	    	case TsmClass.NativePortId:
	    	switch ( oHandler.Trigger.Command ) {
		        case 38:
		        	// The recorded text describes the transition and the pp_Out2.CbQuestion call;
		        	// this method does not make that call itself.
		        	TsmRecorder.AddNative("("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Idle "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Asking "+" ) # "+" pp_Out2.CbQuestion(\"My question?\")"+";");
			    	oHandler.Action = TsmHandlerAction.TRANSITION;
			    	oHandler.Index = 38;
			    	oHandler.bTaken = true;
			    	mTransitions[0].bVisit = true;
			        return;
            }
			oHandler.Action = TsmHandlerAction.NOK;
			return;
        }
		oHandler.Action = TsmHandlerAction.NOK;
	}

    /// <summary>
    /// Handles both roles: 37 and 39 enter Idle and return false, while 38 leaves it, runs AtExit
    /// and returns true.
    /// </summary>
    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {

            case 37:
                Tra_0033_0037(oHandler);
                break;
            case 38:
                AtExit ( oHandler );
                bContinue = true;
                break;
            case 39:
                Tra_0033_0039(oHandler);
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }

}
/// <summary>
/// Asking leaf: it has no natives and waits for CbAnswer on port 27, command 3, which selects
/// transition 39 back to Idle.
/// </summary>
public class Lea_0033_0036 : TsmLeaf {

    public Lea_0033_0036 ( TsmBase oParent ) {
        TsmName="Asking";
        TsmParent=oParent;
        mNrTransitions=1;
        mTransitions = new TsmTransition[1];
        mTransitions [ 0 ] =new TsmTransition(39,"("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Asking "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Idle "+" ) : "+"rp_In2->CbAnswer");
    }

	public override void Initial ( TsmHandler oHandler ) {
	    oHandler.Action = TsmHandlerAction.OK;
	}

	public void Tra_0033_0038 ( TsmHandler oHandler ) {
		AtEntry ( oHandler );
		Initial ( oHandler );
	}


	/// <summary>
	/// The answer text is not used; the method only selects transition 39 and marks the trigger as
	/// taken.
	/// </summary>
	public void rp_In2___CbAnswer ( String sAnswer, TsmHandler oHandler ) {
	    oHandler.Action = TsmHandlerAction.TRANSITION;
	    oHandler.Index=39;
	    oHandler.bTaken=true;
    	mTransitions[0].bVisit = true;
	}

	public override void AtEntry ( TsmHandler oHandler ) {
    	bVisit=true;
	}

	public override TsmProspect GetProspect ( int PortId, int Command ) {
	    switch ( PortId ) {
	    	case 27:
	    	switch ( Command ) {
		        case  3:
		            return TsmProspect.OK;
            }
            break; // case 27 PortId, rp_In2
        }
        return TsmProspect.NOK;
    }// Asking

	/// <summary>
	/// The trigger is cast to TsmTrigger_ICbTwin___CbAnswer only after port 27 and command 3 both
	/// match; other pairs set NOK.
	/// </summary>
	public override void ExecuteTrigger ( TsmHandler oHandler ) {
	    switch ( oHandler.Trigger.PortId ) {
	    	case 27:
	    	switch ( oHandler.Trigger.Command ) {
		        case 3:
			        TsmTrigger_ICbTwin___CbAnswer oTrigger = ((TsmTrigger_ICbTwin___CbAnswer)oHandler.Trigger);
			        rp_In2___CbAnswer( oTrigger.sAnswer, oHandler );
		            return;
            }
			oHandler.Action = TsmHandlerAction.NOK;
			return;
        }
		oHandler.Action = TsmHandlerAction.NOK;
	}

    /// <summary>
    /// Transition 38 enters Asking through entry and Initial; transition 39 leaves it with no
    /// AtExit step and returns true.
    /// </summary>
    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {
            case 38:
                Tra_0033_0038(oHandler);
                break;
            case 39:
                bContinue = true;
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }

}
/// <summary>
/// Region inside CompoundState for the Idle/Asking cycle; its GetProspect accepts the union of what
/// its leaves accept: native 38, and port 27 with command 3.
/// </summary>
public class Reg_0032_0033 : TsmRegion {
    Ini_0033_0034 oIni_0033_0034;
    Lea_0033_0035 oLea_0033_0035;
    Lea_0033_0036 oLea_0033_0036;
    public Reg_0032_0033 ( TsmBase oParent ) {
        TsmName = "";
        TsmParent = oParent;
        oIni_0033_0034 = new Ini_0033_0034 ( this );
        oLea_0033_0035 = new Lea_0033_0035 ( this );
        oLea_0033_0036 = new Lea_0033_0036 ( this );
        mNrStates = (3);
        mStates = new TsmState[mNrStates];
        mStates [ 0 ] = oIni_0033_0034;
        mStates [ 1 ] = oLea_0033_0035;
        mStates [ 2 ] = oLea_0033_0036;
    }

    /// <summary>
    /// Enters through the initial pseudo-state, which selects transition 37 to Idle.
    /// </summary>
    public override void Initial ( TsmHandler oHandler ) {
        mbFinal = false;
        oHandler.Action=TsmHandlerAction.ENTER;
	    oIni_0033_0034.ExecuteHandler(oHandler);
    }

    /// <summary>
    /// Transition 37 only makes Idle current and runs the handler on it.
    /// </summary>
    public void Tra_0033_0037 ( TsmHandler oHandler ) {
		mCurrentState = oLea_0033_0035;
		mCurrentState.ExecuteHandler(oHandler);
    }
    /// <summary>
    /// Transition 38 calls Function_1007 on the owner before Asking becomes current; the owner must
    /// be a Cla_0024_0026 or the cast throws.
    /// </summary>
    public void Tra_0033_0038 ( TsmHandler oHandler ) {
        ((Cla_0024_0026)oHandler.Owner).Function_1007(oHandler);
		mCurrentState = oLea_0033_0036;
		mCurrentState.ExecuteHandler(oHandler);
    }
    /// <summary>
    /// Transition 39 only switches back to Idle; no owner function runs.
    /// </summary>
    public void Tra_0033_0039 ( TsmHandler oHandler ) {
		mCurrentState = oLea_0033_0035;
		mCurrentState.ExecuteHandler(oHandler);
    }
    public override TsmProspect GetProspect ( int PortId, int Command ) {
        switch ( PortId ) {
            case TsmClass.NativePortId:
                switch ( Command ) {
                    case  38:
                        return TsmProspect.OK;
                }
                break;
            case 27:
                switch ( Command ) {
                    case  3:
                        return TsmProspect.OK;
                }
                break;
        }
        return TsmProspect.NOK;
    }

    /// <summary>
    /// Known indexes always return false; any index other than 37, 38 or 39 throws TsmException.
    /// </summary>
    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {
            case 37:
                Tra_0033_0037(oHandler);
                break;
            case 38:
                Tra_0033_0038(oHandler);
                break;
            case 39:
                Tra_0033_0039(oHandler);
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }

}// CompoundState
/// <summary>
/// Initial pseudo-state of Reg_0032_0040; it always selects transition 44 to Answered.
/// </summary>
public class Ini_0040_0041 : TsmPseudo {

    public Ini_0040_0041 ( TsmBase oParent ) {
        TsmName="InitialState";
        TsmParent=oParent;
        mNrTransitions=1;
        mTransitions = new TsmTransition[1];
        mTransitions [ 0 ] =new TsmTransition(44,"("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" InitialState "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Answered "+" )");
    }

	public override void Initial ( TsmHandler oHandler ) {
    	oHandler.Action=TsmHandlerAction.TRANSITION;
    	oHandler.Index=44;
    	mTransitions[0].bVisit = true;
	}

	public override void AtEntry ( TsmHandler oHandler ) {
    	bVisit=true;
	}

    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {

            case 44:
                bContinue=true;
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }
}// Xmi > Data > Repository > Twin > TwinComponent>TwinMockFsm>TwinMockFsmRegion>CompoundState
/// <summary>
/// Answered leaf: it waits for CbQuestion on port 27, command 2, which selects transition 45 to
/// Thinking; it is entered by 44 from the initial state or by 46 from Thinking.
/// </summary>
public class Lea_0040_0042 : TsmLeaf {

    public Lea_0040_0042 ( TsmBase oParent ) {
        TsmName="Answered";
        TsmParent=oParent;
        mNrTransitions=1;
        mTransitions = new TsmTransition[1];
        mTransitions [ 0 ] =new TsmTransition(45,"("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Answered "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Thinking "+" ) : "+"rp_In2->CbQuestion");
    }

	public void Tra_0040_0044 ( TsmHandler oHandler ) {
		AtEntry ( oHandler );
		Initial ( oHandler );
	}

	public override void Initial ( TsmHandler oHandler ) {
	    oHandler.Action = TsmHandlerAction.OK;
	}

	public void Tra_0040_0046 ( TsmHandler oHandler ) {
		AtEntry ( oHandler );
		Initial ( oHandler );
	}


	/// <summary>
	/// The question text is not used here; the handler only gets transition 45.
	/// </summary>
	public void rp_In2___CbQuestion ( String sQuestion, TsmHandler oHandler ) {
	    oHandler.Action = TsmHandlerAction.TRANSITION;
	    oHandler.Index=45;
	    oHandler.bTaken=true;
    	mTransitions[0].bVisit = true;
	}

	public override void AtEntry ( TsmHandler oHandler ) {
    	bVisit=true;
	}

	public override TsmProspect GetProspect ( int PortId, int Command ) {
	    switch ( PortId ) {
	    	case 27:
	    	switch ( Command ) {
		        case  2:
		            return TsmProspect.OK;
            }
            break; // case 27 PortId, rp_In2
        }
        return TsmProspect.NOK;
    }// Answered

	/// <summary>
	/// Uses the same port 27 as Asking but command 2, so CbQuestion and CbAnswer are told apart by
	/// command alone.
	/// </summary>
	public override void ExecuteTrigger ( TsmHandler oHandler ) {
	    switch ( oHandler.Trigger.PortId ) {
	    	case 27:
	    	switch ( oHandler.Trigger.Command ) {
		        case 2:
			        TsmTrigger_ICbTwin___CbQuestion oTrigger = ((TsmTrigger_ICbTwin___CbQuestion)oHandler.Trigger);
			        rp_In2___CbQuestion( oTrigger.sQuestion, oHandler );
		            return;
            }
			oHandler.Action = TsmHandlerAction.NOK;
			return;
        }
		oHandler.Action = TsmHandlerAction.NOK;
	}

    /// <summary>
    /// Transitions 44 and 46 enter Answered and return false; transition 45 leaves it and returns
    /// true.
    /// </summary>
    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {
            case 44:
                Tra_0040_0044(oHandler);
                break;
            case 46:
                Tra_0040_0046(oHandler);
                break;
            case 45:
                bContinue = true;
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }

}
/// <summary>
/// Thinking leaf: while current, it registers native 46; when that native fires, it records a line
/// naming pp_Out2.CbAnswer and selects transition 46 back to Answered.
/// </summary>
public class Lea_0040_0043 : TsmLeaf {

    int[] aNatives = new[] { 46 };
    public Lea_0040_0043 ( TsmBase oParent ) {
        TsmName="Thinking";
        TsmParent=oParent;
        mNrTransitions=1;
        mTransitions = new TsmTransition[1];
        mTransitions [ 0 ] =new TsmTransition(46,"("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Thinking "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Answered "+" )");
    }

	public override void Initial ( TsmHandler oHandler ) {
	    oHandler.Action = TsmHandlerAction.OK;
	}

	public void Tra_0040_0045 ( TsmHandler oHandler ) {
		AtEntry ( oHandler );
		Initial ( oHandler );
	}
  
	public override void AtEntry ( TsmHandler oHandler ) {
    	bVisit=true;
		TsmSupervisor.NativeEntry(oHandler.Owner, aNatives);
	}

	public override void AtExit ( TsmHandler oHandler ) {
		TsmSupervisor.NativeExit(oHandler.Owner, aNatives);
	}

	public override TsmProspect GetProspect ( int PortId, int Command ) {
	    switch ( PortId ) {
	    	case TsmClass.NativePortId:
	    	switch ( Command ) {
		        case  46:
		            return TsmProspect.OK;
            }
            break; // case TsmClass.NativePortId
        }
        return TsmProspect.NOK;
    }// Thinking

	public override void ExecuteTrigger ( TsmHandler oHandler ) {
	    switch ( oHandler.Trigger.PortId ) {
	    	case TsmClass.NativePortId:
	    	switch ( oHandler.Trigger.Command ) {
		        case 46:
		        	TsmRecorder.AddNative("("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Thinking "+" ) => ("+" TwinMockFsm "+" >> "+" CompoundState "+" >> "+" Answered "+" ) # "+" pp_Out2.CbAnswer(\"My answer!\")"+";");
			    	oHandler.Action = TsmHandlerAction.TRANSITION;
			    	oHandler.Index = 46;
			    	oHandler.bTaken = true;
			    	mTransitions[0].bVisit = true;
			        return;
            }
			oHandler.Action = TsmHandlerAction.NOK;
			return;
        }
		oHandler.Action = TsmHandlerAction.NOK;
	}

    /// <summary>
    /// Transition 46 leaves Thinking, runs AtExit so native 46 is removed, and returns true;
    /// transition 45 enters Thinking.
    /// </summary>
    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {

            case 46:
                AtExit ( oHandler );
                bContinue = true;
                break;
            case 45:
                Tra_0040_0045(oHandler);
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }

}
/// <summary>
/// Region for the Answered/Thinking cycle; it accepts native 46, and port 27 with command 2.
/// </summary>
public class Reg_0032_0040 : TsmRegion {
    Ini_0040_0041 oIni_0040_0041;
    Lea_0040_0042 oLea_0040_0042;
    Lea_0040_0043 oLea_0040_0043;
    public Reg_0032_0040 ( TsmBase oParent ) {
        TsmName = "";
        TsmParent = oParent;
        oIni_0040_0041 = new Ini_0040_0041 ( this );
        oLea_0040_0042 = new Lea_0040_0042 ( this );
        oLea_0040_0043 = new Lea_0040_0043 ( this );
        mNrStates = (3);
        mStates = new TsmState[mNrStates];
        mStates [ 0 ] = oIni_0040_0041;
        mStates [ 1 ] = oLea_0040_0042;
        mStates [ 2 ] = oLea_0040_0043;
    }

    public override void Initial ( TsmHandler oHandler ) {
        mbFinal = false;
        oHandler.Action=TsmHandlerAction.ENTER;
	    oIni_0040_0041.ExecuteHandler(oHandler);
    }

    public void Tra_0040_0044 ( TsmHandler oHandler ) {
		mCurrentState = oLea_0040_0042;
		mCurrentState.ExecuteHandler(oHandler);
    }
    /// <summary>
    /// Transition 46 runs Function_1008 on the owner before Answered becomes current; the owner
    /// must be a Cla_0024_0026 or the cast throws.
    /// </summary>
    public void Tra_0040_0046 ( TsmHandler oHandler ) {
        ((Cla_0024_0026)oHandler.Owner).Function_1008(oHandler);
		mCurrentState = oLea_0040_0042;
		mCurrentState.ExecuteHandler(oHandler);
    }
    public void Tra_0040_0045 ( TsmHandler oHandler ) {
		mCurrentState = oLea_0040_0043;
		mCurrentState.ExecuteHandler(oHandler);
    }
    public override TsmProspect GetProspect ( int PortId, int Command ) {
        switch ( PortId ) {
            case TsmClass.NativePortId:
                switch ( Command ) {
                    case  46:
                        return TsmProspect.OK;
                }
                break;
            case 27:
                switch ( Command ) {
                    case  2:
                        return TsmProspect.OK;
                }
                break;
        }
        return TsmProspect.NOK;
    }

    /// <summary>
    /// Known indexes return false; any index other than 44, 45 or 46 throws TsmException.
    /// </summary>
    public override bool ExecuteTransition ( TsmHandler oHandler ) {
        bool bContinue = false;
        switch ( oHandler.Index ) {
            case 44:
                Tra_0040_0044(oHandler);
                break;
            case 46:
                Tra_0040_0046(oHandler);
                break;
            case 45:
                Tra_0040_0045(oHandler);
                break;
            default:
                throw new TsmException ( "Unknown Index "+oHandler.Index );
        }
        return bContinue;
    }

}// CompoundState
} /* NameSpace */
