/*
 * Measures the per-frame self time of named code sections that nest like a stack. start pushes an
 * Entry stamped with stopwatch ticks; end pops it, records the time not spent in nested sections,
 * and adds its full duration to the parent. nextFrame turns the previous frame's totals into a
 * millisecond list sorted slowest first, then zeros them. Timing does nothing until Enabled is
 * true and nextFrame has run once, because that call creates the stopwatch. Every start needs a
 * matching end before the next nextFrame.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Diagnostics;

namespace Snakes	{
	public class Profiler
	{
		/// <summary>
		/// started and subEntriesDuration are in stopwatch ticks; subEntriesDuration is the
		/// inclusive time of already finished child sections.
		/// </summary>
		private struct Entry
		{
			public double started;
			public double subEntriesDuration;
			public int identifier;
		};
		/// <summary>
		/// Nesting deeper than 30 overflows the array and throws IndexOutOfRangeException.
		/// </summary>
		const int MAX_STACK_SIZE = 30;
		Entry[] stack = new Entry[MAX_STACK_SIZE];
		Dictionary<int, double> results = new Dictionary<int, double>();
		Dictionary<string, int> nameToID = new Dictionary<string, int>();
		Dictionary<int, string> idToName = new Dictionary<int, string>();
		int newIdentifier;

		static double frameStartedTime = 0;
		static Stopwatch stopwatch = null;
		public static bool Enabled {
			get { return enabled; }
			set { enabled = value; }
		}
		private static bool enabled = false;

		public const int NumProfilers = 1;
		public static Profiler[] profilers = new Profiler[NumProfilers];

		public static void	CreateProfilers()	{
			for(int i = 0; i < profilers.Length; i++)	{
				profilers[i] = new Profiler();
			}
		}

		/// <summary>
		/// Names get sequential ids the first time they are seen, and results and the sorted list
		/// are keyed by those ids.
		/// </summary>
		public static void start(string name)
		{
			if (!enabled) {
				return;
			}

			if (stopwatch == null) {
				return;
			}

			Profiler profiler = GetProfiler();


			if (!profiler.nameToID.ContainsKey(name))
			{
				profiler.nameToID.Add(name, profiler.newIdentifier);
				profiler.idToName.Add(profiler.newIdentifier, name);
				profiler.newIdentifier++;
			}

			Entry entry = new Entry();
			entry.identifier = profiler.nameToID[name];
			entry.started = stopwatch.ElapsedTicks;

			profiler.stack[profiler.stackSize] = entry;
			profiler.stackSize++;
		}

		private static Profiler	GetProfiler()	{
			return profilers[0];
		}

		public static Profiler	GetProfiler(int index)	{
			return profilers[index];
		}

		int stackSize = 0;
		public static void end(string name)
		{
			if (!enabled) {
				return;
			}

			if (stopwatch == null) {
				return;
			}

			double measured = 0;

			Profiler profiler = GetProfiler();

			// An end with an empty stack, an unknown name or a name other than the innermost open
			// section throws.
			Entry topEntry = profiler.stack[profiler.stackSize - 1];
			if (profiler.nameToID[name] != topEntry.identifier)
			{
				throw new System.Exception("Profiler start/end mismatch! Name: " + name );
			}

			profiler.stackSize--;
			

			// Self time is the elapsed time minus the children's time. For example, if an outer
			// section starts at tick 0 and an inner one runs from 2 to 5, the inner records 3, the
			// outer's subEntriesDuration becomes 3, and an outer end at 10 records 10 - 0 - 3 = 7.
			measured = stopwatch.ElapsedTicks - topEntry.started - topEntry.subEntriesDuration;

			if (profiler.stackSize > 0)
			{
				Entry parentEntry = profiler.stack[profiler.stackSize - 1];

				// The parent receives the child's inclusive time, self plus its own children, so
				// time nested several levels deep is subtracted only once.
				parentEntry.subEntriesDuration += measured + topEntry.subEntriesDuration;

				profiler.stack[profiler.stackSize - 1] = parentEntry;
			}
			

			if (profiler.results.ContainsKey(topEntry.identifier))
			{
				profiler.results[topEntry.identifier] += measured;
			}
			else
			{
				profiler.results.Add(topEntry.identifier, measured);
			}

		}

		private List<KeyValuePair<int, double>> resultsList = new List<KeyValuePair<int, double>>();
		public static void nextFrame()
		{
			if (!enabled) {
				return;
			}

			// The list is built before zeroing, so the getters report the frame that just ended.
			foreach(Profiler profiler in profilers)	{

				profiler.CreateResultsList();

				if (stopwatch == null)
				{
					// StartNew already starts the watch, so the following Start has no further
					// effect.
					stopwatch = Stopwatch.StartNew();
					stopwatch.Start();
				}

				if (profiler.stackSize != 0)
				{
					throw new System.Exception("Profiler start/end mismatch");
				}


				// Known ids are reset to zero instead of removed, so sections that didn't run this
				// frame still appear with 0.
				foreach (var item in profiler.idToName)
				{
					profiler.results[item.Key] = 0;
				}

				profiler.stackSize = 0;
				frameStartedTime = stopwatch.ElapsedTicks;
			}
		}

		public double getTotalTime()
		{
			double total = 0;

			foreach(double time in results.Values)
			{
				// time is measured in ticks, convert it to milliseconds
				double ms = time * 1000 / Stopwatch.Frequency;
				total += ms;
			}

			return total;
		}

		public int GetNumResults()
		{
			return resultsList.Count;
		}

		public double GetResultTime(int index)
		{
			return resultsList[index].Value;
		}

		public string GetResultName(int index)
		{
			return idToName[resultsList[index].Key];
		}

		private void CreateResultsList()
		{
			resultsList.Clear();

			// translate results to milliseconds
			foreach (var pair in results)
			{
				resultsList.Add(new KeyValuePair<int, double>(pair.Key, pair.Value * 1000 / Stopwatch.Frequency));
			}

			// Sorts by time, slowest first.
			resultsList.Sort(
				delegate(KeyValuePair<int, double> pairA, KeyValuePair<int, double> pairB)
				{
					return pairA.Value > pairB.Value ? -1 : 1;
				});
		}

		public static string getResults()
		{
			string text = "";

			double total = 0;

			for (int i = 0; i < profilers[0].GetNumResults(); i++)
			{
				string	name = profilers[0].GetResultName(i);
				double	time = profilers[0].GetResultTime(i);
				total += time;

				// Entries under 0.05 ms are left out of the text, but they still count toward the
				// total.
				if (time >= 0.05)
				{
					text += name + " " + time + "\n";
				}
			}
			text += "Total: " + total + "\n";

			return text;
		}

		/// <summary>
		/// Returns milliseconds since the stopwatch was created by the first enabled nextFrame, or
		/// 0 before that.
		/// </summary>
		public static double sw()
		{
			if (stopwatch != null)
			{
				return stopwatch.ElapsedMilliseconds;
			}
			return 0;
		}
	}
}
