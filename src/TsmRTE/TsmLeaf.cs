/*
 * Default leaf behaviour: entering settles with OK so the handler loop stops, and a trigger not
 * overridden is rejected with NOK.
 */
using System;

namespace TsmRTE {
public class TsmLeaf: TsmState
{
    public override void Initial(TsmHandler oHandler) {
    	oHandler.Action = TsmHandlerAction.OK;
    }
    
    public override void ExecuteTrigger(TsmHandler oHandler) {
        oHandler.Action = TsmHandlerAction.NOK;
    }   
} // class TsmLeaf
} // namespace
