/*
 * Active component that owns a TsmThread and maps each lifecycle call onto it: TsmInitialise
 * prepares the thread under the component's name, TsmPrepare runs it, TsmHalt and TsmCease stop
 * it, and TsmConnectAll passes the thread's IntQueue to the base connect step.
 */
using System.Threading;

namespace TsmRTE {
    public class TsmAComponent : TsmComponent {
        TsmThread mThread;

        public TsmAComponent () {
            mThread = new TsmThread ();
        }
        public TsmThread Thread {
            get { return mThread; }
            set { mThread = value; }
        }
        public override bool IsActive () { return true; }

        /// <summary>
        /// Comma-prefixed sequence number; for example, mSequence 3 gives ",3".
        /// </summary>
        public override string ThreadId () {
	        return ","+mThread.mSequence;
        }
        public override void TsmInitialise(object oObject) {
            mThread.Prepare (TsmName);
        }
        public override void TsmConnectAll(object oObject) {
            base.TsmConnectAll(Thread.IntQueue); 
        }
        public override void TsmPrepare(object oObject) {
            mThread.Run ();
        }

        public override void TsmHalt(object oObject) {
            mThread.Halt ();
        }
        public override void TsmCease(object oObject) {
            mThread.Cease ();
        }
        
    }

}
