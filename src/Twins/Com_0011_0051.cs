/*
 * Wraps the single Actor class as a component and maps outer port names to the Actor's inner ones:
 * In to rp_In, Out to pp_Out, and rp_Oracle unchanged. Any other name throws.
 */
using TsmRTE;

namespace Twins
{
	public class Com_0011_0051		: TsmPComponent
	{
		public							Com_0011_0051		(TsmBase oParent, string sInstanceName)
		{
			TsmName				= sInstanceName;
			TsmParent			= oParent;
			Actor				= new Cla_0051_0053(this, "Actor");
			// The count and array both hold one entry, so the phase loops reach the Actor.
			mNrClasses			= 1;
			mClasses			= new TsmClass[1];
			mClasses[0]			= Actor;
		}
		public		override TsmInterfacePort	GetProvidedInterface
															(string sPortName)
		{
			string						sMsg;
			switch (sPortName)
			{
			case "In":
				// The provided In port is the Actor's rp_In port object itself.
				return Actor.GetProvidedInterface("rp_In");
			case "rp_Oracle":
				return Actor.GetProvidedInterface("rp_Oracle");
			}
			sMsg					= "No port '" + sPortName +
									  "' @ ( Xmi > Data > Repository > Twin > ActorComponent )";
			throw new TsmException(sMsg);
		}
		public		override void				SetRequiredInterface
															(string sPortName,
															 TsmInterfacePort oProvidedInterface)
		{
			string						sMsg;
			switch (sPortName)
			{
			case "In":
				Actor.SetRequiredInterface("rp_In", oProvidedInterface);
				return;
			case "Out":
				Actor.SetRequiredInterface("pp_Out", oProvidedInterface);
				return;
			case "rp_Oracle":
				Actor.SetRequiredInterface("rp_Oracle", oProvidedInterface);
				return;
			}
			sMsg					= "No port '" + sPortName +
									  "' @ ( Xmi > Data > Repository > Twin > ActorComponent )";
			throw new TsmException(sMsg);
		}

		private							Cla_0051_0053	Actor;
	}
}
