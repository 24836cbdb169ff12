/*
 * Common base for every state: virtual hooks for entry, exit, the initial step, triggers and
 * transitions, plus the visit flags used for coverage. ExecuteHandler drives a state by
 * dispatching on the handler's Action until a step settles, and the hooks rewrite Action, so one
 * pass can lead to another. TsmCheckVisit reports the state and any of its transitions never
 * marked visited.
 */
using System;

namespace TsmRTE {
public class TsmState: TsmBase
{
	public bool bVisit = false;
	public virtual void AtEntry(TsmHandler oHandler) {}

    public virtual void AtExit(TsmHandler oHandler) {}

    public virtual void Initial(TsmHandler oHandler) {}

    public virtual void Entrypoint(TsmHandler oHandler) {} 

    public virtual void ExecuteTrigger(TsmHandler oHandler) {oHandler.Action = TsmHandlerAction.NOK;}

    public virtual void ExecuteTriggerless(TsmHandler oHandler) {oHandler.Action = TsmHandlerAction.NOK;}

    public virtual bool ExecuteTransition(TsmHandler oHandler) {return true;}
   
    /// <summary>
    /// Loops until a case sets the breaker. For example, a leaf given ENTER runs AtEntry and then
    /// Initial; Initial sets OK, so the second pass stops.
    /// </summary>
    public void ExecuteHandler(TsmHandler oHandler)  {

		bool bLoopBreaker = false;
		do {
			switch(oHandler.Action)	{
				case TsmHandlerAction.TRANSITION:
				case TsmHandlerAction.TACTRANSITION: 
					bLoopBreaker = ExecuteTransition(oHandler);
					break;
				case TsmHandlerAction.EXITPOINT:
					// EXITPOINT is turned into TRANSITION and left for the caller's loop to
					// resolve.
					oHandler.Action = TsmHandlerAction.TRANSITION;
					bLoopBreaker = true;
					break;
				case TsmHandlerAction.ENTER:
					AtEntry(oHandler);
					Initial(oHandler);
					break;
				case TsmHandlerAction.INITIAL:
					Initial(oHandler);
					break;
				case TsmHandlerAction.ENTRYPOINT:
					AtEntry(oHandler);
					Entrypoint(oHandler);
					break;
				case TsmHandlerAction.NOK:
				case TsmHandlerAction.GUARD:
				case TsmHandlerAction.OK:
					bLoopBreaker = true;
					break;
				// FINAL and QUIT get one triggerless step before stopping, and that step
				// overwrites Action with NOK unless a subclass such as TsmFinal overrides it.
				case TsmHandlerAction.FINAL:
				case TsmHandlerAction.QUIT:
					ExecuteTriggerless(oHandler);
					bLoopBreaker = true;
					break;
				default:
					throw new TsmException(string.Format("TsmHandlerAction '{0}' @ '{1}",oHandler.Action,this));
			} // switch
		} while (!bLoopBreaker); // do

    } // ExecuteHandler

	public virtual TsmProspect GetProspect(int PortId, int Command) {
		return TsmProspect.NOK;
	}

	public virtual string TsmSnap() {
		return TsmName;
	} // TsmSnap

    public virtual void TsmCheckVisit() { // verify full visitation
    	if (!bVisit) TsmRecorder.UnvisitedState(FullName());
    	for(int i =0; i < mNrTransitions; i++) {
	    	if (!mTransitions[i].bVisit) 
	    		TsmRecorder.UnvisitedTransition(FullName(), mTransitions[i].FromTo);
	    	}
	} // TsmCheckVisit

    public int mNrTransitions = 0;
    public TsmTransition[] mTransitions = null;
} // class TsmState
} // namespace
