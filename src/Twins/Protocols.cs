/*
 * Defines three protocol classes, each owning one state machine nested as class, machine, region
 * and then states, with transitions identified by integer indexes. The oracle server stores the
 * text of an Ask trigger, moves to Asked, and on native trigger 102 sends a reply built from that
 * text over its required callback port before moving back toward Idle. The twin server's Idle
 * reacts to natives 120 and 121 by calling CbQuestion or CbAnswer on its required port; the twin
 * client takes those calls on port 105 as self-transitions in its Idle. Activate's order matters:
 * TsmInitialise gives provided ports their id and messager, TsmConnect aims the messagers at their
 * class, and TsmPrepare enters the machine.
 */
using System;
using System.Linq;
using TsmRTE;

namespace Twins
{
    /// <summary>
    /// Leaf Asked of OracleServerPsm, with one outgoing transition, index 102, fired only by native
    /// command 102 and labelled as leading back to Idle.
    /// </summary>
    public class Lea_0096_0099 : TsmLeaf
    {
        /// <summary>
        /// Native command ids registered with the supervisor while this state is active; they must
        /// stay in step with the 102 cases in GetProspect and ExecuteTrigger.
        /// </summary>
        int[] aNatives = new int[] {102};
        public Lea_0096_0099(TsmBase oParent)
        {
            TsmName = "Asked";
            TsmParent = oParent;
            mNrTransitions = 1;
            mTransitions = new TsmTransition[mNrTransitions];
            // The index 102 here must equal the Index set in ExecuteTrigger, and slot 0 is the one
            // whose bVisit flag that method sets.
            mTransitions[0] = new TsmTransition(102, "( OracleServerPsm >> Asked ) => ( OracleServerPsm >> Idle )");
        }
        public override void Initial(TsmHandler oHandler)
        {
            oHandler.Action = TsmHandlerAction.OK;
        }
        /// <summary>
        /// Entry side of index 101: AtEntry marks the visit and registers the natives, then Initial
        /// reports OK because a leaf has nothing further to enter.
        /// </summary>
        public void Tra_0096_0101(TsmHandler oHandler)
        {
            AtEntry(oHandler);
            Initial(oHandler);
        }
        public override void AtEntry(TsmHandler oHandler)
        {
            bVisit = true;
            // Paired with NativeExit in AtExit using the same array, so each entry registration
            // has a matching release.
            TsmSupervisor.NativeEntry(oHandler.Owner, aNatives);
        }
        public override void AtExit(TsmHandler oHandler)
        {
            TsmSupervisor.NativeExit(oHandler.Owner, aNatives);
        }
        /// <summary>
        /// Reports OK only for command 102 on the native port; every other port or command falls
        /// through to NOK.
        /// </summary>
        public override TsmProspect GetProspect(int PortId, int Command)
        {
            switch (PortId)
            {
                case TsmClass.NativePortId: switch (Command)
                    {
                        case 102: return TsmProspect.OK;
                    } break;
            }
            return TsmProspect.NOK;
        }
        public override void ExecuteTrigger(TsmHandler oHandler)
        {
            switch (oHandler.Trigger.PortId)
            {
                case TsmClass.NativePortId: switch (oHandler.Trigger.Command)
                    {
                        case 102:
                            // Only logs the modelled action text; the actual reply is sent by the
                            // region's Tra_0096_0102.
                            TsmRecorder.AddNative("( OracleServerPsm >> Asked ) => ( OracleServerPsm >> Idle ) # CbReply( \"This is answer of '\" + MyAsk + \"' !\" );");
                            oHandler.Action = TsmHandlerAction.TRANSITION;
                            oHandler.Index = 102;
                            // Action TRANSITION with Index 102 and bTaken tells the caller which
                            // transition to run.
                            oHandler.bTaken = true;
                            mTransitions[0].bVisit = true;
                            break;
                        default: oHandler.Action = TsmHandlerAction.NOK; break;
                    } break;
                default: oHandler.Action = TsmHandlerAction.NOK; break;
            }
        }
        /// <summary>
        /// Index 102 performs only the exit side and returns true; the region's ExecuteTransition
        /// handles the same index by sending the reply and changing the current state. Index 101 is
        /// the entry side and returns false.
        /// </summary>
        public override bool ExecuteTransition(TsmHandler oHandler)
        {
            bool bResult = false;
            switch (oHandler.Index)
            {
                case 102: 
                    AtExit(oHandler);
                    bResult = true;
                    break;
                case 101: Tra_0096_0101(oHandler); break;
                // Unlisted indexes throw; for example Index 100 gives the message "Unknown Index
                // 100".
                default: throw new TsmException("Unknown Index " + oHandler.Index);
            }
            return bResult;
        }
    }

    /// <summary>
    /// Single region of OracleServerPsm holding its three states; it owns the target side of each
    /// transition by setting mCurrentState and running the handler on the new state.
    /// </summary>
    public class Reg_0095_0096 : TsmRegion
    {
        Ini_0096_0097 oIni_0096_0097;
        Lea_0096_0098 oLea_0096_0098;
        Lea_0096_0099 oLea_0096_0099;
        public Reg_0095_0096(TsmBase oParent)
        {
            TsmName = "";
            TsmParent = oParent;
            oIni_0096_0097 = new Ini_0096_0097(this);
            oLea_0096_0098 = new Lea_0096_0098(this);
            oLea_0096_0099 = new Lea_0096_0099(this);
            // mNrStates must match the array filled below: one pseudo-state and two leaves.
            mNrStates = 3;
            mStates = new TsmState[mNrStates];
            mStates[0] = oIni_0096_0097;
            mStates[1] = oLea_0096_0098;
            mStates[2] = oLea_0096_0099;
        }
        public override void Initial(TsmHandler oHandler)
        {
            // Resets mbFinal each time the region starts, then hands an ENTER handler to the
            // initial pseudo-state.
            mbFinal = false;
            oHandler.Action = TsmHandlerAction.ENTER;
            oIni_0096_0097.ExecuteHandler(oHandler);
        }
        public void Tra_0096_0100(TsmHandler oHandler)
        {
            mCurrentState = oLea_0096_0098;
            mCurrentState.ExecuteHandler(oHandler);
        }
        /// <summary>
        /// Index 102: sends the reply built from MyAsk through the owner's callback port first,
        /// then makes the other leaf current and runs the handler on it. The cast requires the
        /// handler's owner to be a Cla_0082_0093.
        /// </summary>
        public void Tra_0096_0102(TsmHandler oHandler)
        {
            ((Cla_0082_0093)oHandler.Owner).Function_1010(oHandler);
            mCurrentState = oLea_0096_0098;
            mCurrentState.ExecuteHandler(oHandler);
        }
        /// <summary>
        /// Index 101: stores the ask text in the owner before entering Asked, so Function_1010 has
        /// it when the reply is sent later.
        /// </summary>
        public void Tra_0096_0101(TsmHandler oHandler)
        {
            ((Cla_0082_0093)oHandler.Owner).Function_1017(oHandler);
            mCurrentState = oLea_0096_0099;
            mCurrentState.ExecuteHandler(oHandler);
        }
        /// <summary>
        /// Union of what its states accept: command 1 on port 94 (the id Cla_0082_0093 gives its
        /// provided port) and native command 102 from Asked.
        /// </summary>
        public override TsmProspect GetProspect(int PortId, int Command)
        {
            switch (PortId)
            {
                case 94: switch (Command)
                    {
                        case 1: return TsmProspect.OK;
                    } break;
                case TsmClass.NativePortId: switch (Command)
                    {
                        case 102: return TsmProspect.OK;
                    } break;
            }
            return TsmProspect.NOK;
        }
        /// <summary>
        /// Routes each index to its target-side method; the result stays false for every listed
        /// index, and unlisted ones throw.
        /// </summary>
        public override bool ExecuteTransition(TsmHandler oHandler)
        {
            bool bResult = false;
            switch (oHandler.Index)
            {
                case 100: Tra_0096_0100(oHandler); break;
                case 102: Tra_0096_0102(oHandler); break;
                case 101: Tra_0096_0101(oHandler); break;
                default: throw new TsmException("Unknown Index " + oHandler.Index);
            }
            return bResult;
        }
    }

    /// <summary>
    /// Top machine OracleServerPsm with one region and no transitions of its own; AtEntry only
    /// marks it visited.
    /// </summary>
    public class Fsm_0093_0095 : TsmFsm
    {
        Reg_0095_0096 oReg_0095_0096;
        public Fsm_0093_0095(TsmBase oParent)
        {
            TsmName = "OracleServerPsm";
            TsmParent = oParent;
            oReg_0095_0096 = new Reg_0095_0096(this);
            mRegions.Add(oReg_0095_0096);
            mNrTransitions = 0;
        }
        public override void AtEntry(TsmHandler oHandler)
        {
            bVisit = true;
        }
    }

    /// <summary>
    /// Oracle server class. The provided port receives asks, the required Port sends replies, and
    /// MyAsk carries the text from one to the other.
    /// </summary>
    public class Cla_0082_0093 : TsmProtocolClass
    {
        Fsm_0093_0095 oFsm_0093_0095;
        /// <summary>
        /// Provided IOracle port returned by GetProvidedInterface; TsmInitialise gives it port id
        /// 94 and the messager.
        /// </summary>
        TsmIPort_IOracle TsmPI__Port;
        /// <summary>
        /// Required callback port. It stays null until SetRequiredInterface("Port", ...) runs, and
        /// Function_1010 needs it set.
        /// </summary>
        TsmIPort_ICbOracle Port;
        TsmPSPort mPSMessager;
        /// <summary>
        /// Last ask text, written by Function_1017 and read by Function_1010. If no ask has arrived
        /// it is null, and the reply becomes "This is answer of '' !".
        /// </summary>
        string MyAsk;
        public Cla_0082_0093(TsmBase oParent, string sInstanceName) : base()
        {
            TsmName = sInstanceName;
            TsmParent = oParent;
            oFsm_0093_0095 = new Fsm_0093_0095(this);
            TsmPI__Port = new TsmIPort_IOracle(this);
            mPSMessager = new TsmPSPort();
            oFsms = new TsmFsm[1];
            oFsms[0] = oFsm_0093_0095;
        }
        public override TsmInterfacePort GetProvidedInterface(string sPortName)
        {
            // Port names are matched exactly and case-sensitively; any name other than Port throws
            // with the model path in the message.
            switch (sPortName)
            {
                case "Port": return TsmPI__Port;
                default: throw new TsmException("No port '" + sPortName + "' @ ( Xmi > Data > Protocols > OracleProtocol > OracleServer )");
            }
        }
        public override void SetRequiredInterface(string sPortName, TsmInterfacePort oProvidedInterface)
        {
            switch (sPortName)
            {
                // The cast throws InvalidCastException unless the interface is an ICbOracle port.
                // Source is set to this class; in the ICbTwin port shown here, a non-null Source
                // makes IsForeign false.
                case "Port": Port = (TsmIPort_ICbOracle)oProvidedInterface; Port.Source = this; break;
                default: throw new TsmException("No port '" + sPortName + "' @ ( Xmi > Data > Protocols > OracleProtocol > OracleServer )");
            }
        }
        public override void ExecuteTrigger(TsmTrigger oTrigger)
        {
            // The trigger snapshot is held only while the machine runs and is cleared afterwards;
            // the clearing is not in a finally block, so an exception from the machine leaves it
            // set.
            SnapCall = oTrigger.Snap();
            TsmHandler oHandler = new TsmHandler(this, oTrigger);
            oFsm_0093_0095.ExecuteTriggerFsm(oHandler);
            SnapCall = "";
            SnapState = null;
        }
        public void Function_1010(TsmHandler oHandler)
        {
            // Example: after an ask of "Why", the callback receives "This is answer of 'Why' !".
            Port.CbReply("This is answer of '" + MyAsk + "' !");
        }
        public void Function_1017(TsmHandler oHandler)
        {
            // The cast assumes the handler's trigger is an Ask trigger, as it is on index 101; any
            // other trigger type throws InvalidCastException.
            TsmTrigger_IOracle___Ask Query = (TsmTrigger_IOracle___Ask)oHandler.Trigger;
            string sAsk = Query.sAsk;
            MyAsk = sAsk;
        }
        public override void TsmInitialise(Object oObject)
        {
            // Port id 94 is what Reg_0095_0096.GetProspect matches, so the two must change
            // together.
            TsmPI__Port.PortId = 94;
            TsmPI__Port.Messager = mPSMessager;
        }
        public override void TsmConnect(Object oObject)
        {
            // Only the target is set here; this messager receives no queue, unlike the twin
            // client's messager.
            mPSMessager.Target = this;
        }
        public override void TsmPrepare(Object oObject)
        {
            // Sends an ENTER handler with no trigger into the machine; Activate runs this after
            // the initialise and connect passes.
            TsmHandler oHandler = new TsmHandler(this);
            oHandler.Action = TsmHandlerAction.ENTER;
            oFsm_0093_0095.ExecuteHandler(oHandler);
        }
    }

    /// <summary>
    /// Package node that only sets its name and parent.
    /// </summary>
    public class Pac_0081_0082 : TsmPackage
    {
        public Pac_0081_0082(TsmBase oParent)
        {
            TsmName = "OracleProtocol";
            TsmParent = oParent;
        }
    }

    /// <summary>
    /// Carries CbQuestion's text. base(2) pairs with the Command 2 case in Lea_0107_0109, which
    /// casts the trigger to this type.
    /// </summary>
    public class TsmTrigger_ICbTwin___CbQuestion : TsmTrigger
    {
        public string sQuestion;
        public TsmTrigger_ICbTwin___CbQuestion(string sQuestion) : base(2)
        {
            this.sQuestion = sQuestion;
        }
    }

    /// <summary>
    /// Carries CbAnswer's text; base(3) pairs with the Command 3 case in Lea_0107_0109.
    /// </summary>
    public class TsmTrigger_ICbTwin___CbAnswer : TsmTrigger
    {
        public string sAnswer;
        public TsmTrigger_ICbTwin___CbAnswer(string sAnswer) : base(3)
        {
            this.sAnswer = sAnswer;
        }
    }

    /// <summary>
    /// Turns each ICbTwin call into a trigger and hands it to the messager that the owning class
    /// assigns.
    /// </summary>
    public class TsmIPort_ICbTwin : TsmInterfacePort, ICbTwin
    {
        public TsmIPort_ICbTwin(TsmBase oParent) : base()
        {
            TsmName = "ICbTwin";
            TsmParent = oParent;
        }
        public virtual void CbQuestion(string sQuestion)
        {
            TsmTrigger_ICbTwin___CbQuestion Trigger = new TsmTrigger_ICbTwin___CbQuestion(sQuestion);
            // The call is recorded before dispatch, so it appears in the log even if handling then
            // throws.
            TsmRecorder.AddCall("CbQuestion", Source, Messager);
            Trigger.PortId = PortId;
            // A call through a port whose Source was never set is flagged foreign;
            // Cla_0103_0113.SetRequiredInterface sets Source, so its calls are not foreign.
            Trigger.IsForeign = (Source == null);
            // Messager must already be set by the owner's TsmInitialise, or this line throws
            // NullReferenceException.
            Messager.Handle(Trigger);
        }
        /// <summary>
        /// Same steps as CbQuestion, using the command-3 trigger.
        /// </summary>
        public virtual void CbAnswer(string sAnswer)
        {
            TsmTrigger_ICbTwin___CbAnswer Trigger = new TsmTrigger_ICbTwin___CbAnswer(sAnswer);
            TsmRecorder.AddCall("CbAnswer", Source, Messager);
            Trigger.PortId = PortId;
            Trigger.IsForeign = (Source == null);
            Messager.Handle(Trigger);
        }
    }

    /// <summary>
    /// Initial pseudo-state of TwinClientPsm; entering it at once requests transition 110 to Idle.
    /// </summary>
    public class Ini_0107_0108 : TsmPseudo
    {
        public Ini_0107_0108(TsmBase oParent)
        {
            TsmName = "InitialState";
            TsmParent = oParent;
            mNrTransitions = 1;
            mTransitions = new TsmTransition[mNrTransitions];
            mTransitions[0] = new TsmTransition(110, "( TwinClientPsm >> InitialState ) => ( TwinClientPsm >> Idle )");
        }
        public override void Initial(TsmHandler oHandler)
        {
            // No trigger is needed: Initial sets TRANSITION with index 110 itself, and
            // ExecuteTransition accepts that index by returning true.
            oHandler.Action = TsmHandlerAction.TRANSITION;
            oHandler.Index = 110;
            mTransitions[0].bVisit = true;
        }
        public override void AtEntry(TsmHandler oHandler)
        {
            bVisit = true;
        }
        public override bool ExecuteTransition(TsmHandler oHandler)
        {
            bool bResult = false;
            switch (oHandler.Index)
            {
                case 110: 
                    bResult = true;
                    break;
                default: throw new TsmException("Unknown Index " + oHandler.Index);
            }
            return bResult;
        }
    }

    /// <summary>
    /// Idle of TwinClientPsm. CbQuestion and CbAnswer arriving on port 105 each cause a
    /// self-transition (111 and 112) that only re-enters the state.
    /// </summary>
    public class Lea_0107_0109 : TsmLeaf
    {
        public Lea_0107_0109(TsmBase oParent)
        {
            TsmName = "Idle";
            TsmParent = oParent;
            mNrTransitions = 2;
            mTransitions = new TsmTransition[mNrTransitions];
            mTransitions[0] = new TsmTransition(111, "( TwinClientPsm >> Idle ) => ( TwinClientPsm >> Idle ) : CbQuestion");
            mTransitions[1] = new TsmTransition(112, "( TwinClientPsm >> Idle ) => ( TwinClientPsm >> Idle ) : CbAnswer");
        }
        /// <summary>
        /// Entry side of 110: marks the visit and reports OK.
        /// </summary>
        public void Tra_0107_0110(TsmHandler oHandler)
        {
            AtEntry(oHandler);
            Initial(oHandler);
        }
        public override void Initial(TsmHandler oHandler)
        {
            oHandler.Action = TsmHandlerAction.OK;
        }
        /// <summary>
        /// Self-transition 111: re-enters the state and reports INITIAL with bTaken, where the 110
        /// path reports OK instead.
        /// </summary>
        public void Tra_0107_0111(TsmHandler oHandler)
        {
            AtEntry(oHandler);
            oHandler.bTaken = true;
            oHandler.Action = TsmHandlerAction.INITIAL;
        }
        /// <summary>
        /// Selects transition 111 and marks slot 0 as visited.
        /// </summary>
        public void Port___CbQuestion(string sQuestion, TsmHandler oHandler)
        {
            oHandler.Action = TsmHandlerAction.TRANSITION;
            oHandler.Index = 111;
            oHandler.bTaken = true;
            mTransitions[0].bVisit = true;
        }
        public void Tra_0107_0112(TsmHandler oHandler)
        {
            AtEntry(oHandler);
            oHandler.bTaken = true;
            oHandler.Action = TsmHandlerAction.INITIAL;
        }
        /// <summary>
        /// Selects transition 112 and marks slot 1 as visited.
        /// </summary>
        public void Port___CbAnswer(string sAnswer, TsmHandler oHandler)
        {
            oHandler.Action = TsmHandlerAction.TRANSITION;
            oHandler.Index = 112;
            oHandler.bTaken = true;
            mTransitions[1].bVisit = true;
        }
        public override void AtEntry(TsmHandler oHandler)
        {
            bVisit = true;
        }
        /// <summary>
        /// Accepts only commands 2 and 3 on port 105, the id Cla_0103_0104 assigns in
        /// TsmInitialise.
        /// </summary>
        public override TsmProspect GetProspect(int PortId, int Command)
        {
            switch (PortId)
            {
                case 105: switch (Command)
                    {
                        case 2: return TsmProspect.OK;
                        case 3: return TsmProspect.OK;
                    } break;
            }
            return TsmProspect.NOK;
        }
        public override void ExecuteTrigger(TsmHandler oHandler)
        {
            switch (oHandler.Trigger.PortId)
            {
                case 105: switch (oHandler.Trigger.Command)
                    {
                        case 2:
                            // The cast relies on command 2 coming only from the CbQuestion trigger
                            // class; another trigger class carrying command 2 would throw
                            // InvalidCastException.
                            TsmTrigger_ICbTwin___CbQuestion Query1 = (TsmTrigger_ICbTwin___CbQuestion)oHandler.Trigger;
                            Port___CbQuestion(Query1.sQuestion, oHandler);
                            break;
                        case 3:
                            TsmTrigger_ICbTwin___CbAnswer Query2 = (TsmTrigger_ICbTwin___CbAnswer)oHandler.Trigger;
                            Port___CbAnswer(Query2.sAnswer, oHandler);
                            break;
                        default: oHandler.Action = TsmHandlerAction.NOK; break;
                    } break;
                default: oHandler.Action = TsmHandlerAction.NOK; break;
            }
        }
        /// <summary>
        /// Routes 110 (entry from the pseudo-state) and the self-transitions 111 and 112; all of
        /// them return false.
        /// </summary>
        public override bool ExecuteTransition(TsmHandler oHandler)
        {
            bool bResult = false;
            switch (oHandler.Index)
            {
                case 110: Tra_0107_0110(oHandler); break;
                case 111: Tra_0107_0111(oHandler); break;
                case 112: Tra_0107_0112(oHandler); break;
                default: throw new TsmException("Unknown Index " + oHandler.Index);
            }
            return bResult;
        }
    }

    /// <summary>
    /// Region of TwinClientPsm; on index 110 it makes Idle current and runs the handler on it.
    /// </summary>
    public class Reg_0106_0107 : TsmRegion
    {
        Ini_0107_0108 oIni_0107_0108;
        Lea_0107_0109 oLea_0107_0109;
        public Reg_0106_0107(TsmBase oParent)
        {
            TsmName = "";
            TsmParent = oParent;
            oIni_0107_0108 = new Ini_0107_0108(this);
            oLea_0107_0109 = new Lea_0107_0109(this);
            mNrStates = 2;
            mStates = new TsmState[mNrStates];
            mStates[0] = oIni_0107_0108;
            mStates[1] = oLea_0107_0109;
        }
        public override void Initial(TsmHandler oHandler)
        {
            mbFinal = false;
            oHandler.Action = TsmHandlerAction.ENTER;
            oIni_0107_0108.ExecuteHandler(oHandler);
        }
        public void Tra_0107_0110(TsmHandler oHandler)
        {
            mCurrentState = oLea_0107_0109;
            mCurrentState.ExecuteHandler(oHandler);
        }
        /// <summary>
        /// Mirrors Idle's accepted triggers, so the region reports the same port 105 commands.
        /// </summary>
        public override TsmProspect GetProspect(int PortId, int Command)
        {
            switch (PortId)
            {
                case 105: switch (Command)
                    {
                        case 2: return TsmProspect.OK;
                        case 3: return TsmProspect.OK;
                    } break;
            }
            return TsmProspect.NOK;
        }
        public override bool ExecuteTransition(TsmHandler oHandler)
        {
            bool bResult = false;
            switch (oHandler.Index)
            {
                case 110: Tra_0107_0110(oHandler); break;
                default: throw new TsmException("Unknown Index " + oHandler.Index);
            }
            return bResult;
        }
    }

    /// <summary>
    /// Top machine TwinClientPsm with one region and no transitions of its own.
    /// </summary>
    public class Fsm_0104_0106 : TsmFsm
    {
        Reg_0106_0107 oReg_0106_0107;
        public Fsm_0104_0106(TsmBase oParent)
        {
            TsmName = "TwinClientPsm";
            TsmParent = oParent;
            oReg_0106_0107 = new Reg_0106_0107(this);
            mRegions.Add(oReg_0106_0107);
            mNrTransitions = 0;
        }
        public override void AtEntry(TsmHandler oHandler)
        {
            bVisit = true;
        }
    }

    /// <summary>
    /// Twin client class: owns TwinClientPsm and a provided ICbTwin port whose calls pass through a
    /// messager into this class.
    /// </summary>
    public class Cla_0103_0104 : TsmProtocolClass
    {
        Fsm_0104_0106 oFsm_0104_0106;
        TsmIPort_ICbTwin TsmPI__Port;
        TsmPCPort mPCMessager;
        public Cla_0103_0104(TsmBase oParent, string sInstanceName) : base()
        {
            TsmName = sInstanceName;
            TsmParent = oParent;
            oFsm_0104_0106 = new Fsm_0104_0106(this);
            TsmPI__Port = new TsmIPort_ICbTwin(this);
            mPCMessager = new TsmPCPort();
            oFsms = new TsmFsm[1];
            oFsms[0] = oFsm_0104_0106;
        }
        public override TsmInterfacePort GetProvidedInterface(string sPortName)
        {
            switch (sPortName)
            {
                case "Port": return TsmPI__Port;
                default: throw new TsmException("No port '" + sPortName + "' @ ( Xmi > Data > Protocols > TwinProtocol > TwinClient )");
            }
        }
        public override void ExecuteTrigger(TsmTrigger oTrigger)
        {
            SnapCall = oTrigger.Snap();
            TsmHandler oHandler = new TsmHandler(this, oTrigger);
            oFsm_0104_0106.ExecuteTriggerFsm(oHandler);
            SnapCall = "";
            SnapState = null;
        }
        public override void TsmInitialise(Object oObject)
        {
            // Port id 105 must match the cases in Idle's and its region's GetProspect and
            // ExecuteTrigger.
            TsmPI__Port.PortId = 105;
            TsmPI__Port.Messager = mPCMessager;
        }
        public override void TsmConnect(Object oObject)
        {
            mPCMessager.Target = this;
            // The cast accepts null but throws InvalidCastException for any other type; Activate
            // passes the supervisor's queue to TsmConnectAll.
            mPCMessager.IntQueue = (TsmIntQueue)oObject;
        }
        public override void TsmPrepare(Object oObject)
        {
            TsmHandler oHandler = new TsmHandler(this);
            oHandler.Action = TsmHandlerAction.ENTER;
            oFsm_0104_0106.ExecuteHandler(oHandler);
        }
    }

    /// <summary>
    /// Initial pseudo-state of TwinServerPsm; on entry it requests transition 119 to Idle.
    /// </summary>
    public class Ini_0116_0117 : TsmPseudo
    {
        public Ini_0116_0117(TsmBase oParent)
        {
            TsmName = "InitialState";
            TsmParent = oParent;
            mNrTransitions = 1;
            mTransitions = new TsmTransition[mNrTransitions];
            mTransitions[0] = new TsmTransition(119, "( TwinServerPsm >> InitialState ) => ( TwinServerPsm >> Idle )");
        }
        public override void Initial(TsmHandler oHandler)
        {
            oHandler.Action = TsmHandlerAction.TRANSITION;
            oHandler.Index = 119;
            mTransitions[0].bVisit = true;
        }
        public override void AtEntry(TsmHandler oHandler)
        {
            bVisit = true;
        }
        public override bool ExecuteTransition(TsmHandler oHandler)
        {
            bool bResult = false;
            switch (oHandler.Index)
            {
                case 119: 
                    bResult = true;
                    break;
                default: throw new TsmException("Unknown Index " + oHandler.Index);
            }
            return bResult;
        }
    }

    /// <summary>
    /// Idle of TwinServerPsm. Natives 120 and 121 make self-transitions that send CbQuestion or
    /// CbAnswer through the owner's required port.
    /// </summary>
    public class Lea_0116_0118 : TsmLeaf
    {
        /// <summary>
        /// Both ids are registered on entry and released on exit; because the self-transitions exit
        /// and re-enter, each firing renews the registration.
        /// </summary>
        int[] aNatives = new int[] {120, 121};
        public Lea_0116_0118(TsmBase oParent)
        {
            TsmName = "Idle";
            TsmParent = oParent;
            mNrTransitions = 2;
            mTransitions = new TsmTransition[mNrTransitions];
            mTransitions[0] = new TsmTransition(120, "( TwinServerPsm >> Idle ) => ( TwinServerPsm >> Idle )");
            mTransitions[1] = new TsmTransition(121, "( TwinServerPsm >> Idle ) => ( TwinServerPsm >> Idle )");
        }
        public void Tra_0116_0119(TsmHandler oHandler)
        {
            AtEntry(oHandler);
            Initial(oHandler);
        }
        public override void Initial(TsmHandler oHandler)
        {
            oHandler.Action = TsmHandlerAction.OK;
        }
        /// <summary>
        /// Order: exit releases the natives, the owner sends the question, entry registers the
        /// natives again, and INITIAL with bTaken reports the transition as taken. The cast
        /// requires the owner to be Cla_0103_0113.
        /// </summary>
        public void Tra_0116_0120(TsmHandler oHandler)
        {
            AtExit(oHandler);
            ((Cla_0103_0113)oHandler.Owner).Function_1011(oHandler);
            AtEntry(oHandler);
            oHandler.bTaken = true;
            oHandler.Action = TsmHandlerAction.INITIAL;
        }
        /// <summary>
        /// Same steps as 120, but the owner sends the answer.
        /// </summary>
        public void Tra_0116_0121(TsmHandler oHandler)
        {
            AtExit(oHandler);
            ((Cla_0103_0113)oHandler.Owner).Function_1012(oHandler);
            AtEntry(oHandler);
            oHandler.bTaken = true;
            oHandler.Action = TsmHandlerAction.INITIAL;
        }
        public override void AtEntry(TsmHandler oHandler)
        {
            bVisit = true;
            TsmSupervisor.NativeEntry(oHandler.Owner, aNatives);
        }
        public override void AtExit(TsmHandler oHandler)
        {
            TsmSupervisor.NativeExit(oHandler.Owner, aNatives);
        }
        public override TsmProspect GetProspect(int PortId, int Command)
        {
            switch (PortId)
            {
                case TsmClass.NativePortId: switch (Command)
                    {
                        case 120: return TsmProspect.OK;
                        case 121: return TsmProspect.OK;
                    } break;
            }
            return TsmProspect.NOK;
        }
        public override void ExecuteTrigger(TsmHandler oHandler)
        {
            switch (oHandler.Trigger.PortId)
            {
                case TsmClass.NativePortId: switch (oHandler.Trigger.Command)
                    {
                        case 120:
                            // Only logs the action text; the CbQuestion call itself happens in
                            // Tra_0116_0120.
                            TsmRecorder.AddNative("( TwinServerPsm >> Idle ) => ( TwinServerPsm >> Idle ) # CbQuestion(sQuestion);");
                            oHandler.Action = TsmHandlerAction.TRANSITION;
                            oHandler.Index = 120;
                            oHandler.bTaken = true;
                            mTransitions[0].bVisit = true;
                            break;
                        case 121:
                            TsmRecorder.AddNative("( TwinServerPsm >> Idle ) => ( TwinServerPsm >> Idle ) # CbAnswer(sAnswer);");
                            oHandler.Action = TsmHandlerAction.TRANSITION;
                            oHandler.Index = 121;
                            oHandler.bTaken = true;
                            mTransitions[1].bVisit = true;
                            break;
                        default: oHandler.Action = TsmHandlerAction.NOK; break;
                    } break;
                default: oHandler.Action = TsmHandlerAction.NOK; break;
            }
        }
        /// <summary>
        /// Unlike Asked in the oracle machine, this state handles both self-transitions fully,
        /// because exit, action and entry all happen here.
        /// </summary>
        public override bool ExecuteTransition(TsmHandler oHandler)
        {
            bool bResult = false;
            switch (oHandler.Index)
            {
                case 119: Tra_0116_0119(oHandler); break;
                case 120: Tra_0116_0120(oHandler); break;
                case 121: Tra_0116_0121(oHandler); break;
                default: throw new TsmException("Unknown Index " + oHandler.Index);
            }
            return bResult;
        }
    }

    /// <summary>
    /// Region of TwinServerPsm; it handles index 119 by making Idle current and advertises natives
    /// 120 and 121.
    /// </summary>
    public class Reg_0115_0116 : TsmRegion
    {
        Ini_0116_0117 oIni_0116_0117;
        Lea_0116_0118 oLea_0116_0118;
        public Reg_0115_0116(TsmBase oParent)
        {
            TsmName = "";
            TsmParent = oParent;
            oIni_0116_0117 = new Ini_0116_0117(this);
            oLea_0116_0118 = new Lea_0116_0118(this);
            mNrStates = 2;
            mStates = new TsmState[mNrStates];
            mStates[0] = oIni_0116_0117;
            mStates[1] = oLea_0116_0118;
        }
        public override void Initial(TsmHandler oHandler)
        {
            mbFinal = false;
            oHandler.Action = TsmHandlerAction.ENTER;
            oIni_0116_0117.ExecuteHandler(oHandler);
        }
        public void Tra_0116_0119(TsmHandler oHandler)
        {
            mCurrentState = oLea_0116_0118;
            mCurrentState.ExecuteHandler(oHandler);
        }
        public override TsmProspect GetProspect(int PortId, int Command)
        {
            switch (PortId)
            {
                case TsmClass.NativePortId: switch (Command)
                    {
                        case 120: return TsmProspect.OK;
                        case 121: return TsmProspect.OK;
                    } break;
            }
            return TsmProspect.NOK;
        }
        public override bool ExecuteTransition(TsmHandler oHandler)
        {
            bool bResult = false;
            switch (oHandler.Index)
            {
                case 119: Tra_0116_0119(oHandler); break;
                default: throw new TsmException("Unknown Index " + oHandler.Index);
            }
            return bResult;
        }
    }

    /// <summary>
    /// Top machine TwinServerPsm with one region and no transitions of its own.
    /// </summary>
    public class Fsm_0113_0115 : TsmFsm
    {
        Reg_0115_0116 oReg_0115_0116;
        public Fsm_0113_0115(TsmBase oParent)
        {
            TsmName = "TwinServerPsm";
            TsmParent = oParent;
            oReg_0115_0116 = new Reg_0115_0116(this);
            mRegions.Add(oReg_0115_0116);
            mNrTransitions = 0;
        }
        public override void AtEntry(TsmHandler oHandler)
        {
            bVisit = true;
        }
    }

    /// <summary>
    /// Twin server class: has only a required ICbTwin port and two fixed strings that it sends
    /// through that port.
    /// </summary>
    public class Cla_0103_0113 : TsmProtocolClass
    {
        Fsm_0113_0115 oFsm_0113_0115;
        /// <summary>
        /// Null until SetRequiredInterface("Port", ...) runs; before that, Function_1011 and
        /// Function_1012 throw NullReferenceException.
        /// </summary>
        TsmIPort_ICbTwin Port;
        /// <summary>
        /// Fixed payloads: native 120 sends "The Question" and native 121 sends "The Answer", every
        /// time.
        /// </summary>
        string sQuestion = "The Question";
        string sAnswer = "The Answer";
        public Cla_0103_0113(TsmBase oParent, string sInstanceName) : base()
        {
            TsmName = sInstanceName;
            TsmParent = oParent;
            oFsm_0113_0115 = new Fsm_0113_0115(this);
            oFsms = new TsmFsm[1];
            oFsms[0] = oFsm_0113_0115;
        }
        public override void SetRequiredInterface(string sPortName, TsmInterfacePort oProvidedInterface)
        {
            switch (sPortName)
            {
                // Setting Source makes calls through this port non-foreign, since TsmIPort_ICbTwin
                // sets IsForeign from Source == null.
                case "Port": Port = (TsmIPort_ICbTwin)oProvidedInterface; Port.Source = this; break;
                default: throw new TsmException("No port '" + sPortName + "' @ ( Xmi > Data > Protocols > TwinProtocol > TwinServer )");
            }
        }
        public override void ExecuteTrigger(TsmTrigger oTrigger)
        {
            SnapCall = oTrigger.Snap();
            TsmHandler oHandler = new TsmHandler(this, oTrigger);
            oFsm_0113_0115.ExecuteTriggerFsm(oHandler);
            SnapCall = "";
            SnapState = null;
        }
        public void Function_1011(TsmHandler oHandler)
        {
            Port.CbQuestion(sQuestion);
        }
        public void Function_1012(TsmHandler oHandler)
        {
            Port.CbAnswer(sAnswer);
        }
        public override void TsmPrepare(Object oObject)
        {
            // Sends an ENTER handler with no trigger to start TwinServerPsm.
            TsmHandler oHandler = new TsmHandler(this);
            oHandler.Action = TsmHandlerAction.ENTER;
            oFsm_0113_0115.ExecuteHandler(oHandler);
        }
    }

    /// <summary>
    /// Package node that only sets its name and parent.
    /// </summary>
    public class Pac_0081_0103 : TsmPackage
    {
        public Pac_0081_0103(TsmBase oParent)
        {
            TsmName = "TwinProtocol";
            TsmParent = oParent;
        }
    }

    /// <summary>
    /// Package node that only sets its name and parent.
    /// </summary>
    public class Pac_0001_0081 : TsmPackage
    {
        public Pac_0001_0081(TsmBase oParent)
        {
            TsmName = "Protocols";
            TsmParent = oParent;
        }
    }
}
