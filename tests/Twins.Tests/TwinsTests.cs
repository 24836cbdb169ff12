using System.Reflection;
using TsmRTE;
using Twins;
using Xunit;

// TsmSupervisor, TsmRecorder and Tsm are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Twins.Tests;

public class TwinsTests
{
	const string Rest = "{Twin/:[TwinMockFsm:|[CS_32:|Idle|Answered]]}";

	static KeyValuePair<TsmClass, int> Native(TsmClass oOwner, int iId) => new(oOwner, iId);

	static TsmSystem Start()
	{
		TsmSystem oSystem = new TsmSystem(null);
		oSystem.Activate();
		oSystem.TsmMentionAll(TsmSupervisor.Classes);
		return oSystem;
	}

	[Fact]
	public void Activate_RestsInIdleAndAnswered_AndNative38ReachesTheOtherTwinThroughItsThread()
	{
		TsmSystem oSystem = Start();
		TsmClass oAlice = TsmSupervisor.Classes[0], oBob = TsmSupervisor.Classes[1];
		lock (TsmSupervisor.moLock)
		{
			Assert.Equal(Rest, oAlice.TsmSnap());
			Assert.Equal(Rest, oBob.TsmSnap());
			Assert.Equal(new[] { Native(oAlice, 38), Native(oBob, 38) }, TsmSupervisor.moNatives);
			// The lock holds Bob's thread back, so the question waits on Bob's queue.
			oAlice.ExecuteNative(38);
			Assert.Equal(Rest, oBob.TsmSnap());
		}
		// Only Bob's own thread delivers it.
		Assert.True(SpinWait.SpinUntil(() => { lock (TsmSupervisor.moLock) return oBob.TsmSnap().Contains("Idle|Thinking"); }, 5000));
		lock (TsmSupervisor.moLock)
		{
			Assert.Contains("|Asking|Answered]", oAlice.TsmSnap());
			Assert.Equal(new[] { Native(oBob, 38), Native(oBob, 46) }, TsmSupervisor.moNatives);
			Assert.Empty(TsmRecorder.moUnhandled);
		}
		oSystem.Deactivate();
	}

	[Fact]
	public void Execute_ExploresTheFourStatesOfAliceAndBob_AndVisitsAll()
	{
		TsmSystem oSystem = new TsmSystem(null);
		oSystem.Activate();
		oSystem.Execute();
		oSystem.Deactivate();

		Assert.Equal(4, TsmSupervisor.miStates);
		Assert.Equal(8, TsmSupervisor.miNatives);
		Assert.Equal(8, TsmSupervisor.miTriggers);
		Assert.Empty(TsmRecorder.moUnhandled);
		Assert.Empty(TsmRecorder.moUnvisitedStates);
		Assert.Empty(TsmRecorder.moUnvisitedTransitions);
	}

	[Fact]
	public void TriggerThatNoStateTakes_IsRecordedAsUnhandled()
	{
		TsmSystem oSystem = Start();
		lock (TsmSupervisor.moLock)
		{
			// Native 46 belongs to Thinking; the twin is Answered.
			TsmSupervisor.Classes[0].ExecuteNative(46);
		}
		oSystem.Deactivate();

		string sUnhandled = Assert.Single(TsmRecorder.moUnhandled).Key;
		Assert.Contains(" @ TwinMockFsm ", sUnhandled);
		Assert.Equal(Rest, TsmSupervisor.Classes[0].TsmSnap());
	}

	[Fact]
	public void CheckVisit_WithoutVerify_ReportsTheStatesAndTransitionsNeverReached()
	{
		TsmSystem oSystem = Start();
		oSystem.TsmCheckVisitAll();
		oSystem.Deactivate();

		Assert.Equal(4, TsmRecorder.moUnvisitedStates.Count);
		Assert.Contains("( Xmi > TwinsTest > Alice > Twin > TwinMockFsm >> CS_32 >> Asking )", TsmRecorder.moUnvisitedStates.Keys);
		Assert.Contains("( Xmi > TwinsTest > Bob > Twin > TwinMockFsm >> CS_32 >> Thinking )", TsmRecorder.moUnvisitedStates.Keys);
		// 38, 39, 45 and 46 of each twin.
		Assert.Equal(8, TsmRecorder.moUnvisitedTransitions.Count);
	}

	/// <summary>
	/// The Actor of Com_0011_0048 asks a Com_0011_0024 twin, and the twin asks the Actor.
	/// </summary>
	class ActorAndTwin : TsmExecComponent
	{
		readonly Com_0011_0048 oActor;
		readonly Com_0011_0024 oTwin;

		public ActorAndTwin()
		{
			TsmName = "Xmi";
			oActor = new Com_0011_0048(this, "TwinComponent");
			oTwin = new Com_0011_0024(this, "TwinMock");
			mNrComponents = 2;
			mComponents = new TsmComponent[] { oActor, oTwin };
		}
		public override void TsmConnect(object oObject)
		{
			DoAssembly(oActor, "Out", oTwin, "In2");
			DoAssembly(oTwin, "Out2", oActor, "In");
		}
	}

	[Fact]
	public void ActorFinalState_AbandonsItsRun_SoThatStateIsCountedButNotExplored_AndTakesNoMoreAnswers()
	{
		ActorAndTwin oSystem = new ActorAndTwin();
		oSystem.Activate();
		oSystem.TsmMentionAll(TsmSupervisor.Classes);
		TsmClass oActor = TsmSupervisor.Classes.OfType<Cla_0051_0053>().Single();
		// One question only: the first answer leads through the choice to the final state.
		typeof(Cla_0051_0053).GetField("MaxNumQuestion", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(oActor, 1);

		TsmSupervisor.Verify();
		lock (TsmSupervisor.moLock)
		{
			// The final region answers FINAL, the other refuses: merged, a refusal.
			oActor.ExecuteTrigger(new TsmTrigger_ICbTwin___CbAnswer("late") { PortId = 54 });
		}
		oSystem.Deactivate();

		// From the start: the twin's 38 (question to the Actor, the oracle's reply, the answer back)
		// returns to the start; its 46 answers the Actor, which ends in FinalState. Explored, that
		// state would fire the twin's 38 again.
		Assert.Contains("|FinalState|Answered]", oActor.TsmSnap());
		Assert.Equal(2, TsmSupervisor.miStates);
		Assert.Equal(2, TsmSupervisor.miNatives);
		Assert.Equal(4, TsmSupervisor.miTriggers);
		Assert.Contains(" @ ActorFsm ", Assert.Single(TsmRecorder.moUnhandled).Key);
	}

	/// <summary>
	/// The oracle protocol's client and server as passive classes of the system itself.
	/// </summary>
	class OracleProtocol : TsmExecComponent
	{
		public OracleProtocol()
		{
			TsmName = "Xmi";
			mNrClasses = 2;
			mClasses = new TsmClass[] { new Cla_0082_0083(this, "Client"), new Cla_0082_0093(this, "Server") };
		}
		public override void TsmConnect(object oObject)
		{
			DoAssembly(mClasses[0], "Port", mClasses[1], "Port");
			DoAssembly(mClasses[1], "Port", mClasses[0], "Port");
		}
	}

	[Fact]
	public void NegativeNativeId_FiresItsAbsoluteValue_AndTheReplyGoesThroughTheSupervisorsQueue()
	{
		OracleProtocol oSystem = new OracleProtocol();
		oSystem.Activate();
		oSystem.Execute();
		oSystem.Deactivate();

		// -91 asks (the server takes Ask at once), 102 replies through the supervisor's queue.
		Assert.Equal(2, TsmSupervisor.miStates);
		Assert.Equal(2, TsmSupervisor.miNatives);
		Assert.Equal(1, TsmSupervisor.miTriggers);
		Assert.Empty(TsmRecorder.moUnhandled);
		Assert.Empty(TsmRecorder.moUnvisitedStates);
		Assert.Empty(TsmRecorder.moUnvisitedTransitions);
	}

	[Fact]
	public void SeqAndLogFiles_HoldComponentsClassesCallsNativesAndSummary()
	{
		string sName = Assembly.GetEntryAssembly()!.GetName().Name!;
		Tsm.SetLogConsole(false);
		Tsm.SetLogFile(true);
		Tsm.SetSeqFile(true);
		TsmSystem oSystem = new TsmSystem(null);
		oSystem.Activate();
		oSystem.Execute();
		oSystem.Deactivate();
		Tsm.SetSeqFile(false);
		Tsm.SetLogFile(false);
		Tsm.SetLogConsole(true);

		string[] aSeq = File.ReadAllLines(sName + ".seq");
		Assert.Contains("Comp,( Xmi > TwinsTest > Bob ),2", aSeq);
		Assert.Contains("Class,1,( Xmi > TwinsTest > Alice > Twin )", aSeq);
		Assert.Contains("Call,1,2,CbQuestion", aSeq);
		Assert.Contains(aSeq, s => s.StartsWith("Native,2,2,( TwinMockFsm  >>  CompoundState  >>  Thinking  )"));
		Assert.Contains("States: 4", File.ReadAllLines(sName + ".log"));
	}
}
