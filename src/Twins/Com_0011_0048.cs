/*
 * Composite active component that builds ActorComp and OracleComp as its two children and exposes
 * one provided port "In" on its own thread. Required ports "In" and "Out" are passed straight to
 * ActorComp. TsmInitialise binds the port's messager to this thread. TsmConnect then copies the
 * port id and message target from ActorComp's provided "In" and assembles the oracle link in both
 * directions.
 */
using System;
using TsmRTE;
namespace Twins {
public class Com_0011_0048 : TsmAComponent {
    private Com_0011_0051 ActorComp;
    private Com_0011_0012 OracleComp;
    private TsmIPort_ICbTwin TsmPI__In;
    private TsmACPort TsmMr__In;

    public Com_0011_0048 ( TsmBase oParent, string sInstanceName ) {
        TsmName=sInstanceName;
        TsmParent=oParent;
        ActorComp = new Com_0011_0051(this, "ActorComp");
        OracleComp = new Com_0011_0012(this, "OracleComp");
        mNrComponents = (2);
        mComponents = new TsmComponent[2];
        mComponents [ 0 ] = ActorComp;
        mComponents [ 1 ] = OracleComp;
        TsmPI__In = new TsmIPort_ICbTwin ( this );
        TsmMr__In = new TsmACPort ();
    }
public override TsmInterfacePort GetProvidedInterface ( string sPortName ) {
    
	switch ( sPortName ) {
	    case "In":
        	return TsmPI__In;
	}
	String sError = "No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > TwinComponent )";
	throw new TsmException ( sError );
}

public override void SetRequiredInterface ( string sPortName, TsmInterfacePort oProvidedInterface ) {
    
	switch ( sPortName ) {
	    case "In":
	        ActorComp. SetRequiredInterface("In",oProvidedInterface);
	        return;
	    case "Out":
	        ActorComp. SetRequiredInterface("Out",oProvidedInterface);
	        return;
	}
	String sError = "No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > TwinComponent )";
	throw new TsmException ( sError );
}

public override void TsmInitialise ( object oObject ) {
    base.TsmInitialise ( oObject );
    TsmMr__In.Thread = Thread;
    TsmPI__In.Messager = TsmMr__In;
    
}

public override void TsmConnect ( object oObject ) {
	// ActorComp's provided port must already have a Messager here, so the outer port can take over
	// the same PortId and Target as ActorComp's own "In".
	TsmInterfacePort  Interface = ActorComp.GetProvidedInterface("In");
	TsmPI__In.PortId = Interface.PortId;
	TsmMr__In.Target = Interface.Messager.Target;
    DoAssembly ( ActorComp, "rp_Oracle", OracleComp, "pp_Oracle" );
    DoAssembly ( OracleComp, "pp_Oracle", ActorComp, "rp_Oracle" );
}
}

} /* NameSpace */
