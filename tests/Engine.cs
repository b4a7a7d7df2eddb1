using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide scene: tests run one at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : System.IDisposable
{
	protected GameTest()
	{
		EngineLoop.Reset();
		Harness.Stop();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	protected static void RunFrames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.RunFrame();
		}
	}
}
