/*
 * Composite state that keeps one current child and forwards triggers to it. The region's own
 * GetProspect screens each trigger. An accepted trigger is handled by the child, the child's
 * handler loop runs, and then the region's loop resolves any transition the child left pending.
 * After a FINAL result, every later trigger answers FINAL until AtExit or Reset.
 */
using System;

namespace TsmRTE {
public class TsmRegion: TsmState
{
    public override void Initial(TsmHandler oHandler) {
    	throw new TsmException(String.Format("9600: Region without Initial state @ {0}",this));
    }
    
    public override void ExecuteTrigger(TsmHandler oHandler) {
        if (mbFinal) {
            oHandler.Action = TsmHandlerAction.FINAL;
        	return;
        } 

		switch(GetProspect(oHandler.Trigger.PortId, oHandler.Trigger.Command)) {
			case TsmProspect.NOK:
		    	oHandler.Action = TsmHandlerAction.NOK;
		    	return;
		    // ANY passes only if the handler's prospect lacks the OK bit; otherwise this region
		    // declines with NOK.
		    case TsmProspect.ANY:
				if ((oHandler.Prospect & TsmProspect.OK) != 0) {
					oHandler.Action = TsmHandlerAction.NOK;
					return;	// Nok.
				}
				break;
		} // switch

        mCurrentState.ExecuteTrigger(oHandler);
        mCurrentState.ExecuteHandler(oHandler);
        ExecuteHandler(oHandler);
        mbFinal = oHandler.Action == TsmHandlerAction.FINAL;
    }   
    
    public override void ExecuteTriggerless(TsmHandler oHandler) {
    }

    public override void AtExit(TsmHandler oHandler) {
    	if (null == mCurrentState) return;
    	mCurrentState.AtExit(oHandler);
		// Clearing the current state after its exit makes TsmSnap return empty and makes a second
		// AtExit do nothing.
		Reset();
    } // AtExit

	public void Reset() {
		mCurrentState = null;
		mbFinal = false;
	} // Reset

	public override string TsmSnap() {
		if (null == mCurrentState) return "";
		return mCurrentState.TsmSnap();
	} // TsmSnap

    public override void TsmCheckVisit() { // verify full visitation
    	for (int i = 0; i < mNrStates; i++) mStates[i].TsmCheckVisit();
	} // TsmCheckVisit

	protected int mNrStates = 0;
	protected TsmState [] mStates = null;
	protected TsmState mCurrentState = null;	
	protected bool mbFinal = false;

} // class TsmRegion
} // namespace
