/*
 * A container component that holds classes and child components and drives lifecycle phases down
 * through them. Each *All method first calls the phase on its own classes, then recurses into
 * child components, then calls it on itself. A component's own hook therefore runs after
 * everything inside it. The loops use mNrClasses and mNrComponents, not the array lengths.
 * DoAssembly wires a client's required port to the port a server provides.
 */
namespace TsmRTE
{
	public class TsmComponent			: TsmClass
	{
		/// <summary>
		/// Each count must not exceed its array's length, since the loops index up to the count.
		/// </summary>
		public	int							mNrClasses		= 0;
		public	TsmClass[]					mClasses		= null;
		public	int							mNrComponents	= 0;
		public	TsmComponent[]				mComponents		= null;

		/// <summary>
		/// The server's provided port is fetched first; an unknown name throws in either call, and
		/// the client is left unchanged if the server throws.
		/// </summary>
		protected				void		DoAssembly					(TsmClass Client, string sRequired,
				 													 TsmClass Server, string sProvided)
		{
			TsmInterfacePort			oPP		= Server.GetProvidedInterface(sProvided);
			Client.SetRequiredInterface(sRequired, oPP);
		}
		/// <summary>
		/// By default a component is not active and has an empty thread id.
		/// </summary>
		public	virtual bool				IsActive					()
		{
			return false;
		}
		public	virtual string				ThreadId					()
		{
			return "";
		}
		public	virtual	void				TsmInitialiseAll			(object oObject)
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmInitialise(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmInitialiseAll(oObject);
			}
			TsmInitialise(oObject);
		}
		public	virtual	void				TsmConnectAll				(object oObject)
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmConnect(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmConnectAll(oObject);
			}
			TsmConnect(oObject);
		}
		public	virtual	void				TsmPrepareAll				(object oObject)
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmPrepare(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmPrepareAll(oObject);
			}
			TsmPrepare(oObject);
		}
		public	virtual	void				TsmRunAll					(object oObject)
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmRun(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmRunAll(oObject);
			}
			TsmRun(oObject);
		}
		public	virtual	void				TsmHaltAll					(object oObject)
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmHalt(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmHaltAll(oObject);
			}
			TsmHalt(oObject);
		}
		public	virtual	void				TsmCeaseAll					(object oObject)
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmCease(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmCeaseAll(oObject);
			}
			TsmCease(oObject);
		}
		public	virtual	void				TsmDisconnectAll			(object oObject)
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmDisconnect(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmDisconnectAll(oObject);
			}
			TsmDisconnect(oObject);
		}
		public	virtual	void				TsmTerminateAll				(object oObject)
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmTerminate(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmTerminateAll(oObject);
			}
			TsmTerminate(oObject);
		}
		/// <summary>
		/// This does not call TsmMention on the component itself. Only its classes add themselves
		/// to the list passed in oObject.
		/// </summary>
		public	virtual	void				TsmMentionAll				(object oObject)
		{
			// The thread id is appended directly to the full name, with nothing added by default.
			Tsm.Seq("Comp," + FullName() + ThreadId());
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmMention(oObject);
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmMentionAll(oObject);
			}
		}
		/// <summary>
		/// Only contained classes and child components are checked, not the component itself.
		/// </summary>
		public	virtual	void				TsmCheckVisitAll			()
		{
			for (int i=0; i<mNrClasses; i++)
			{
				mClasses[i].TsmCheckVisit();
			}
			for (int i=0; i<mNrComponents; i++)
			{
				mComponents[i].TsmCheckVisitAll();
			}
		}
	}
	public class TsmPComponent : TsmComponent
	{
	}
}
