using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide scene: tests run one at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	// The game's log while a test runs: an exception it logs (in a coroutine, a callback or a lifecycle call) fails the test.
	readonly StringWriter m_log = new StringWriter();
	/// <summary>
	/// The console before the test, restored in Dispose.
	/// </summary>
	readonly TextWriter m_console = Console.Out;

	protected GameTest()
	{
		EngineLoop.Reset();
		Harness.Stop();
		Console.SetOut(TextWriter.Synchronized(new Tee(m_console, m_log)));
	}

	public void Dispose()
	{
		// Reset runs while the console is still captured, so an exception logged during teardown
		// also fails the test.
		EngineLoop.Reset();
		Console.SetOut(m_console);
		string log = m_log.ToString();
		int at = log.IndexOf("Exception: ", StringComparison.Ordinal);
		// The excerpt is capped at 1500 characters and never runs past the end of the log.
		Assert.True(at < 0, "the game logged " + (at < 0 ? "" : log.Substring(at, Math.Min(1500, log.Length - at))));
	}

	protected static void RunFrames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			EngineLoop.RunFrame();
		}
	}

	/// <summary>
	/// The base TextWriter sends its other Write and WriteLine overloads through Write(char), so
	/// every write reaches both writers.
	/// </summary>
	sealed class Tee : TextWriter
	{
		readonly TextWriter m_a;
		readonly TextWriter m_b;

		public Tee(TextWriter a, TextWriter b)
		{
			m_a = a;
			m_b = b;
		}

		public override Encoding Encoding
		{
			get { return m_a.Encoding; }
		}

		public override void Write(char value)
		{
			m_a.Write(value);
			m_b.Write(value);
		}

		public override void Write(string value)
		{
			m_a.Write(value);
			m_b.Write(value);
		}

		public override void WriteLine(string value)
		{
			m_a.WriteLine(value);
			m_b.WriteLine(value);
		}
	}
}
