/*
 * Hosts one Cla_0024_0026 named Twin and exposes Twin's rp_In2 outward as In2. Incoming calls
 * reach TsmPI__In2, whose messager is a TsmACPort given this component's Thread. That messager is
 * aimed at the same target as Twin's own port messager. Required ports are passed on to Twin under
 * its internal names.
 */
namespace Twins
{
	public class Com_0011_0024 : TsmRTE.TsmAComponent
	{
		private Cla_0024_0026 Twin;
		private TsmIPort_ICbTwin TsmPI__In2;
		private TsmRTE.TsmACPort TsmMr__In2;

		public Com_0011_0024(TsmRTE.TsmBase oParent,string sInstanceName)
		{
			TsmName = sInstanceName;
			TsmParent = oParent;
			Twin = new Cla_0024_0026(this, "Twin");
			mNrClasses = 1;
			mClasses = new TsmRTE.TsmClass[1];
			mClasses[0] = Twin;
			TsmPI__In2 = new TsmIPort_ICbTwin(this);
			TsmMr__In2 = new TsmRTE.TsmACPort();
		}

		public override TsmRTE.TsmInterfacePort GetProvidedInterface(string sPortName)
		{
			switch(sPortName)
			{
			case "In2":
				return TsmPI__In2;
			}
			throw new TsmRTE.TsmException("No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > TwinMock )");
		}

		public override void SetRequiredInterface(string sPortName,TsmRTE.TsmInterfacePort oProvidedInterface)
		{
			switch(sPortName)
			{
			case "In2":
				Twin.SetRequiredInterface("rp_In2", oProvidedInterface);
				return;
			case "Out2":
				Twin.SetRequiredInterface("pp_Out2", oProvidedInterface);
				return;
			}
			throw new TsmRTE.TsmException("No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > TwinMock )");
		}
		public override void TsmInitialise(object oObject)
		{
			base.TsmInitialise(oObject);
			TsmMr__In2.Thread = Thread;
			// Outside callers on In2 go through the TsmACPort rather than directly to Twin's
			// TsmPCPort.
			TsmPI__In2.Messager = TsmMr__In2;
		}
		public override void TsmConnect(object oObject)
		{
			// Relies on Twin's TsmInitialise having run: it copies Twin's port id (27) and reads
			// its messager, and a null Messager would throw here.
			TsmRTE.TsmInterfacePort oTwinPort = Twin.GetProvidedInterface("rp_In2");
			TsmPI__In2.PortId=oTwinPort.PortId;
			TsmMr__In2.Target=oTwinPort.Messager.Target;
		}
	}
}
