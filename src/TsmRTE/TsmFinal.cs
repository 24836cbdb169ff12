/*
 * Terminal pseudo-state: whether entered, triggered or run triggerless, it reports FINAL, which
 * TsmRegion stores to answer all later triggers.
 */
using System;

namespace TsmRTE {
public class TsmFinal: TsmPseudo
{
    public override void Initial(TsmHandler oHandler) {
    	oHandler.Action = TsmHandlerAction.FINAL;
    }

    public override void ExecuteTrigger(TsmHandler oHandler) {
        oHandler.Action = TsmHandlerAction.FINAL;
    }

    public override void ExecuteTriggerless(TsmHandler oHandler) { // just for Final/Exit: otherwise Nok 
        oHandler.Action = TsmHandlerAction.FINAL;
    }   
} // class TsmFinal
} // namespace
