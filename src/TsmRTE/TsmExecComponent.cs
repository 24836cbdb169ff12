/*
 * Drives a component tree through a fixed life cycle. Activate sets up the supervisor, then
 * initialises, connects, prepares and runs every part. Execute verifies and summarises. Deactivate
 * undoes these steps in reverse order.
 */
namespace TsmRTE
{
    public class TsmExecComponent : TsmComponent
    {
        public TsmExecComponent()
        {
        }
        public void Activate()
        {
            TsmSupervisor.Initialise();
            TsmIntQueue oAsyncQueue = TsmSupervisor.GetIntQueue();
            TsmInitialiseAll(null);
            // The supervisor's queue goes only to the connect step; the other passes receive null.
            TsmConnectAll(oAsyncQueue);
            TsmPrepareAll(null);
            TsmRunAll(null);
        }
        public void Execute()
        {
            TsmMentionAll(TsmSupervisor.Classes);
            TsmSupervisor.Verify();
            TsmCheckVisitAll();
            TsmSupervisor.Summary();
        }
        public void Deactivate()
        {
            TsmHaltAll(null);
            TsmCeaseAll(null);
            TsmDisconnectAll(null);
            TsmTerminateAll(null);
            TsmSupervisor.Terminate();
        }
    }
}
